namespace A
{
    using ImageGear.Formats;

    /// <summary>
    /// Option bag filled by DHC.PP from the five named control parameters registered in
    /// DHC.InitializeParameters.
    /// </summary>
    internal class AHC : BY
    {
        public int RC;
        public bool SC;
        public int TC;
        public string UC;
        public string VC;
    }
}

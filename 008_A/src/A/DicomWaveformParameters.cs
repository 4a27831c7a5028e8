namespace A
{
    using ImageGear.Formats;

    /// <summary>
    /// Option bag filled by DicomWaveformFormat.PP from the five named control parameters registered in
    /// DicomWaveformFormat.InitializeParameters.
    /// </summary>
    internal class DicomWaveformParameters : BY
    {
        public int RC;
        public bool SC;
        public int TC;
        public string UC;
        public string VC;
    }
}

namespace ImageGear.Demos
{
    /// <summary>
    /// The demo helpers' string resources. The texts are hidden: each answers a stable token of its
    /// own name.
    /// </summary>
    internal static class Res
    {
        internal static string AnnoText
        {
            get { return "Res.AnnoText"; }
        }
    }
}

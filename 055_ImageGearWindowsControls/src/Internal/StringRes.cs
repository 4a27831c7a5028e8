namespace ImageGear.Windows.Controls
{
    /// <summary>
    /// Hidden-string lookup of the page view's menu texts. The string data is not in the
    /// repository: each string is a stable token made from its name.
    /// </summary>
    internal static class StringRes
    {
        internal const string PageViewInvalidElement = "PageViewInvalidElement";

        internal static string GetString(string name)
        {
            return "StringRes." + name;
        }
    }
}

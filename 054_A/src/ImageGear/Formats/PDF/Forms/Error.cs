namespace ImageGear.Formats.PDF.Forms
{
    /// <summary>
    /// Error messages of the forms classes. Their text is not in the repository: each returns a stable token made of
    /// its own name.
    /// </summary>
    internal static class Error
    {
        internal static string choice_option_invalid { get { return "Error.choice_option_invalid"; } }
        internal static string image_in_use { get { return "Error.image_in_use"; } }
    }
}

namespace ImageGear.Formats.Office
{
    // The string tables the Word and Excel documents read their messages from by key. Their resources are not
    // in the repository, so each lookup returns its key as a stable token.

    internal static class CoreStringLoader
    {
        internal static string Load(string key) => key;
    }

    internal static class Res
    {
        internal static string GetString(string key) => key;
    }
}

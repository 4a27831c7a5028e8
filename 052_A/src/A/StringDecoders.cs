namespace A
{
    // The assembly's hidden-string decoders. Their encrypted data is not in the repository, so each returns a
    // stable token made from its own name and the string's number instead of the text.

    internal static class LOC
    {
        internal static string B(int index) => "LOC." + index;
    }

    internal static class JOC
    {
        internal static string B(int index) => "JOC." + index;
    }

    internal static class NOC
    {
        internal static string B(int index) => "NOC." + index;
    }

    internal static class KOC
    {
        internal static string B(int index) => "KOC." + index;
    }
}

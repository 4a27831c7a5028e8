namespace A
{
    /// <summary>
    /// String table of this assembly. Its data is not in the repository, so B gives a stable
    /// token made from the offset.
    /// </summary>
    internal static class DKE
    {
        internal static string B(int index)
        {
            return "#" + index;
        }
    }
}

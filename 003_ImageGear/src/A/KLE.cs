namespace A
{
    /// <summary>
    /// Hidden-string lookup of this assembly. The encoded string data is not in the repository:
    /// each string is a stable token made from its number.
    /// </summary>
    internal static class KLE
    {
        internal static string B(int id)
        {
            return "#" + id;
        }
    }
}

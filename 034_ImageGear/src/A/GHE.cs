namespace A
{
    /// <summary>
    /// Hidden strings of this assembly. Their encrypted data is not in the repository: each call returns a
    /// stable token made of its number.
    /// </summary>
    internal static class GHE
    {
        internal static string B(int id)
        {
            return "#" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

namespace A
{
    /// <summary>
    /// Hidden strings of this assembly. Their encrypted data is not in the repository: each call returns a
    /// stable token made of its number, "GHE.n" (also a valid XML name: the data provider section of the
    /// web.config is looked up under such a token).
    /// </summary>
    internal static class GHE
    {
        internal static string B(int id)
        {
            return "GHE." + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

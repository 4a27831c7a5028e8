namespace ImageGear.Web
{
    /// <summary>
    /// Hidden strings of the web parts (this part and the web service call <see cref="Get"/>). Their encrypted
    /// data is not in the repository: each call returns a stable token made of its number, "StringTable.n".
    /// </summary>
    internal static class StringTable
    {
        internal static string Get(int id)
        {
            return "StringTable." + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}

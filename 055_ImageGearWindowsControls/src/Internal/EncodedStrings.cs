namespace ImageGear.Windows.Controls.Internal
{
    /// <summary>
    /// Hidden-string lookup of the internal helpers. The encoded string data is not in the
    /// repository: each string is a stable token made from its number.
    /// </summary>
    internal static class EncodedStrings
    {
        internal static string Get(int id)
        {
            return "#" + id;
        }
    }
}

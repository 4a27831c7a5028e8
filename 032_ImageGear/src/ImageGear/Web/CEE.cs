using System.IO;

namespace ImageGear.Web
{
    /// <summary>
    /// Loads ImageGear.Web.StringTable's data. The encrypted string resource is not in the repository, so H gives a
    /// stand-in table in which every entry reads as the same one-character placeholder (each byte is 2: a length of
    /// 2 bytes, then the UTF-16 char U+0202).
    /// </summary>
    internal static class CEE
    {
        private const int BlankTableLength = 65536;
        private const byte PlaceholderByte = 2;

        internal static byte[] H(Stream resource)
        {
            byte[] table = new byte[BlankTableLength];
            for (int i = 0; i < table.Length; i++)
            {
                table[i] = PlaceholderByte;
            }
            return table;
        }
    }
}

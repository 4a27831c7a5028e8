using System.IO;

namespace ImageGear.Formats.Internal
{
    /// <summary>
    /// Loads StringTable's data. The encrypted string resource is not in the repository, so the table
    /// handed back is blank: every entry in it has length 0 and reads as an empty string.
    /// </summary>
    internal static class StringResource
    {
        private const int BlankTableLength = 65536;

        internal static byte[] Load(Stream resource)
        {
            return new byte[BlankTableLength];
        }
    }
}

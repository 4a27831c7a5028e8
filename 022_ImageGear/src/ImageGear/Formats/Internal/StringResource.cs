using System.IO;

namespace ImageGear.Formats.Internal
{
    /// <summary>
    /// Loads StringTable's data. The encrypted string resource is not in the repository, so the table
    /// it hands back is empty.
    /// </summary>
    internal static class StringResource
    {
        internal static byte[] Load(Stream resource)
        {
            return new byte[0];
        }
    }
}

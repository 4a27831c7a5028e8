using System.IO;

namespace A
{
    /// <summary>
    /// Reads a resource stream into a byte array (MetadataStrings keeps its string data this way).
    /// </summary>
    internal static class DG
    {
        internal static byte[] H(Stream stream)
        {
            // the resource is not in the assembly: no data
            if (stream == null)
            {
                return new byte[0];
            }

            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}

using System.IO;

namespace A
{
    internal static class BGB
    {
        /// <summary>
        /// Reads the whole stream. The string table resource is not in the assembly, so a null
        /// stream gives no data.
        /// </summary>
        internal static byte[] H(Stream stream)
        {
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

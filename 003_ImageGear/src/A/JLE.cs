using System.IO;

namespace A
{
    /// <summary>
    /// Reads the hidden-string resource for StringResources. The resource and its encoding are
    /// not in the repository and nothing here decodes: the bytes are handed on as they are read
    /// (none when the resource is missing).
    /// </summary>
    internal static class JLE
    {
        internal static byte[] H(Stream stream)
        {
            if (stream == null)
                return new byte[0];
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }
    }
}

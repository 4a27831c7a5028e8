namespace Drarivan.Loader.Net
{
    using System;
    using System.IO;
    using System.Text;
    using System.Reflection;

    /// <summary>
    /// Class holder for the managed string resources of the barcode module.
    /// </summary>
    internal class WorkerLoaderStrings
    {
        /// <summary>
        /// The unpacked message table. Offsets passed to GetString index into this array.
        /// </summary>
        readonly static internal byte[] data;

        static WorkerLoaderStrings()
        {
            // The static field is always null in a static constructor, so the table is unpacked
            // exactly once per AppDomain.
            if (data == null)
            {
                string resName = "SW1hZ2VHZWFyLkJhcmNvZGVJbWFnZUdlYXIuQmFyY29kZQ==";
                byte[] resIdBytes = Convert.FromBase64String(resName);
                resName = Encoding.UTF8.GetString(resIdBytes, 0, resIdBytes.Length);
                // If the resource is missing, the stream is null and Decompress fails. A type
                // initializer failure then makes every later GetString call throw
                // TypeInitializationException.
                Stream instream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resName);
                data = VersionTool.Decompress(instream);
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public WorkerLoaderStrings() { }

        /// <summary>
        /// Returns the resource string stored at the specified offset.
        /// </summary>
        /// <param name="resOffset">Offset to the resource string.</param>
        /// <returns>Resource string correcponding to the specified id.</returns>
        internal static String GetString(int resOffset)
        {

            // Each entry is a length prefix followed by the UTF-16LE text. The length counts
            // bytes, not characters.
            int textLen = 0;

            // With the top bit clear, the length is one byte, 0 to 127.
            if ((data[resOffset] & 0x80) == 0)
            {
                // Length is only one byte
                textLen = data[resOffset];
                resOffset += 1;
            }
            else if ((data[resOffset] & 0x40) == 0)
            {
                // Length is only two bytes
                textLen = (data[resOffset] & ~0x80) << 8;
                textLen |= data[resOffset + 1];
                resOffset += 2;
            }
            else
            {
                // Length is four bytes.
                textLen = (data[resOffset] & ~0xC0) << 24;
                textLen |= ((int)data[resOffset + 1]) << 16;
                textLen |= ((int)data[resOffset + 2]) << 8;
                textLen |= (int)data[resOffset + 3];
                resOffset += 4;
            }
            // A zero length gives an empty string without reading any text.
            if (textLen < 1)
           {
            return string.Empty;
        }
            String strText = System.Text.Encoding.Unicode.GetString(data, resOffset, textLen);
            // Interning returns one shared instance for messages that are fetched repeatedly.
            return String.Intern(strText);
        }
    }
}

/*
 * Recognizes EML input by checking how it begins, and parses it through EmlMessageReader.
 * TestSignature rejects input shorter than 17 bytes and input that begins with one fixed 8-byte
 * signature. It then reads ASCII lines and looks for one accepted by IsHeaderLine before the
 * header block ends.
 */
using System;
using System.IO;
using System.Text;
using C;
using B;
using Resources;

namespace Mail
{
    internal class EmlFormat : EmailFormatBase
    {
        public EmlFormat()
        {
            // need to have this functionality
            InitReader();
            A = ImageGear.Formats.ImGearFormats.EML;
        }

        public override bool TestSignature(ImGearInputSource context)
        {
            if (context == null)
                return false;

            // minimum of design header
            if (context.Length < 17)
                return false;

            // check if non-eml file
            int[] ieDocSignature = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };

            var headerTest = new byte[8];
            context.Read(headerTest, 0, 8);
            // Rewinds after the 8-byte probe so the line reader starts at the first byte.
            context.Seek(0, ImGearSeekOrigin.Begin);
            var isFile = true;

            for (var i = 0; i < ieDocSignature.Length; i++)
            {
                if (headerTest[i] != ieDocSignature[i])
                {
                    isFile = false;
                    break;
                }
            }

            if (isFile)
                return false;

            // if the first line follows the email header pattern, then it is an EML file
            var reader = new StreamReader(context.DataStream, Encoding.ASCII);

            // Look for a header line within the first two lines
            var isInHeader = false;
            string line = null;
            // Only the first two lines may open the header. A line with a colon after its first
            // character either matches IsHeaderLine at once or starts the scan below; two lines
            // without such a colon reject the input.
            for (var lineNumber = 0; lineNumber < 2; lineNumber++)
            {
                line = reader.ReadLine();
                if (line == null)
                    return false;

                // A line longer than 998 characters rejects the input, here and in the scan below.
                if (line.Length > 998)
                    return false;

                if (line.IndexOf(":", StringComparison.Ordinal) > 0)
                {
                    if (IsHeaderLine(line))
                        return true;
                    
                    isInHeader = true;
                    break;
                }
            }

            if (!isInHeader)
                return false;

            // Loop until empty line signifying the end of the header
            while (reader.BaseStream.Position < 16384)
            {
                line = reader.ReadLine();
                if (string.IsNullOrEmpty(line))
                    return false;

                if (line.Length > 998)
                    return false;

                if (IsHeaderLine(line))
                    return true;
            }

            return false;
        }

        public override ImGearFormatInfo CreateFormatInfo()
        {
            return new EmlFormatInfo();
        }

        public override EmailMessageBase CreateMessage(Stream stream)
        {
            return new EmlMessageReader(stream);
        }

        internal static bool IsHeaderLine(string line)
        {
            // A case-insensitive prefix match against one fixed string.
            return line.StartsWith(StringTable.GetString46(), StringComparison.InvariantCultureIgnoreCase);
        }

        public class EmlFormatInfo : ImGearFormatInfo
        {
            public EmlFormatInfo() { }
        }
    }
}

/*
 * Reads a length-prefixed string: a 32-bit character count, then two bytes per character combined
 * high byte first, throwing EndOfStreamException when a pair comes up short.
 */
namespace AnnotationModels {
    internal class PrefixedStringReader : HistoryActions.SeekableBinaryStream {
        public PrefixedStringReader(System.IO.Stream stream, global::App.ByteConversion.DrawMode byteOrder, bool ownsStream) : base(stream, byteOrder, ownsStream) {
        }
        public string CreateInMemory() {
            uint remaining = (uint)this.ReadInt32();
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (; remaining > 0u; remaining--) {
                byte[] pair = this.ReadBytes(2);
                if (pair == null || pair.Length < 2) {
                    throw new System.IO.EndOfStreamException();
                }
                // Example: bytes 0x00 0x41 give 0x0041, the character 'A'.
                builder.Append((char)(pair[0] << 8 | pair[1]));
            }
            return builder.ToString();
        }
    }
}

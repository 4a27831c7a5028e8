/*
 * Value type holding an entry's kind, subkind, dimensions, offset, size and count.
 */
namespace ImageGear.Formats.Advanced {
	internal struct EntryHeader {
		public byte Kind;
		public byte SubKind;
		public ushort Width;
		public ushort Height;
		public uint Offset;
		public uint Size;
		public short Count;
	}
}

/*
 * Value type holding image header fields: signed edge coordinates, depth, planes, encoding, flags,
 * color count, orientation and resolution.
 */
namespace ImageGear.Formats.Advanced {
	using ImageGear.Core;

	internal struct ImageHeader {
		public byte Format;
		public short Left;
		public short Top;
		public short Right;
		public short Bottom;
		public byte Depth;
		public byte Planes;
		public byte Encoding;
		public byte Flags;
		public ushort ColorCount;
		public byte Orientation;
		public ImGearResolution Resolution;
	}
}

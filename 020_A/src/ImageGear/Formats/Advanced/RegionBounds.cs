/*
 * Rectangle edges are stored as unsigned 16-bit values, so none can be negative.
 */
namespace ImageGear.Formats.Advanced {
	internal struct RegionBounds {
		public ushort Left;
		public ushort Top;
		public ushort Right;
		public ushort Bottom;
	}
}

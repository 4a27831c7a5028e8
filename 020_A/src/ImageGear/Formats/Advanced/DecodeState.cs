/*
 * Groups the working fields of one decode in a mutable struct. Assigning or passing it by value
 * copies every field, but the Data, Palette and Regions arrays stay shared references.
 */
namespace ImageGear.Formats.Advanced {
	using ImageGear.Core;
	using System.Drawing;

	internal struct DecodeState {
		public EntryHeader Header;
		public double Scale;
		public uint Offset, Size, Position;
		public byte[] Data, Palette;
		public byte Depth, Mode;
		public RegionBounds[] Regions;
		public uint RegionCount;
		public int Width;
		public int Height;
		public bool HasBackground;
		public Color Background;
		public short OriginX;
		public short OriginY;
		public ImGearResolution Resolution;
	}
}

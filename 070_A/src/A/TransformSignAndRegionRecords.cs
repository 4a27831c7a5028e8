/*
 * Declares a two-valued sign enum (−1, +1) and two plain record structs; RegionRecord holds a
 * bounding rectangle and an array of SegmentRecord.
 */
using ImageGear.Core;

namespace A
{
	internal enum TransformSign
	{
		Negative = -1,
		Positive = 1
	}

	internal struct SegmentRecord
	{
		public int Value0;
		public int Value1;
		public int Value2;
		public int Value3;
		public int Value4;
	}

	internal struct RegionRecord
	{
		public int Value0;
		public int Value1;
		public int Value2;

		public ImGearRectangle Bounds;

		public int Value3;
		public int Value4;
		public SegmentRecord[] Segments;
	}
}

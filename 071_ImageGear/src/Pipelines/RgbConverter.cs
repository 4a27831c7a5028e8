/*
 * Copies RGB samples unchanged apart from byte order, writing source red, green and blue as blue,
 * green, red like the other converters shown.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class RgbConverter : Conversion.ConverterBase
	{
		public RgbConverter()
			: base(ImGearColorSpaceIDs.RGB)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			destination[destinationOffset + 2] = source[sourceOffset];
			destination[destinationOffset + 1] = source[sourceOffset + 1];
			destination[destinationOffset] = source[sourceOffset + 2];
		}
	}
}

/*
 * Converter for the NONE color space whose Convert writes nothing, leaving the destination bytes
 * as they were.
 */
using ImageGear.Core;

namespace Pipelines
{
	internal class NullConverter : Conversion.ConverterBase
	{
		public NullConverter()
			: base(ImGearColorSpaceIDs.NONE)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
		}
	}
}

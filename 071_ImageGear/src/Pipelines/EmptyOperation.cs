/*
 * Used when neither color space has alpha. Process writes nothing, and Assign only records the row
 * reference.
 */
using ImageGear.Core;
using BitmapCodec;
using BitmapFormats;

namespace Pipelines
{
	internal class EmptyOperation : BufferedOperation
	{
		public EmptyOperation()
			: base(0, PixelOperation.Unused, 0, PixelOperation.Unused)
		{
		}

		public override void Process(ImGearArrayRef pixels, int count)
		{
		}
	}
}

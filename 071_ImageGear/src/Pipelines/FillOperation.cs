/*
 * Writes one constant into a single slot of every pixel. CreateOperation uses it to set a newly
 * added alpha channel to the maximum value. Create picks the byte, 16-bit or 32-bit writer by
 * layout depth, and any other depth returns null. Stride and channel count are not used.
 */
using BitmapCodec;
using BitmapFormats;
using Imaging;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace Pipelines
{
	internal abstract class FillOperation : BufferedOperation
	{
		protected uint fillValue;

		protected FillOperation(int step, int startOffset, uint value)
			: base(0, PixelOperation.Unused, step, startOffset)
		{
			fillValue = value;
		}

		public static PixelOperation Create(TransformLayout layout, int step, int startOffset, uint value)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new FillByteOperation(step, startOffset, value);
				case ColorModelKind.Int16:
					return new FillShortOperation(step, startOffset, value);
				case ColorModelKind.Int32:
					return new FillIntOperation(step, startOffset, value);
				default:
					return null;
			}
		}
	}
}

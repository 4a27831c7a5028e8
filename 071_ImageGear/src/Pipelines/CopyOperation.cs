/*
 * Moves the alpha element unchanged from its source slot to its target slot when both color spaces
 * have alpha and both are straight or both premultiplied. Create picks the byte, 16-bit or 32-bit
 * copier by layout depth. Any other depth returns null.
 */
using BitmapFormats;
using Imaging;
using ColorModelKind = Palettes.PixelFormats.ColorModelKind;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace Pipelines
{
	internal abstract class CopyOperation : BufferedOperation
	{
		public CopyOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		/// <summary>
		/// In CreateOperation, stride is the source channel count, channelCount the source alpha
		/// index, step the target channel count, and startOffset the target alpha index.
		/// </summary>
		public static CopyOperation Create(TransformLayout layout, int stride, int channelCount, int step, int startOffset)
		{
			PlanValidator.AssertKnownDepth(layout);
			switch (layout.Depth)
			{
				case ColorModelKind.Byte:
					return new CopyByteOperation(stride, channelCount, step, startOffset);
				case ColorModelKind.Int16:
					return new CopyShortOperation(stride, channelCount, step, startOffset);
				case ColorModelKind.Int32:
					return new CopyIntOperation(stride, channelCount, step, startOffset);
				default:
					return null;
			}
		}
	}
}

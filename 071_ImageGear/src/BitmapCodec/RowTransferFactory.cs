/*
 * Builds the run-length transfer used for the cuB kind, backed by a SampleArray of the requested
 * kind.
 */
using Annotations.Attributes;
using Palettes;

namespace BitmapCodec
{
	internal sealed class RowTransferFactory
	{
		private RowTransferFactory()
		{
		}

		public static BufferTransfer Create(PixelFormats.ColorModelKind kind, int depth)
		{
			return new RunLengthRowStream(SampleArray.CreateArray(kind), depth);
		}
	}
}

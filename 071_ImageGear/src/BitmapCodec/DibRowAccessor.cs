/*
 * Gives row-at-a-time access to an ImGearDIB: callers SelectRow, read or write through Stream,
 * then Commit before the next row. The factories give a DibBitmap an in-place or buffered
 * accessor, and any other image a ChannelRowAccessor.
 */
using Annotations.Attributes;
using Annotations.Model;
using ImageGear.Core;

namespace BitmapCodec
{
	internal abstract class DibRowAccessor
	{
		/// <summary>
		/// Assigned by each subclass constructor and reattached to a new row by SelectRow.
		/// </summary>
		public SampleStream Stream;

		public static DibRowAccessor Create(ImGearDIB image)
		{
			if (image is DibBitmap)
			{
				return new DirectRowAccessor((DibBitmap)image);
			}
			// Any image other than a DibBitmap must be an AlignedDib, or the cast throws
			// InvalidCastException.
			return new ChannelRowAccessor((AlignedDib)image);
		}

		public static DibRowAccessor CreateBuffered(ImGearDIB image)
		{
			if (image is DibBitmap)
			{
				return new BufferedRowAccessor((DibBitmap)image);
			}
			return new ChannelRowAccessor((AlignedDib)image);
		}

		public static DibRowAccessor CreateWithStride(ImGearDIB image, int channel)
		{
			if (image is DibBitmap)
			{
				return new DirectRowAccessor((DibBitmap)image);
			}
			// A DibBitmap gets the same accessor as in Create; only an AlignedDib is limited to
			// the one channel.
			return new ChannelRowAccessor((AlignedDib)image, channel);
		}

		public static DibRowAccessor CreateBufferedWithStride(ImGearDIB image, int channel)
		{
			if (image is DibBitmap)
			{
				return new BufferedRowAccessor((DibBitmap)image);
			}
			return new ChannelRowAccessor((AlignedDib)image, channel);
		}

		public abstract void SelectRow(int row);

		public abstract void Commit();
	}
}

/*
 * Reads and writes rows of an AlignedDib in place. SelectRow attaches the stream to Pixels at row
 * * stride, so writes land in the image and Commit has nothing to copy.
 */
using Annotations.Model;
using BitmapCodec;
using BitmapFormats;

namespace Annotations.Attributes
{
	internal class ChannelRowAccessor : DibRowAccessor
	{
		private AlignedDib image;

		private int stride;

		public ChannelRowAccessor(AlignedDib image)
		{
			this.stride = (this.image = image).GetStride();
			this.Stream = BitPackedAdapter.Create(image.ChannelDepths);
		}

		public ChannelRowAccessor(AlignedDib image, int channel)
		{
			this.stride = (this.image = image).GetStride();
			// This stream reads a single channel, where the first constructor's stream covers
			// every channel.
			this.Stream = SampleReaderBase.CreateReader(image.ChannelDepths, channel, image.Width, image.Signed);
		}

		public override void SelectRow(int row)
		{
			// With a stride of 300, row 2 starts at offset 600.
			this.Stream.Attach(this.image.Pixels, row * this.stride, this.image.Width);
		}

		public override void Commit()
		{
		}
	}
}

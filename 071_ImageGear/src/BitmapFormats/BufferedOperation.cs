/*
 * Assign keeps a reference to the caller's row and its pixel count without allocating anything.
 * Buffer, Count and subclasses' Process therefore read whatever that array holds at the time they
 * run.
 */
using ImageGear.Core;
using BitmapCodec;

namespace BitmapFormats
{
	internal abstract class BufferedOperation : PixelOperation
	{
		protected ImGearArrayRef buffer;
		protected int bufferCount;

		protected BufferedOperation(int stride, int channelCount, int step, int startOffset)
			: base(stride, channelCount, step, startOffset)
		{
		}

		public override ImGearArrayRef Buffer
		{
			get { return buffer; }
		}

		public override int Count
		{
			get { return bufferCount; }
		}

		public override void Assign(ImGearArrayRef pixels, int count)
		{
			buffer = pixels;
			bufferCount = count;
		}
	}
}

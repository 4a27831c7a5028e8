/*
 * Moves rows between a 16-bit working buffer and a bound byte array. Callers use Buffer between
 * Bind and Commit or Fetch. A ChannelMapper, when given, does the per-pixel conversion; otherwise
 * each sample maps to one byte.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
	internal sealed class ShortRowStream : BufferTransfer
	{
		private ImGearArrayRef target;

		private short[] buffer;

		private int channelCount;

		/// <summary>
		/// Sample count from the last Bind, which can be smaller than buffer.Length.
		/// </summary>
		private int sampleCount;

		private ChannelMapper mapper;

		public ShortRowStream(int channelCount)
		{
			this.channelCount = channelCount;
		}

		public ShortRowStream(ChannelMapper mapper)
		{
			this.channelCount = (this.mapper = mapper).GetChannelCount();
		}

		public override ImGearArrayRef Buffer
		{
			get
			{
				return new ImGearArrayRef(this.buffer);
			}
		}

		public override void Bind(ImGearArrayRef array, int count)
		{
			// The buffer only grows. A smaller count keeps the longer buffer, and Commit and Fetch
			// then process only the last bound count.
			if (this.buffer == null || this.channelCount * count > this.buffer.Length)
			{
				this.buffer = new short[this.channelCount * count];
			}
			this.target = array;
			this.sampleCount = this.channelCount * count;
		}

		public override void Commit()
		{
			byte[] bytes = (byte[])this.target.Content;
			int byteIndex = this.target.Offset;
			int sampleIndex = 0;
			if (this.mapper != null)
			{
				// The mapper is given pixels, sampleCount / channelCount, not samples.
				this.mapper.MapShortsToBytes(this.buffer, sampleIndex, bytes, byteIndex, this.sampleCount / this.channelCount);
			}
			else
			{
				int remaining = this.sampleCount;
				while (remaining-- != 0)
				{
					// Only the low 8 bits are kept: 0x0123 becomes 0x23 and -1 becomes 0xFF.
					bytes[byteIndex++] = (byte)((ushort)this.buffer[sampleIndex++]);
				}
			}
		}

		public override void Fetch()
		{
			byte[] bytes = (byte[])this.target.Content;
			int byteIndex = this.target.Offset;
			int sampleIndex = 0;
			int remaining = this.sampleCount;
			if (this.mapper != null)
			{
				this.mapper.InverseMapShortsToBytes(this.buffer, sampleIndex, bytes, byteIndex, this.sampleCount / this.channelCount);
			}
			else
			{
				while (remaining-- != 0)
				{
					// Each byte widens to 0 through 255, so a Commit followed by a Fetch does not
					// bring back the high bits.
					this.buffer[sampleIndex++] = (short)bytes[byteIndex++];
				}
			}
		}
	}
}

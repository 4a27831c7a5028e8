/*
 * Moves interleaved 8-bit pixel rows between a private byte buffer and a bound byte array. Bind
 * sizes the buffer for count pixels and records the target. Callers fill or read the buffer
 * through Buffer, then Commit copies it to the target or Fetch copies the target into it. With a
 * ChannelMapper the copy goes through the mapper's byte mapping instead of a straight copy.
 */
using BitmapCodec;
using ImageGear.Core;
using Imaging;

namespace Annotations.Attributes
{
    internal sealed class ByteRowStream : BufferTransfer
    {
        private ImGearArrayRef target;
        private byte[] buffer;
        private int channelCount;
        private ChannelMapper mapper;

        public ByteRowStream(int channelCount)
        {
            this.channelCount = channelCount;
        }

        public ByteRowStream(ChannelMapper mapper)
        {
            // The mapper decides the channel count, which then sizes the buffer in Bind.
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
            // The buffer is reallocated whenever the sample count changes, so Commit and Fetch
            // process exactly count pixels.
            if (this.buffer == null || this.channelCount * count != this.buffer.Length)
            {
                this.buffer = new byte[this.channelCount * count];
            }

            this.target = array;
        }

        /// <summary>
        /// Bind must come first, since buffer and target stay unset until then.
        /// </summary>
        public override void Commit()
        {
            if (this.mapper != null)
            {
                // The mapper takes a pixel count, not a byte count: with 3 channels, a 300-byte
                // buffer passes 100.
                this.mapper.MapBytesToBytes(this.buffer, 0, (byte[])this.target.Content, this.target.Offset, this.buffer.Length / this.channelCount);
            }
            else
            {
                // Without a mapper the bytes go across unchanged, buffer.Length of them starting
                // at target.Offset.
                System.Array.Copy(this.buffer, 0, this.target.Content, this.target.Offset, this.buffer.Length);
            }
        }

        public override void Fetch()
        {
            if (this.mapper != null)
            {
                this.mapper.InverseMapBytesToBytes(this.buffer, 0, (byte[])this.target.Content, this.target.Offset, this.buffer.Length / this.channelCount);
            }
            else
            {
                System.Array.Copy((byte[])this.target.Content, this.target.Offset, this.buffer, 0, this.buffer.Length);
            }
        }
    }
}

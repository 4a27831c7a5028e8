using System;
using App.ByteConversion;

namespace ImageGear.Core
{
    /// <summary>
    /// Represents an array of color pixels.
    /// </summary>
    public sealed class ImGearPixelArray
    {
        /// <summary>
        /// Samples are stored pixel by pixel, with each pixel's channels next to each other.
        /// </summary>
        internal Array Data;

        /// <summary>The samples under the name the DIB classes use.</summary>
        internal Array A { get { return Data; } }
        private int m_bitsPerChannel;
        private int channelCount;

        /// <summary>
        /// Creates a new object.
        /// </summary>
        /// <param name="pixelCount">The number of pixels in the array.</param>
        /// <param name="channelCount">The number of color channels in each pixel.</param>
        /// <param name="bitsPerChannel">The number of bits per channel.</param>
        public ImGearPixelArray(int pixelCount, int channelCount, int bitsPerChannel)
        {
            switch (LutDepthChecks.A(bitsPerChannel))
            {
                case 8:
                    Data = new byte[pixelCount * channelCount];
                    break;
                case 16:
                    Data = new short[pixelCount * channelCount];
                    break;
                case 32:
                    Data = new int[pixelCount * channelCount];
                    break;
                default:
                    Data = null;
                    break;
            }
            m_bitsPerChannel = bitsPerChannel;
            this.channelCount = channelCount;
        }

        /// <summary>
        /// rhs must be no longer than the new array and hold elements of the matching storage type
        /// for Array.Copy to work.
        /// </summary>
        internal ImGearPixelArray(int pixelCount, int channelCount, int bitsPerChannel,Array rhs)
        {
            switch (LutDepthChecks.A(bitsPerChannel))
            {
                case 8:
                    Data = new byte[pixelCount * channelCount];
                    break;
                case 16:
                    Data = new short[pixelCount * channelCount];
                    break;
                case 32:
                    Data = new int[pixelCount * channelCount];
                    break;
                default:
                    Data = null;
                    break;
            }
            if (Data!=null)
            {
                System.Array.Copy(rhs,Data,rhs.Length);
            }
            m_bitsPerChannel = bitsPerChannel;
            this.channelCount = channelCount;
        }

        /// <summary>
        /// Gets the number of color channels in each pixel.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                return channelCount;
            }
        }


        /// <summary>
        /// Gets the number of pixels in the array.
        /// </summary>
        public int PixelCount
        {
            get
            {
                // Throws when Data is null; also fails with zero channels.
                return Data.Length/channelCount;
            }
        }


        /// <summary>
        /// Gets or sets the value of an element at a specified index.
        /// </summary>
        /// <param name="pixel">The index of the pixel.</param>
        /// <param name="channel">The indexer of the channel.</param>
        /// <value>The value of the pixel.</value>
        public int this[int pixel, int channel]
        {
            get
            {
                if ((0 <= channel) && (channel < channelCount) && 
                    (0<=pixel) && (pixel<Data.Length/channelCount))
                {
                    int index = pixel * channelCount + channel;
                    // The storage width is worked out again on each access instead of being cached
                    // as ImGearPixel does.
                    switch (LutDepthChecks.A(m_bitsPerChannel))
                    {
                        case 8:
                            return ((byte[])Data)[index];
                        case 16:
                            return (ushort)((short[])Data)[index];
                        case 32:
                            return ((int[])Data)[index];
                        default:
                            return 0;
                    }
                }
                return 0;
            }
            set
            {
                // Writes outside the range are ignored without an error, unlike ImGearPixel, which
                // throws.
                if ((0 <= channel) && (channel < channelCount) &&
                    (0 <= pixel) && (pixel < Data.Length / channelCount))
                {
                    int index = pixel * channelCount + channel;
                    switch (LutDepthChecks.A(m_bitsPerChannel))
                    {
                        case 8:
                            ((byte[])Data)[index] = (byte)value;
                            break;
                        case 16:
                            ((short[])Data)[index] = (short)value;
                            break;
                        case 32:
                            ((int[])Data)[index] = value;
                            break;
                    }
                }
            }
        }
    }
}

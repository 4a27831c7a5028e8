using System;
using App.ByteConversion;
using Resources;

namespace ImageGear.Core
{
    /// <summary>
    /// Represents the color of a single pixel.
    /// </summary>
    public sealed class ImGearPixel : System.ICloneable
    {
        internal System.Array Samples;

        /// <summary>The samples under the name the DIB and processing code use.</summary>
        internal System.Array A { get { return Samples; } }

        private int m_bitsPerChannel;
        private int m_type;

        /// <summary>
        /// Creates a new object.
        /// </summary>
        /// <param name="channelCount">The number of channels in the pixel.</param>
        /// <param name="bitsPerChannel">The number of bits per channel.</param>
        public ImGearPixel(int channelCount, int bitsPerChannel)
        {
            // Storage width is 8, 16 or 32 bits and is chosen from the requested depth; other
            // values leave Samples null.
            m_type = LutDepthChecks.A(bitsPerChannel);
            switch (m_type)
            {
                case 8:
                    Samples = new byte[channelCount];
                    break;
                case 16:
                    Samples = new short[channelCount];
                    break;
                case 32:
                    Samples = new int[channelCount];
                    break;
                default:
                    Samples = null;
                    break;
            }
            // The requested depth is kept apart from the storage width, so 12 bits may be stored
            // in 16-bit elements.
            m_bitsPerChannel = bitsPerChannel;
        }

        /// <summary>
        /// Gets the actual number of channels in the pixel.
        /// </summary>
        /// <value>The number of channels in the pixel.</value>
        public int ChannelCount
        {
            get
            {
                // Throws when Samples is null, that is for a depth with no supported storage
                // width.
                return Samples.Length;
            }
        }


        /// <summary>
        /// Gets the number of bits per channel specified when the object was created.
        /// </summary>
        /// <value>The number of bits per channel.</value>
        public int BitsPerChannel
        {
            get
            {
                return m_bitsPerChannel;
            }
        }
        internal int GetStorageBits()
        {
            return m_type;
        }
        /// <summary>
        /// Gets and sets the pixel color for specified channel.
        /// </summary>
        /// <value>The value of the pixel color for the specified channel.</value>
        public int this[int index]
        {
            get
            {
                // A read outside the range gives 0 rather than an error, unlike the setter.
                if ((0 <= index) && (index < Samples.Length))
                {
                    switch (m_type)
                    {
                        case 8:
                            return ((byte[])Samples)[index];
                        case 16:
                            return (ushort)((short[])Samples)[index];
                        case 32:
                            return ((int[])Samples)[index];
                        default:
                            return 0;
                    }
                }
                return 0;
            }
            set
            {
                if ((index <0 )|| (index>=Samples.Length))
                {
                    ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.pq(), index);
                }
                switch (m_type)
                {
                    // Values are cast to the storage type, so bits above the storage width are
                    // dropped.
                    case 8:
                        ((byte[])Samples)[index]=(byte)value;
                        break;
                    case 16:
                        ((short[])Samples)[index] = (short)value;
                        break;
                    case 32:
                        ((int[])Samples)[index] = value;
                        break;
                }
            }
        }

        #region Implementation of System.ICloneable
        object System.ICloneable.Clone()
        {
            return Clone();
        }
        #endregion

        /// <summary>
        /// Creates a copy of the current instance.
        /// </summary>
        /// <returns>A new object instance.</returns>
        public ImGearPixel Clone()
        {
            // Samples are copied, so the copy does not share storage with this pixel.
            ImGearPixel pixel = new ImGearPixel(Samples.Length, m_bitsPerChannel);
            Array.Copy(Samples, 0, pixel.Samples, 0, Samples.Length);
            return pixel;
        }

        internal void CopyFrom(ImGearPixel other)
        {
            // The sample array is shared, not copied, so changes through either pixel show in
            // both.
            Samples = other.Samples;
            m_bitsPerChannel = other.m_bitsPerChannel;
            m_type = other.m_type;
        }
    }
}

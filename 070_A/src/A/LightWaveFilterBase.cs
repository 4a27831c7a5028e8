/*
 * Shared engine for the light-wave filters: it scales pixel values by a wave looked up from a
 * distance table. Subclasses override TG to fill table and UG to map a pixel to a fractional table
 * position. RH calls TG first, then for each pixel in rows B to F and columns A to E interpolates
 * the table at UG's value. It multiplies each of the first channels by one plus the wave times
 * that channel's factor, clamping to the type's range. The image data is modified in place.
 */
namespace A {
    using System;
    using ImageGear.Core;

    internal class LightWaveFilterBase : RectangleFilterBase {
        // private data	
        protected Annotations.Model.AlignedDib image;
        /// <summary>
        /// Wave values indexed by distance; left null here, so a subclass TG must fill it with
        /// enough entries for index + 1 at the largest distance UG returns.
        /// </summary>
        protected float[] table;
        /// <summary>
        /// One weight per channel; channels beyond its length are left unchanged by RH.
        /// </summary>
        protected float[] channelFactors;
        protected float angularFrequency;
        protected float phase;
        protected float damping;

        // internal constructor
        public LightWaveFilterBase(Annotations.Model.AlignedDib image, float[] channelFactors, float frequency, float phase, float damping, IImGearRectangle rectangle)
            : base(image, rectangle) {
            this.image = image;
            this.channelFactors = channelFactors;

            // Converts cycles per pixel into radians per pixel. A floor of 1e-6 keeps this value
            // positive, since FreeLightFilterBase divides by it.
            this.angularFrequency = (float)(frequency * 2f * Math.PI);
            if (this.angularFrequency < 1e-6)
                this.angularFrequency = 1e-6f;
            this.phase = phase;
            this.damping = damping;

            // Reduces phase by whole turns until it is at most 2π, for example 7 becomes about
            // 0.717; negative values are kept as given.
            while (this.phase > 2 * Math.PI)
                this.phase = (float)(this.phase - 2 * Math.PI);
        }

        // prepare
        public virtual void TG() {
        }

        // get radius from a point
        public virtual float UG(int x, int y) {
            // Base form returns 0; subclasses replace it together with TG.
            return 0;
        }

        // process function for all channels
        public void RH() {
            int x, y, channel;
            int bitsPerChannel = image.BitsPerChannel;
            bool isSigned = image.Signed;
            int offset;
            // TG must run before the loop because it allocates table and, in directional filters,
            // sets the projection terms UG uses.
            TG();

            Array pixels = image.ImageData;
            sbyte[] sbytePixels = null;
            byte[] bytePixels = null;
            short[] shortPixels = null;
            ushort[] ushortPixels = null;
            int[] intPixels = null;
            uint[] uintPixels = null;

            // Only one typed view is set, chosen by bit depth and signedness; other depths leave
            // all of them null.
            switch (bitsPerChannel) {
                case 8:
                    if (isSigned) {
                        sbytePixels = (sbyte[])pixels;
                    } else {
                        bytePixels = (byte[])pixels;
                    }
                    break;

                case 16:
                    if (isSigned) {
                        shortPixels = (short[])pixels;
                    } else {
                        ushortPixels = (ushort[])pixels;
                    }
                    break;

                case 32:
                    if (isSigned) {
                        intPixels = (int[])pixels;
                    } else {
                        uintPixels = (uint[])pixels;
                    }
                    break;
            }

            // number of channels
            int channelCount = image.ChannelCount;
            // Channels are processed up to the shorter of the factor array and the channel count;
            // the rest are stepped over at the end of each pixel.
            int processedChannels = Math.Min(channelFactors.Length, channelCount);
            int skippedChannels = channelCount - processedChannels;

            for (y = B; y <= F; y++) {
                // offset starts at the element GetRowOffset returns for the row and advances one
                // element per channel, plus skippedChannels per pixel.
                offset = image.GetRowOffset(y);

                for (x = A; x <= E; x++) {
                    // calculate distance of the pixel along the wave
                    float distance = UG(x, y);
                    // Linear interpolation between neighbouring entries: distance 3.25 gives index
                    // 3 and fraction 0.25, so wave = 0.75 * table[3] + 0.25 * table[4].
                    int index = (int)distance;
                    int nextIndex = index + 1;
                    float fraction = distance - index;

                    // interpolate wave value
                    float wave = (1 - fraction) * table[index] + fraction * table[nextIndex];

                    for (channel = 0; channel < processedChannels; channel++, offset++) {
                        // Wave 0.5 and channel factor 0.4 give 1.2, so an 8-bit unsigned 200
                        // becomes 240, while 230 becomes 276 and is clamped to 255.
                        float factor = 1f + wave * channelFactors[channel];

                        switch (bitsPerChannel) {
                            case 8:
                                if (isSigned) {
                                    int value = (int)(sbytePixels[offset] * factor);
                                    // Signed results are clamped symmetrically to -127..127, so
                                    // -128 is never written.
                                    if (value < -127) {
                                        sbytePixels[offset] = -127;
                                    } else {
                                        if (value > 127) {
                                            sbytePixels[offset] = 127;
                                        } else {
                                            sbytePixels[offset] = (sbyte)value;
                                        }
                                    }
                                } else {
                                    int value = (int)(bytePixels[offset] * factor);
                                    if (value < 0) {
                                        bytePixels[offset] = 0;
                                    } else {
                                        if (value > 255) {
                                            bytePixels[offset] = 255;
                                        } else {
                                            bytePixels[offset] = (byte)value;
                                        }
                                    }
                                }
                                break;

                            case 16:
                                if (isSigned) {
                                    int value = (int)(shortPixels[offset] * factor);
                                    if (value < -32767) {
                                        shortPixels[offset] = -32767;
                                    } else {
                                        if (value > 32767) {
                                            shortPixels[offset] = 32767;
                                        } else {
                                            shortPixels[offset] = (short)value;
                                        }
                                    }
                                } else {
                                    int value = (int)(ushortPixels[offset] * factor);
                                    if (value < 0) {
                                        ushortPixels[offset] = 0;
                                    } else {
                                        if (value > 65535) {
                                            ushortPixels[offset] = 65535;
                                        } else {
                                            ushortPixels[offset] = (ushort)value;
                                        }
                                    }
                                }
                                break;

                            case 32:
                                if (isSigned) {
                                    // 32-bit values go through long, so results past the int or
                                    // uint range can be detected and clamped before narrowing.
                                    long value = (long)(intPixels[offset] * factor);
                                    if (value < -2147483647) {
                                        intPixels[offset] = -2147483647;
                                    } else {
                                        if (value > 2147483647) {
                                            intPixels[offset] = 2147483647;
                                        } else {
                                            intPixels[offset] = (int)value;
                                        }
                                    }
                                } else {
                                    long value = (long)(uintPixels[offset] * factor);
                                    if (value < 0) {
                                        uintPixels[offset] = 0;
                                    } else {
                                        if (value > 4294967295) {
                                            uintPixels[offset] = 4294967295;
                                        } else {
                                            uintPixels[offset] = (uint)value;
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // Steps over the channels that have no factor, so offset lands on the next
                    // pixel's first channel.
                    offset += skippedChannels;
                }
            }
        }
    }
}

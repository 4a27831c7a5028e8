/*
 * Holds four double channels for one pixel while a converter works on it. Load methods widen four
 * consecutive array elements starting at offset, arithmetic methods change each channel in place,
 * and Store methods narrow the channels back into an array. Short and int elements are read
 * through unsigned casts, so samples are handled as non-negative values.
 */
using System;

namespace BitmapCodec
{
    internal sealed class PixelVector
    {
        public double Channel0;
        public double Channel1;
        public double Channel2;
        public double Channel3;

        /// <summary>
        /// All four channels start at zero.
        /// </summary>
        public PixelVector() : this(0d, 0d, 0d, 0d)
        {
        }

        public PixelVector(double channel0, double channel1, double channel2, double channel3)
        {
            Channel0 = channel0;
            Channel1 = channel1;
            Channel2 = channel2;
            Channel3 = channel3;
        }

        /// <summary>
        /// Reads data[offset] through data[offset + 3], so offset + 3 must lie inside the array.
        /// </summary>
        public void LoadFromBytes(byte[] data, int offset)
        {
            Channel0 = data[offset];
            Channel1 = data[offset + 1];
            Channel2 = data[offset + 2];
            Channel3 = data[offset + 3];
        }

        public void LoadFromShorts(short[] data, int offset)
        {
            // The ushort cast makes a stored -1 read as 65535, so 16-bit samples arrive in
            // 0..65535.
            Channel0 = (ushort)data[offset];
            Channel1 = (ushort)data[offset + 1];
            Channel2 = (ushort)data[offset + 2];
            Channel3 = (ushort)data[offset + 3];
        }

        public void LoadFromInts(int[] data, int offset)
        {
            // The uint cast likewise reads a negative int as 2^32 plus its value, so -1 becomes
            // 4294967295.
            Channel0 = (uint)data[offset];
            Channel1 = (uint)data[offset + 1];
            Channel2 = (uint)data[offset + 2];
            Channel3 = (uint)data[offset + 3];
        }

        public void StoreToBytes(byte[] data, int offset)
        {
            // The casts truncate the fraction of an in-range value, so 12.9 stores as 12.
            // RgbToCmykTransform adds 0.5 and clamps before storing, so its values round and fit.
            data[offset] = (byte)Channel0;
            data[offset + 1] = (byte)Channel1;
            data[offset + 2] = (byte)Channel2;
            data[offset + 3] = (byte)Channel3;
        }

        public void StoreToShorts(short[] data, int offset)
        {
            // Goes through ushort and then short, the reverse of LoadFromShorts: 65535 is stored
            // as -1 and reads back as 65535.
            data[offset] = (short)(ushort)Channel0;
            data[offset + 1] = (short)(ushort)Channel1;
            data[offset + 2] = (short)(ushort)Channel2;
            data[offset + 3] = (short)(ushort)Channel3;
        }

        public void StoreToInts(int[] data, int offset)
        {
            data[offset] = (int)(uint)Channel0;
            data[offset + 1] = (int)(uint)Channel1;
            data[offset + 2] = (int)(uint)Channel2;
            data[offset + 3] = (int)(uint)Channel3;
        }

        /// <summary>
        /// CmykToRgbTransform uses this with maxValue to scale samples into 0..1.
        /// </summary>
        public void DivideAll(double value)
        {
            Divide(value, value, value, value);
        }

        public void MultiplyAll(double value)
        {
            Multiply(value, value, value, value);
        }

        public void ClampAll(double min, double max)
        {
            // Math.Min caps each channel at max, then Math.Max raises it to min. With a range of
            // 0..255, 300 becomes 255 and -4 becomes 0.
            Channel0 = Clamp(min, Channel0, max);
            Channel1 = Clamp(min, Channel1, max);
            Channel2 = Clamp(min, Channel2, max);
            Channel3 = Clamp(min, Channel3, max);
        }

        public void Add(double value0, double value1, double value2, double value3)
        {
            Channel0 += value0;
            Channel1 += value1;
            Channel2 += value2;
            Channel3 += value3;
        }

        public void Subtract(double value0, double value1, double value2, double value3)
        {
            Channel0 -= value0;
            Channel1 -= value1;
            Channel2 -= value2;
            Channel3 -= value3;
        }

        public void Multiply(double value0, double value1, double value2, double value3)
        {
            Channel0 *= value0;
            Channel1 *= value1;
            Channel2 *= value2;
            Channel3 *= value3;
        }

        public void Divide(double value0, double value1, double value2, double value3)
        {
            Channel0 /= value0;
            Channel1 /= value1;
            Channel2 /= value2;
            Channel3 /= value3;
        }

        private static double Clamp(double min, double value, double max)
        {
            return Math.Max(min, Math.Min(value, max));
        }
    }
}

/*
 * Adapts the histogram to signed 8-bit samples. It reads from the array given to SetSource and
 * writes the current mode into the image's data array.
 */
using System;
using System.Resources;
using ImageGear.Core;

namespace A
{
    internal class FrequencyListS8: FrequencyList
    {
        private sbyte[] target;
        private sbyte[] source;

        public FrequencyListS8 ( Annotations.Model.AlignedDib dib ):base(dib)
        {
            target = (sbyte[]) dib.ImageData;
        }

        public override void SetSource ( Array values )
        {
            source = (sbyte[]) values;
        }

        public override int GetIndex(int index)
        {
            // Masking maps negatives into the 256 slots, e.g. -1 becomes 255, and the sbyte cast
            // in StoreMostFrequent turns 255 back into -1.
            return source[index] & 0xFF;
        }

        public override void StoreMostFrequent ( int index)
        {
            target[index] = (sbyte) rear.Previous.Value;
        }
    }
}

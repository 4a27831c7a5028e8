/*
 * Adapts the histogram to signed 16-bit samples. It reads values from the array given to SetSource
 * and writes the current mode into the image's own data array.
 */
using System;
using System.Resources;
using ImageGear.Core;

namespace A
{
    internal class FrequencyListS16: FrequencyList
    {
        private short[] target;
        private short[] source;

        public FrequencyListS16 ( Annotations.Model.AlignedDib dib ):base(dib)
        {
            target = (short[]) dib.ImageData;
        }

        public override void SetSource ( Array values )
        {
            source = (short[]) values;
        }

        public override int GetIndex(int index)
        {
            // Masking maps negatives into the 65536 slots, e.g. -1 becomes 65535, and the short
            // cast in StoreMostFrequent turns 65535 back into -1.
            return source[index] & 0xFFFF;
        }

        public override void StoreMostFrequent ( int index)
        {
            target[index] = (short) rear.Previous.Value;
        }
    }
}

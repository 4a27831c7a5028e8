/*
 * Adapts the histogram to unsigned 8-bit samples. Each value indexes the 256 slots directly, and
 * the current mode is written into the image's data array.
 */
using System;
using System.Resources;
using ImageGear.Core;

namespace A
{
    internal class FrequencyListU8: FrequencyList
    {
        private byte[] target;
        private byte[] source;

        public FrequencyListU8 ( Annotations.Model.AlignedDib dib ):base(dib)
        {
            target = (byte[]) dib.ImageData;
        }

        public override void SetSource ( Array values )
        {
            source = (byte[]) values;
        }

        public override int GetIndex(int index)
        {
            // A byte already lies in 0..255, so it is used as the slot index unchanged.
            return source[index];
        }

        public override void StoreMostFrequent ( int index)
        {
            target[index] = (byte) rear.Previous.Value;
        }
    }
}

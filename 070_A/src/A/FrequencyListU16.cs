/*
 * Adapts the histogram to unsigned 16-bit samples. Each value indexes the 65536 slots directly,
 * and the current mode is written into the image's data array.
 */
using System;
using System.Resources;
using ImageGear.Core;

namespace A
{
    internal class FrequencyListU16: FrequencyList
    {
        private ushort[] target;
        private ushort[] source;

        public FrequencyListU16 ( Annotations.Model.AlignedDib dib ):base(dib)
        {
            target = (ushort[]) dib.ImageData;
        }

        public override void SetSource ( Array values )
        {
            source = (ushort[]) values;
        }

        public override int GetIndex(int index)
        {
            // A ushort already lies in 0..65535, so no masking is needed.
            return source[index];
        }

        public override void StoreMostFrequent ( int index)
        {
            target[index] = (ushort) rear.Previous.Value;
        }
    }
}

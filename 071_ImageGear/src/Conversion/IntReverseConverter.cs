/*
 * Runs an IXPairHandler over count pixels of int samples. For each pixel it loads a pixel vector
 * at the source index, lets the handler fill a color vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class IntReverseConverter : ChannelConverter
    {
        private IXPairHandler handler;

        public IntReverseConverter(IXPairHandler handler)
        {
            this.handler = handler;
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            int[] sourceData = (int[])source.Content;
            int[] targetData = (int[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            PixelVector pixel = new PixelVector();
            ColorVector color = new ColorVector();
            while (count-- != 0)
            {
                // LoadFromInts reads each element as unsigned, so -1 reaches the handler as
                // 4294967295.
                pixel.LoadFromInts(sourceData, sourceIndex);
                handler.Handle(pixel, color);
                color.StoreInts(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

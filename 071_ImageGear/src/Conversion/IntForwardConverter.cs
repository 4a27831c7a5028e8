/*
 * Runs an IPairXHandler over count pixels of int samples. For each pixel it loads a color vector
 * at the source index, lets the handler fill a pixel vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class IntForwardConverter : ChannelConverter
    {
        private IPairXHandler handler;

        public IntForwardConverter(IPairXHandler handler)
        {
            this.handler = handler;
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            int[] sourceData = (int[])source.Content;
            int[] targetData = (int[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            ColorVector color = new ColorVector();
            PixelVector pixel = new PixelVector();
            while (count-- != 0)
            {
                color.LoadInts(sourceData, sourceIndex);
                handler.Handle(color, pixel);
                // StoreToInts narrows through uint, so results must already lie in the unsigned
                // range.
                pixel.StoreToInts(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

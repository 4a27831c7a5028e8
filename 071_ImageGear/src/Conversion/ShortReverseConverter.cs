/*
 * Runs an IXPairHandler over count pixels of short samples. For each pixel it loads a pixel vector
 * at the source index, lets the handler fill a color vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class ShortReverseConverter : ChannelConverter
    {
        private IXPairHandler handler;

        public ShortReverseConverter(IXPairHandler handler)
        {
            this.handler = handler;
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            short[] sourceData = (short[])source.Content;
            short[] targetData = (short[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            PixelVector pixel = new PixelVector();
            ColorVector color = new ColorVector();
            while (count-- != 0)
            {
                // LoadFromShorts reads each element as unsigned, so -1 reaches the handler as
                // 65535.
                pixel.LoadFromShorts(sourceData, sourceIndex);
                handler.Handle(pixel, color);
                color.StoreShorts(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

/*
 * Runs an IPairXHandler over count pixels of short samples. For each pixel it loads a color vector
 * at the source index, lets the handler fill a pixel vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class ShortForwardConverter : ChannelConverter
    {
        private IPairXHandler handler;

        public ShortForwardConverter(IPairXHandler handler)
        {
            this.handler = handler;
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            short[] sourceData = (short[])source.Content;
            short[] targetData = (short[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            ColorVector color = new ColorVector();
            PixelVector pixel = new PixelVector();
            while (count-- != 0)
            {
                color.LoadShorts(sourceData, sourceIndex);
                handler.Handle(color, pixel);
                // StoreToShorts narrows through ushort, so a result of 65535 is written as -1 in
                // the short array.
                pixel.StoreToShorts(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

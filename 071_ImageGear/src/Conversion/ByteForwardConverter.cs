/*
 * Runs an IPairXHandler over count pixels of byte samples. For each pixel it loads a color vector
 * at the source index, lets the handler fill a pixel vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class ByteForwardConverter : ChannelConverter
    {
        private IPairXHandler handler;

        public ByteForwardConverter(IPairXHandler handler)
        {
            this.handler = handler;
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            byte[] sourceData = (byte[])source.Content;
            byte[] targetData = (byte[])target.Content;
            int sourceIndex = source.Offset;
            int targetIndex = target.Offset;
            // Both vectors are created once per call and reused for every pixel. A count of zero
            // writes nothing.
            ColorVector color = new ColorVector();
            PixelVector pixel = new PixelVector();
            while (count-- != 0)
            {
                color.LoadBytes(sourceData, sourceIndex);
                handler.Handle(color, pixel);
                pixel.StoreToBytes(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

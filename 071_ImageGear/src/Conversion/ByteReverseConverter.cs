/*
 * Runs an IXPairHandler over count pixels of byte samples. For each pixel it loads a pixel vector
 * at the source index, lets the handler fill a color vector, stores that vector at the target
 * index, and then advances both indexes by their strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal sealed class ByteReverseConverter : ChannelConverter
    {
        private IXPairHandler handler;

        public ByteReverseConverter(IXPairHandler handler)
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
            PixelVector pixel = new PixelVector();
            ColorVector color = new ColorVector();
            while (count-- != 0)
            {
                pixel.LoadFromBytes(sourceData, sourceIndex);
                handler.Handle(pixel, color);
                color.StoreBytes(targetData, targetIndex);
                sourceIndex += sourceStride;
                targetIndex += targetStride;
            }
        }
    }
}

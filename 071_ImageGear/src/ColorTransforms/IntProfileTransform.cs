/*
 * Adapts int-array samples for the byte-based profile transform. PackRows copies each pixel's
 * channels into a tightly packed byte buffer, skipping extra stride elements. UnpackRows writes
 * transformed bytes back into int elements at the target stride. BufferedProfileTransform calls
 * the two around the transform.
 */
using ImageGear.Core;
using Pipelines;

namespace ColorTransforms
{
    internal sealed class IntProfileTransform : BufferedProfileTransform
    {
        public IntProfileTransform(ImGearColorProfile source, ImGearColorProfile dest, ImGearRenderingIntents intent) : base(source, dest, intent)
        {
        }

        protected override void PackRows(ImGearArrayRef source, int stride, byte[] buffer, int channels, int count)
        {
            int[] data = (int[])source.Content;
            // skip is the gap after each pixel's channels. Stride 4 with 3 channels gives skip 1,
            // so one element per pixel is passed over.
            int skip = stride - channels;
            int dataIndex = source.Offset;
            int bufferIndex = 0;
            while (count-- != 0)
            {
                int channel = channels;
                while (channel-- != 0)
                {
                    // The (byte) cast keeps only the low eight bits of each int.
                    buffer[bufferIndex++] = (byte)data[dataIndex++];
                }
                dataIndex += skip;
            }
        }

        protected override void UnpackRows(byte[] buffer, int channels, ImGearArrayRef target, int stride, int count)
        {
            int[] data = (int[])target.Content;
            int skip = stride - channels;
            int dataIndex = target.Offset;
            int bufferIndex = 0;
            while (count-- != 0)
            {
                int channel = channels;
                while (channel-- != 0)
                {
                    // Bytes widen to ints in 0..255. Elements in the skip gap are left as they
                    // were.
                    data[dataIndex++] = buffer[bufferIndex++];
                }
                dataIndex += skip;
            }
        }
    }
}

/*
 * Runs a profile transform directly on byte samples. When a side's stride equals its channel
 * count, the caller's array is used as it is. Otherwise that side is staged through a reused
 * packed buffer. CopyRows gathers source pixels before the transform and scatters results to the
 * target after it.
 */
using Conversion;
using ImageGear.Core;

namespace Pipelines
{
    internal sealed class ByteProfileTransform : ProfileTransform
    {
        private byte[] sourceBuffer;
        private byte[] destBuffer;
        private ImGearArrayRef sourceRef;
        private ImGearArrayRef destRef;

        public ByteProfileTransform(ImGearColorProfile source, ImGearColorProfile dest, ImGearRenderingIntents intent) : base(source, dest, intent)
        {
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            // This must run first, as it sets sourceRef and destRef for this call.
            PrepareBuffers(source, sourceStride, target, targetStride, count);
            CopyRows(source, sourceStride, sourceRef, sourceChannels, sourceChannels, count);
            transform.Transform((byte[])sourceRef.Content, sourceRef.Offset, sourceChannels, (byte[])destRef.Content, destRef.Offset, destChannels, count);
            CopyRows(destRef, destChannels, target, targetStride, destChannels, count);
        }

        private void PrepareBuffers(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            SelectBuffer(source, sourceStride, ref sourceRef, ref sourceBuffer, sourceChannels, count);
            SelectBuffer(target, targetStride, ref destRef, ref destBuffer, destChannels, count);
        }

        private static void SelectBuffer(ImGearArrayRef data, int stride, ref ImGearArrayRef selected, ref byte[] buffer, int channels, int count)
        {
            // Packed data needs no staging: selected refers to the caller's data and the buffer is
            // left alone.
            if (stride == channels)
            {
                selected = data;
                return;
            }
            int size = count * channels;
            // The buffer grows to count * channels when too small and is otherwise reused.
            if (buffer == null || size > buffer.Length)
            {
                buffer = new byte[size];
            }
            selected = new ImGearArrayRef(buffer);
        }

        private static void CopyRows(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int channels, int count)
        {
            // When no buffer was chosen, both refs share one Content array and the copy is
            // skipped.
            if (source.Content != target.Content)
            {
                byte[] sourceData = (byte[])source.Content;
                byte[] targetData = (byte[])target.Content;
                // Each skip is the stride gap after a pixel's channels on that side. Stride 4 with
                // 3 channels skips 1 element per pixel.
                int sourceSkip = sourceStride - channels;
                int targetSkip = targetStride - channels;
                int sourceIndex = source.Offset;
                int targetIndex = target.Offset;
                while (count-- != 0)
                {
                    int channel = channels;
                    while (channel-- != 0)
                    {
                        targetData[targetIndex++] = sourceData[sourceIndex++];
                    }
                    sourceIndex += sourceSkip;
                    targetIndex += targetSkip;
                }
            }
        }
    }
}

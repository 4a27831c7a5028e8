/*
 * Base for profile transforms whose samples are not bytes. Convert packs count pixels into a byte
 * buffer through the subclass's PackRows, runs the transform over the packed buffers, and unpacks
 * the result with UnpackRows. The buffers are kept between calls.
 */
using Conversion;
using ImageGear.Core;

namespace Pipelines
{
    internal abstract class BufferedProfileTransform : ProfileTransform
    {
        private byte[] sourceBuffer;
        private byte[] destBuffer;

        protected abstract void PackRows(ImGearArrayRef source, int stride, byte[] buffer, int channels, int count);

        protected abstract void UnpackRows(byte[] buffer, int channels, ImGearArrayRef target, int stride, int count);

        protected BufferedProfileTransform(ImGearColorProfile source, ImGearColorProfile dest, ImGearRenderingIntents intent) : base(source, dest, intent)
        {
        }

        public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef target, int targetStride, int count)
        {
            // The buffers must fit count pixels before either copy runs.
            EnsureBuffers(count);
            PackRows(source, sourceStride, sourceBuffer, sourceChannels, count);
            transform.Transform(sourceBuffer, 0, sourceChannels, destBuffer, 0, destChannels, count);
            UnpackRows(destBuffer, destChannels, target, targetStride, count);
        }

        private void EnsureBuffers(int count)
        {
            // Both buffers are replaced together from the same count, so checking the source
            // buffer alone decides both. They grow and are never made smaller.
            if (sourceBuffer == null || sourceChannels * count > sourceBuffer.Length)
            {
                sourceBuffer = new byte[sourceChannels * count];
                destBuffer = new byte[destChannels * count];
            }
        }
    }
}

/*
 * Accepts any pair whose color models are equal and returns a copy transform over the source's
 * channel count. Registered first in ChannelConverter, it is chosen before any other rule.
 */
using ImageGear.Core;
using BitmapCodec;
using BitmapFormats;
using TransformLayout = Conversion.ColorTransform.TransformLayout;

namespace Pipelines
{
    sealed class SameColorFactory : ChannelConverter.IConverterFactory
    {
        #region IConverterFactory Members

        public bool Matches(ImGearColorSpace source, ImGearColorSpace target)
        {
            return (source.Color == target.Color);
        }

        public ChannelConverter Create(TransformLayout layout, ImGearColorSpace source, object state, ImGearColorSpace target)
        {
            return CopyTransform.Create(layout, source.ColorChannelCount);
        }
        #endregion
    }
}

/*
 * Base for converters that run a color-management transform between two color profiles. The
 * constructor builds source and destination profile objects and the transform from profile data.
 * It also records each side's channel count, which subclasses use for buffer sizes and strides.
 * Create picks a subclass by sample depth. The three disposable objects are released through
 * Dispose, with a finalizer as a fallback.
 */
using System;
using BitmapCodec;
using ImageGear.Core;

namespace Conversion
{
    internal abstract class ProfileTransform : ChannelConverter, IDisposable
    {
        private Palettes.ColorProfile sourceProfile;
        private Palettes.ColorProfile destProfile;
        protected Palettes.ColorTransform transform;
        protected readonly int sourceChannels;
        protected readonly int destChannels;

        protected ProfileTransform(ImGearColorProfile source, ImGearColorProfile dest, ImGearRenderingIntents intent)
        {
            // created stays false if any step throws, so finally releases whatever was already
            // built while the exception still propagates.
            bool created = false;
            try
            {
                sourceProfile = new Palettes.ColorProfile(source.ProfileData);
                destProfile = new Palettes.ColorProfile(dest.ProfileData);
                transform = new Palettes.ColorTransform(sourceProfile, destProfile, intent);
                Palettes.ColorProfile.ProfileInfo info = sourceProfile.Info;
                // The channel counts come from the color spaces named in each profile's info.
                sourceChannels = info.ColorSpace.GetChannelCount();
                info = destProfile.Info;
                destChannels = info.ColorSpace.GetChannelCount();
                created = true;
            }
            finally
            {
                if (!created)
                {
                    Dispose(false);
                }
            }
        }

        /// <summary>
        /// The finalizer passes false, so GC.SuppressFinalize is not called from it.
        /// </summary>
        ~ProfileTransform()
        {
            Dispose(false);
        }

        public static ProfileTransform Create(ColorTransform.TransformLayout layout, ImGearColorProfile source, ImGearColorProfile dest, ImGearRenderingIntents intent)
        {
            // After the depth assertion, any depth kind not listed returns null.
            Imaging.PlanValidator.AssertKnownDepth(layout);
            switch (layout.Depth)
            {
                case Palettes.PixelFormats.ColorModelKind.Byte:
                    return new Pipelines.ByteProfileTransform(source, dest, intent);
                case Palettes.PixelFormats.ColorModelKind.Short:
                    return new ColorTransforms.ShortProfileTransform(source, dest, intent);
                case Palettes.PixelFormats.ColorModelKind.Int:
                    return new ColorTransforms.IntProfileTransform(source, dest, intent);
                default:
                    return null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Each object is disposed and then set to null, so a second call skips objects already
        /// released. Only Dispose() passes true and suppresses finalization.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (transform != null)
            {
                transform.Dispose();
                transform = null;
            }
            if (sourceProfile != null)
            {
                sourceProfile.Dispose();
                sourceProfile = null;
            }
            if (destProfile != null)
            {
                destProfile.Dispose();
                destProfile = null;
            }
            if (disposing)
            {
                GC.SuppressFinalize(this);
            }
        }
    }
}

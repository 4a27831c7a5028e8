/*
 * Decides when a page's color needs profile-based conversion and builds the converter for it. A
 * conversion within one color space becomes a plain copy. Otherwise profiles are found through
 * ImGearColorProfileManager. When the target has no profile, the conversion runs through an
 * intermediate profile, preferring the RGB one, followed by a second converter chained after it.
 */
using BitmapCodec;
using BitmapFormats;
using Conversion;
using ImageGear.Core;

namespace Imaging
{
    internal sealed class ProfileTransformHelper
    {
        public static readonly int DefaultAlignment = 8;

        public static bool ProfilesAvailable(ImGearColorSpace source, ImGearColorSpace target)
        {
            // True only when both color spaces have a profile registered.
            return ImGearColorProfileManager.FindProfile(source) != null && ImGearColorProfileManager.FindProfile(target) != null;
        }

        public static bool RequiresProfileConversion(ImGearRasterPage page, ImGearColorSpace target)
        {
            // True only when the page has a profile, profiles are enabled, the DIB's color space
            // matches the profile's, and that space differs from the target. Every other case
            // returns false.
            if (page.ColorProfile != null && ImGearColorProfileManager.EnableProfiles)
            {
                if (page.DIB.ColorSpace.Color == page.ColorProfile.ColorSpace)
                {
                    return page.DIB.ColorSpace.Color != target.Color;
                }
            }
            return false;
        }

        public static ChannelConverter CreateTransform(ColorTransform.TransformLayout layout, ImGearColorSpace source, ImGearColorSpace target)
        {
            if (source.Color == target.Color)
            {
                // The copy covers the source's ColorChannelCount channels.
                return CopyTransform.Create(layout, source.ColorChannelCount);
            }
            // Both profiles must be found. GetRequiredProfile reports PROFILE_CONVERSION_FAILED
            // through ImGearException.ThrowError when one is missing.
            return ProfileTransform.Create(layout, GetRequiredProfile(source), GetRequiredProfile(target), ImGearColorProfileManager.RenderingIntent);
        }

        public static ChannelConverter CreateProfileTransform(ColorTransform.TransformLayout layout, ImGearColorProfile profile, ImGearColorSpace target)
        {
            if (profile.ColorSpace == target.Color)
            {
                ImGearColorSpace profileSpace = new ImGearColorSpace(profile.ColorSpace);
                // The channel count comes from a color space built from the profile's own space.
                return CopyTransform.Create(layout, profileSpace.ColorChannelCount);
            }
            ImGearColorProfile targetProfile = ImGearColorProfileManager.FindProfile(target);
            if (targetProfile != null)
            {
                return ProfileTransform.Create(layout, profile, targetProfile, ImGearColorProfileManager.RenderingIntent);
            }
            // With no profile for the target, the profile converts into the intermediate space.
            // ChannelConverter.Create builds the step from there to the target, and
            // ChainedTransform joins them, with first passed before second.
            ImGearColorProfile intermediateProfile = GetIntermediateProfile(profile);
            ImGearColorSpace intermediateSpace = new ImGearColorSpace(intermediateProfile.ColorSpace);
            ChannelConverter second = ChannelConverter.Create(layout, intermediateSpace, null, target);
            ChannelConverter first = ProfileTransform.Create(layout, profile, intermediateProfile, ImGearColorProfileManager.RenderingIntent);
            return ChainedTransform.Create(layout, intermediateSpace, first, second);
        }

        public static void ClearMismatchedProfile(ImGearRasterPage page)
        {
            ImGearColorProfile profile = page.ColorProfile;
            if (profile != null)
            {
                // Only the low eight bits of the profile's ColorSpace value take part in the
                // comparison. When they differ from the DIB's color, the page's profile is
                // removed.
                if ((int)page.DIB.ColorSpace.Color != ((int)profile.ColorSpace & 255))
                {
                    page.ColorProfile = null;
                }
            }
        }

        private static ImGearColorProfile GetRequiredProfile(ImGearColorSpace colorSpace)
        {
            ImGearColorProfile profile = ImGearColorProfileManager.FindProfile(colorSpace);
            if (profile == null)
            {
                string message = string.Format(global::Resources.ResourceStrings.ProfileNotFound(), colorSpace.Color.ToString());
                ImGearException.ThrowError(ImGearErrorCodes.PROFILE_CONVERSION_FAILED, message);
            }
            return profile;
        }

        private static ImGearColorProfile GetIntermediateProfile(ImGearColorProfile profile)
        {
            // The RGB profile is preferred. Otherwise the code falls back to the profile for the
            // given profile's own color space, which GetRequiredProfile insists on.
            ImGearColorProfile rgbProfile = ImGearColorProfileManager.FindProfile(ImGearColorSpaceIDs.RGB);
            if (rgbProfile != null)
            {
                return rgbProfile;
            }
            return GetRequiredProfile(new ImGearColorSpace(profile.ColorSpace));
        }
    }
}

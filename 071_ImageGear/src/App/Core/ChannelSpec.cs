/*
 * Describes one pixel layout: a colour space, a bit depth per channel, the total bits per pixel,
 * an opaque tag and a conversion flag. The depth-and-total constructors spread one depth over
 * every channel and derive or check the total. The array constructor takes per-channel depths and
 * sums them. Bad combinations are reported through ImGearException.ThrowError.
 */
using ImageGear.Core;

namespace App.Core
{
    internal class ChannelSpec
    {
        /// <summary>
        /// Shared disabled flag, used as the transform by the four-argument constructor.
        /// </summary>
        public static ConversionFlag Identity;
        public ImGearColorSpace Space;
        public int[] BitDepths;
        public int Total;
        public object Tag;
        public ConversionFlag Transform;

        static ChannelSpec()
        {
            Identity = default(ConversionFlag);
            Identity.Enabled = false;
        }

        public ChannelSpec(ImGearColorSpaceIDs colorSpace, int channelDepth, int total, object tag)
            : this(colorSpace, channelDepth, total, tag, Identity)
        {
        }

        public ChannelSpec(ImGearColorSpaceIDs colorSpace, int channelDepth, int total, object tag, ConversionFlag transform)
        {
            if (channelDepth < 0 || total < 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            // One of depth and total must be non-zero, because a zero total is derived from the
            // depth.
            if (channelDepth == 0 && total == 0)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            Space = new ImGearColorSpace(colorSpace);
            if (channelDepth != 0)
            {
                int channels = ConversionMatcher.CountChannels(Space);
                BitDepths = new int[channels];
                for (int i = 0; i < channels; i++)
                {
                    BitDepths[i] = channelDepth;
                }
                // Example: with 3 channels and depth 8, a zero total becomes 24, while a total of
                // 16 fails the check below.
                if (total == 0)
                {
                    total = channelDepth * channels;
                }
                else if (total < channelDepth * channels)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.VALUES_ARE_INCOMPATIBLE);
                }
            }
            else if (ConversionMatcher.CountChannelsWithAlpha(Space) > total)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            Total = total;
            Tag = tag;
            Transform = transform;
        }

        public ChannelSpec(ImGearColorSpaceIDs colorSpace, int[] bitDepths, object tag, ConversionFlag transform)
        {
            Space = new ImGearColorSpace(colorSpace);
            int channels = ConversionMatcher.CountChannels(Space);
            if (channels != bitDepths.Length)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
            }
            // The caller's array is stored, not copied, and Total is the sum of its entries.
            BitDepths = bitDepths;
            Total = 0;
            for (int i = 0; i < channels; i++)
            {
                Total += BitDepths[i];
            }
            Tag = tag;
            Transform = transform;
        }
    }
}

/*
 * Pairs a colour space with its per-channel bit depths; the DIB constructor clones the depth
 * array, while the other constructor keeps the caller's array as given.
 */
using ImageGear.Core;

namespace App.Core
{
    internal class ColorSpaceInfo
    {
        public ImGearColorSpace ColorSpace;
        public int[] ChannelDepths;

        public ColorSpaceInfo(ImGearDIB dib)
        {
            ColorSpace = dib.ColorSpace;
            ChannelDepths = (int[])dib.ChannelDepths.Clone();
        }

        public ColorSpaceInfo(ImGearColorSpace colorSpace, int[] channelDepths)
        {
            ColorSpace = colorSpace;
            ChannelDepths = channelDepths;
        }
    }
}

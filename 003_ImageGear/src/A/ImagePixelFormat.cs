/*
 * Describes a pixel layout as a color space, a channel count and one bit depth shared by every
 * channel, and compares two such layouts by value. The converter builds these from a page's DIB
 * and passes them to the format table to find a media format and a scanline converter.
 */
namespace A
{
    using ImageGear.Core;

    internal class ImagePixelFormat
    {
        internal ImGearColorSpaceIDs ColorSpace;
        internal int ChannelCount;
        internal int BitsPerChannel;

        // The same three values under the names the pixel format table and the scanline
        // converters use.
        internal ImGearColorSpaceIDs A
        {
            get { return ColorSpace; }
            set { ColorSpace = value; }
        }

        internal int B
        {
            get { return ChannelCount; }
            set { ChannelCount = value; }
        }

        internal int C
        {
            get { return BitsPerChannel; }
            set { BitsPerChannel = value; }
        }

        internal ImagePixelFormat(ImGearColorSpaceIDs colorSpace, int channelCount, int bitsPerChannel)
        {
            this.ColorSpace = colorSpace;
            this.ChannelCount = channelCount;
            this.BitsPerChannel = bitsPerChannel;
        }

        public static bool operator ==(ImagePixelFormat left, ImagePixelFormat right)
        {
            // Both operands are cast to object so that the null test compares references and does
            // not call this operator again. Two nulls are equal, and one null is unequal to any
            // instance.
            if (((object)left == null) || ((object)right == null))
            {
                return ((object)left == (object)right);
            }
            // Two layouts are equal only when all three values match, for example RGB, 3 channels
            // and 8 bits.
            return ((left.ColorSpace == right.ColorSpace) && ((left.ChannelCount == right.ChannelCount) && (left.BitsPerChannel == right.BitsPerChannel)));
        }

        public static bool operator !=(ImagePixelFormat left, ImagePixelFormat right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override bool Equals(object o)
        {
            // Any object that is not an ImagePixelFormat becomes null through the as cast, so the
            // comparison returns false.
            return this == (o as ImagePixelFormat);
        }
    }
}

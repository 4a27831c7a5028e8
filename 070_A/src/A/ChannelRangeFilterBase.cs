using ImageGear.Core;

namespace A
{
    /// <summary>
    /// A rectangle filter (<see cref="RectangleFilterBase"/>) over a range of channels: I is the image's channel
    /// count, J the first channel and K the last one processed. A last channel below 0 or past the
    /// image's channels means up to the last channel of the image.
    /// </summary>
    internal class ChannelRangeFilterBase : RectangleFilterBase
    {
        internal int I;
        internal int J;
        internal int K;

        public ChannelRangeFilterBase(ImGearDIB image, int firstChannel, int lastChannel, IImGearRectangle rect)
            : base(image, rect)
        {
            I = image.ChannelCount;
            J = System.Math.Max(firstChannel, 0);
            K = (lastChannel < 0 || lastChannel >= I) ? I - 1 : lastChannel;
        }
    }
}

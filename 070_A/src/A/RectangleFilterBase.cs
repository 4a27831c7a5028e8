using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Base of the filters that work on a rectangle of an image: the rectangle given, or the whole
    /// image when none or an empty one is given, limited to the image. A and B are its left and top, C and D its
    /// width and height, E and F its last column and last row.
    /// </summary>
    internal class RectangleFilterBase
    {
        internal int A;
        internal int B;
        internal int C;
        internal int D;
        internal int E;
        internal int F;

        public RectangleFilterBase(ImGearDIB image, IImGearRectangle rect)
        {
            int left = 0;
            int top = 0;
            int right = image.Width;
            int bottom = image.Height;
            if (rect != null && !rect.IsEmpty())
            {
                left = System.Math.Max(rect.Left, 0);
                top = System.Math.Max(rect.Top, 0);
                right = System.Math.Min(rect.Left + rect.Width, image.Width);
                bottom = System.Math.Min(rect.Top + rect.Height, image.Height);
            }
            A = left;
            B = top;
            C = System.Math.Max(right - left, 0);
            D = System.Math.Max(bottom - top, 0);
            E = A + C - 1;
            F = B + D - 1;
        }
    }
}

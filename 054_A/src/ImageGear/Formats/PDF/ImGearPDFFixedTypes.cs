using System.Runtime.InteropServices;

namespace ImageGear.Formats.PDF
{
    /// <summary>
    /// Rectangle of 16.16 fixed-point values, passed to the engine by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedRect
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public ImGearPDFFixedRect()
        {
        }

        public ImGearPDFFixedRect(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    /// <summary>
    /// Transformation matrix [A B C D H V] of 16.16 fixed-point values, passed to the engine by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedMatrix
    {
        public int A;
        public int B;
        public int C;
        public int D;
        public int H;
        public int V;

        /// <summary>Sets every entry to zero.</summary>
        public void Empty()
        {
            A = B = C = D = H = V = 0;
        }
    }

    /// <summary>
    /// Point of 16.16 fixed-point values, passed to the engine by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedPoint
    {
        public int H;
        public int V;

        public ImGearPDFFixedPoint()
        {
        }

        public ImGearPDFFixedPoint(int h, int v)
        {
            H = h;
            V = v;
        }
    }

    /// <summary>
    /// Quadrilateral of four fixed-point corners, passed to the engine by reference. The corners are kept inline
    /// (top left, top right, bottom left, bottom right) so the engine reads eight fixed values.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class ImGearPDFFixedQuad
    {
        private int tlH, tlV, trH, trV, blH, blV, brH, brV;

        public ImGearPDFFixedPoint TopLeft
        {
            get { return new ImGearPDFFixedPoint(tlH, tlV); }
            set { tlH = value.H; tlV = value.V; }
        }

        public ImGearPDFFixedPoint TopRight
        {
            get { return new ImGearPDFFixedPoint(trH, trV); }
            set { trH = value.H; trV = value.V; }
        }

        public ImGearPDFFixedPoint BottomLeft
        {
            get { return new ImGearPDFFixedPoint(blH, blV); }
            set { blH = value.H; blV = value.V; }
        }

        public ImGearPDFFixedPoint BottomRight
        {
            get { return new ImGearPDFFixedPoint(brH, brV); }
            set { brH = value.H; brV = value.V; }
        }
    }
}

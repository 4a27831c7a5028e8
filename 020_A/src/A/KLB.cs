using System.Drawing;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// The data of a label page (LabelDocumentFormat.LabelPage): page attributes, scale, text position, the
    /// current text run, fonts, colour and page size.
    /// </summary>
    internal struct KLB
    {
        /// <summary>The page attributes read by LabelDocumentFormat.LoadPageAttributes.</summary>
        public PageAttributes A;
        public double B;
        public uint C;
        public uint D;
        public uint E;
        public byte[] F;
        public byte[] G;
        public byte H;
        public int I;
        public JLB[] J;
        public uint K;
        public int L;
        public int M;
        public bool N;
        public Color O;
        public short P;
        public short Q;
        public ImGearResolution R;

        internal struct PageAttributes
        {
            public byte A;
            public byte B;
            public ushort C;
            public ushort D;
            public uint E;
            public uint F;
            public short G;
        }
    }
}

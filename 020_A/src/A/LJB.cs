using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Reads the start of the picture data of a structured-field image (RJB): the image segment's
    /// self-defining parameters (begin segment 0x70, begin image content 0x91, image size 0x94,
    /// image encoding 0x95, IDE size 0x96, ...) up to and including the 4-byte header (0xFE92 and
    /// a 2-byte length) of the first image data segment.
    /// </summary>
    internal class LJB
    {
        /// <summary>
        /// The image data segment size the writer uses.
        /// </summary>
        internal static int MT()
        {
            return 8153;
        }

        /// <summary>
        /// Parses the parameters before the first image data segment. Leaves the stream just after
        /// that segment's 4-byte header.
        /// </summary>
        internal static LJB.JJB NT(VDB stream)
        {
            LJB.JJB result = new LJB.JJB();
            result.D.H = 1;
            for (;;)
            {
                byte code = stream.LB();
                if (code == 0xFE)
                {
                    byte extended = stream.LB();
                    int length = (ushort)stream.DC();
                    if (extended == 0x92)
                    {
                        // the first image data segment: its length is what remains to read
                        result.D.J = (ushort)length;
                        return result;
                    }
                    stream.OB((long)length, RDB.Current);
                    continue;
                }
                int size = stream.LB();
                long next = stream.GB + size;
                switch (code)
                {
                    case 0x94:
                        // image size: unit base, resolutions, width, height
                        result.D.A = stream.LB();
                        result.D.B = stream.DC();
                        result.D.C = stream.DC();
                        result.D.D = stream.DC();
                        result.D.E = stream.DC();
                        break;
                    case 0x95:
                        // image encoding: compression, recording algorithm, bit order
                        result.D.F = stream.LB();
                        if (size > 1)
                        {
                            result.D.I = stream.LB();
                        }
                        if (size > 2)
                        {
                            result.D.K = stream.LB();
                        }
                        break;
                    case 0x96:
                        // image data element size in bits
                        result.D.H = stream.LB();
                        break;
                    case 0x93:
                    case 0x71:
                        // end of the image content or segment before any data
                        ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_BADFILETYPE, string.Empty);
                        break;
                }
                stream.OB(next, RDB.Begin);
            }
        }

        /// <summary>
        /// The values read from the image segment's parameters.
        /// </summary>
        public class JJB : IY
        {
            public LJB.KJB D;

            public JJB()
            {
            }

            /// <summary>
            /// The compression named by the image encoding parameter.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    switch (this.D.F)
                    {
                        case 0x01:
                            return ImGearCompressions.IBM_MMR;
                        case 0x03:
                            return ImGearCompressions.NONE;
                        case 0x08:
                            return ImGearCompressions.ABIC;
                        case 0x80:
                            return ImGearCompressions.CCITT_G3;
                        case 0x81:
                            return ImGearCompressions.CCITT_G32D;
                        case 0x82:
                            return ImGearCompressions.CCITT_G4;
                        case 0x83:
                            return ImGearCompressions.JPEG;
                        default:
                            return ImGearCompressions.UNKNOWN;
                    }
                }
            }
        }

        /// <summary>
        /// A unit base, B/C horizontal and vertical resolution, D/E width and height, F compression
        /// code, H bits per image data element, I recording algorithm, J length of the first image
        /// data segment, K bit order.
        /// </summary>
        public struct KJB
        {
            public byte A;
            public short B;
            public short C;
            public short D;
            public short E;
            public byte F;
            public short H;
            public int I;
            public ushort J;
            public int K;
        }
    }
}

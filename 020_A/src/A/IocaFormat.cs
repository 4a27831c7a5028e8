using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// The IOCA image segment filter ImGearAdvancedFormats registers (format ICA): a file that is one
    /// image segment (begin segment 0x70, begin image content 0x91, ...). NT reads the segment's
    /// self-defining parameters (image size 0x94, image encoding 0x95, IDE size 0x96, ...) up to and
    /// including the 4-byte header (0xFE92 and a 2-byte length) of the first image data segment; the
    /// structured-field filter (RJB) reads the images it holds with it too. Bilevel images, fax coded
    /// (0x80, 0x81, 0x82, 0x01) as RJB decodes them, or uncompressed (0x03, 1 = black).
    /// </summary>
    internal class IocaFormat : LY
    {
        public IocaFormat()
        {
            A = ImGearFormats.ICA;
        }

        public override int WO(VDB stream, BY options)
        {
            return 1;
        }

        /// <summary>A begin segment parameter followed by a begin image content parameter.</summary>
        public override bool JP(VDB stream)
        {
            if (!stream.KB(2L))
            {
                return false;
            }
            byte[] start = stream.LC(2);
            if (start[0] != 0x70 || !stream.KB(start[1] + 1L))
            {
                return false;
            }
            stream.OB((long)start[1], RDB.Current);
            return stream.LB() == 0x91;
        }

        public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options)
        {
            stream.BC = ABB.B;
            IocaFormat.JJB info = IocaFormat.NT(stream);
            // index 0 black, index 1 white: the run-length rows start white
            info.CL = new ImGearRGBQuad[2];
            info.CL[1].Red = info.CL[1].Green = info.CL[1].Blue = byte.MaxValue;
            return info;
        }

        public override ImGearRasterPage UP(IY header)
        {
            IocaFormat.JJB info = (IocaFormat.JJB)header;
            ImGearRasterPage page = new ImGearRasterPage(info.D.D, info.D.E, new ImGearColorSpace(ImGearColorSpaceIDs.I), new int[] { 1 }, false);
            ImGearResolution resolution = default(ImGearResolution);
            // unit base 0: per ten inches, 1: per ten centimetres
            resolution.Units = info.D.A == 0 ? ImGearResolutionUnits.TEN_INCHES : info.D.A == 1 ? ImGearResolutionUnits.TEN_CENTIMETERS : ImGearResolutionUnits.NO_ABS;
            resolution.XNumerator = info.D.B;
            resolution.YNumerator = info.D.C;
            resolution.XDenominator = resolution.YDenominator = 1;
            page.DIB.ImageResolution = resolution;
            page.Metadata.Child = info.AL;
            return page;
        }

        /// <summary>
        /// Decodes the image data segments that follow where RP left the stream; the source (HJB)
        /// reads them from their headers on, so the stream steps back over the first one's header.
        /// </summary>
        public override void TP(ImGearRasterPage page, VDB stream, IY header)
        {
            IocaFormat.JJB info = (IocaFormat.JJB)header;
            bool reversed = info.D.K == 1;
            stream.OB(-4L, RDB.Current);
            HJB source = new HJB(stream.FB, stream.BC, false, 65535, (long)info.D.J);
            switch (info.D.F)
            {
                case 0x80:
                    new GWB(reversed, false).L(source, 0, page.DIB, info.D.E, 0, false, false, false);
                    break;
                case 0x81:
                    new GWB(reversed, false).P(source, 0, page.DIB, info.D.E, 0);
                    break;
                case 0x82:
                    new GWB(reversed, false).M(source, 0, page.DIB, info.D.E, 0);
                    break;
                case 0x01:
                    new GWB(reversed, false).O(source, 0, page.DIB, info.D.E, 0);
                    break;
                case 0x03:
                    {
                        KBB dib = (KBB)page.DIB;
                        byte[] row = new byte[(dib.Width + 7) / 8];
                        int[] runs = GDB.O(dib.Width);
                        for (int y = 0; y < dib.Height; y++)
                        {
                            for (int i = 0; i < row.Length; i++)
                            {
                                byte value = source.LB();
                                row[i] = (byte)~(reversed ? App.ByteConversion.BitReversal.Table[value] : value);
                            }
                            GDB.R(row, 0, runs, dib.Width);
                            dib.D[y] = GDB.P(runs);
                        }
                        break;
                    }
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.COMPRESSION_NOT_SUPPORTED, string.Empty);
                    break;
            }
        }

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
        internal static IocaFormat.JJB NT(VDB stream)
        {
            IocaFormat.JJB result = new IocaFormat.JJB();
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
            public IocaFormat.KJB D;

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

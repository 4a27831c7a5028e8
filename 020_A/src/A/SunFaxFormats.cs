/*
 * Provides handlers for two raster formats, IG_IMG_SUN and IG_IMG_SUN3C. Both follow the same
 * pattern. JP recognizes a file by its leading bytes, and RP reads the header into a YIB or CJB
 * info object with a two-entry black-and-white palette. UP then builds an empty one-bit page from
 * that info, and TP moves to the image data and decodes it into the page with GWB. GQ offers only
 * a one-bit bitonal layout for saving, and neither EQ writes anything.
 */
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    class SunFaxFormat : LY
    {
        public class YIB : IY
        {
            public XIB D;
            public YIB() {}
            public override ImGearCompressions ZK { get { return ImGearCompressions.NONE; } }
        }

        public class ZIB : BY
        {
            public ZIB() {} 
        }

        /// <summary>
        /// Header values for SunFaxFormat: A is the width and B the height in pixels, D the
        /// compression and E the resolution. F is a header value that TP combines with G, the
        /// reader position recorded right after F was read, to reach the image data.
        /// </summary>
        public struct XIB
        {
            public int A;
            public int B;
            public ushort C;
            public ImGearCompressions D;
            public ImGearResolution E;
            public int F;
            public long G;
        }

        public SunFaxFormat() { Init(); }
        private void Init()
        {
            A = ImGearFormats.IG_IMG_SUN;
            B = MOB.B(4630); C = MOB.B(4630); D = MOB.B(4637);
        }
        public override int WO(VDB A, BY B) { return 1; }

        public override void TP(ImGearRasterPage A, VDB B, IY C)
        {
            YIB ds = (YIB)C;
            // Moves the reader by F minus G with RDB.B, then decodes with GWB.M, passing the
            // height B as the row count.
            B.OB(ds.D.F - ds.D.G, RDB.B);
            new GWB(false, false).M(B, 0, ((ImageGear.Core.ImGearPage)A).DIB, ds.D.B, 0);
        }

        /// <summary>
        /// Tests for the ASCII digits '0' to '9'.
        /// </summary>
        private bool IsDigit(byte A) { if (A>=48 && A<=57) return true; return false; }
        /// <summary>
        /// True when A starts with every byte of B; A must be at least as long as B.
        /// </summary>
        private bool Matches(byte[] A, byte[] B) { bool nRet = true;
            for (int i=0; i<B.Length && nRet; i++) if (A[i] != B[i]) nRet = false; return nRet; }

        public override IY RP(VDB A, int B, bool C, BY D)
        {
            // The header is read in byte order ABB.A, and the resolution starts from its default
            // value before its fields are set.
            A.BC = ABB.A;
            YIB ds = new YIB(); 
            ds.D.C = 0; ds.D.E = default(ImGearResolution);
	        
	        A.OB(8, RDB.B);
	        A.OB(20, RDB.B);
	        byte[] magic = A.LC(8);
	        string s = IBB.E(8, magic, 0);

            // Only one magic string is accepted, and it marks the data as uncompressed; any other
            // value throws as unsupported.
            if (s == MOB.B(4648))
                ds.D.D = ImGearCompressions.NONE;
            else
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNSUPPORTED_PRIMITIVE,
                    MOB.B(4665), (int)ImGearFormats.IG_IMG_SUN, (int)ds.D.D);
            A.OB(8, RDB.B);

	        // Width and height come first. After the next OB call, a 4-byte units tag follows, and
	        // a tag starting with 'in' selects inches while any other tag leaves the resolution
	        // without units.
	        ds.D.A = A.FC(); ds.D.B = A.FC();
            A.OB(4, RDB.B);
            byte[] units = A.LC(4);
	        if (units[0] == 'i' && units[1] == 'n')
		        ds.D.E.Units = ImGearResolutionUnits.INCHES;
            else
                ds.D.E.Units = ImGearResolutionUnits.NONE;
	        // Only whole-number resolutions are read; both denominators are fixed at 1.
	        ds.D.E.XNumerator = A.FC();  ds.D.E.XDenominator = 1;
            ds.D.E.YNumerator = A.FC();  ds.D.E.YDenominator = 1;

            A.OB(4, RDB.B);
	        ds.D.F = A.FC();  
            // G is taken right after F is read, so TP can compute the move from F - G.
            ds.D.G = A.GB;

            ds.CL = new ImGearRGBQuad[2];
            // Palette index 0 is black and 1 is white, the reverse of the Interpress handler's
            // palette.
            byte zero = 0; ds.CL[0].Red = ds.CL[0].Green = ds.CL[0].Blue = zero;
            byte ff = 255; ds.CL[1].Red = ds.CL[1].Green = ds.CL[1].Blue = ff;
            ds.CL[0].Reserved = ds.CL[1].Reserved = zero;
            return ds;
        }

        public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
        {
            ArrayList al = new ArrayList();
            int i = al.Add(new EZ(ImGearColorSpaceIDs.BITONAL, 1, 0, null));     
            return GZ.U(A, al, D, E);
        }

        /// <summary>
        /// A stream with fewer than 8 bytes available is rejected before anything is read;
        /// otherwise the 8 bytes must equal MOB.B(4750).
        /// </summary>
        public override bool JP(VDB A)
        {
	        if(A.KB(8) ==  false) return false;
	        byte[] hdr = A.LC(8);
	        string s = IBB.E(8, hdr, 0);
	        if (s == MOB.B(4750)) 
		        return true;
	        return false;
        }

        public override BY PP() { return new ZIB(); }

        /// <summary>
        /// The page is created as one-bit GRAY rather than BITONAL, using the header's resolution.
        /// </summary>
        public override ImGearRasterPage UP(IY A)
        {
            YIB ys = (YIB)A;
            return new ImGearRasterPage(ys.D.A, ys.D.B, new ImGearColorSpace(ImGearColorSpaceIDs.GRAY),
                new int[] {1}, false) {DIB = { ImageResolution = ys.D.E }};
        }
        public override void EQ(ImGearRasterPage A, VDB B, int C, ImGearCompressions D, 
            ImGearSavingModes E, ImGearSaveOptions F, BY G)
        {
        }
    }

    class Sun3cFaxFormat : LY
    {
        public class CJB : IY
        {
            public BJB D;
            public CJB() {}
            public override ImGearCompressions ZK { get { 
                // A C value of 1 reports RLE and any other value reports no compression, while TP
                // decodes only C values 1 and 3.
                return D.C == 1 ? ImGearCompressions.RLE : ImGearCompressions.NONE; } }
        }

        public class DJB : BY
        {
            public DJB() {}
        }

        /// <summary>
        /// Header fields in file order, 22 bytes in all. E is used as the height in rows, F is
        /// multiplied by 8 in RP and then used as the width, and G is the dots-per-inch value for
        /// both axes. C picks the decoder, and H and J set GWB's two options.
        /// </summary>
        public struct BJB
        {
            public int A;
            public short B;
            public byte C;
            public byte D;
            public int E;
            public int F;
            public short G;
            public byte H;
            public byte I;
            public byte J;
            public byte K;
        }

        /// <summary>
        /// NC (1) and OC (3) are the C values decoded by GWB.L and GWB.M; PC is the H value that
        /// turns on GWB's first option.
        /// </summary>
        private const byte NC = 1, OC = 3;
        private const byte PC = 1;

        public Sun3cFaxFormat() { Init(); }
        private void Init()
        {
            A = ImGearFormats.IG_IMG_SUN3C;
            B = MOB.B(4767); C = MOB.B(4767); D = MOB.B(4774);
        }
        public override int WO(VDB A, BY B) { return 1; }

        public override void TP(ImGearRasterPage A, VDB B, IY C)
        {
            CJB ds = (CJB)C;
            // The GWB options come from the header: the first is on when H is 1, the second when J
            // is 0.
            bool s1 = ds.D.H == PC;
            bool s2 = ds.D.J == 0;

            GWB ez = new GWB(s1, s2);
            // Any C value other than 1 or 3 leaves the page undecoded, and no error is raised.
            switch (ds.D.C)
            {
                case NC:
    		        // No move is made before decoding, so it starts wherever the reader stands,
    		        // which after RP is just past the 22-byte header. Both calls pass E as the row
    		        // count.
    		        ez.L(B, 0, ((ImageGear.Core.ImGearPage)A).DIB, ds.D.E, 0, false, false, false);
                    break;
                case OC:
                    ez.M(B, 0, ((ImageGear.Core.ImGearPage)A).DIB, ds.D.E, 0);
                    break;
            }
        }

        public override IY RP(VDB A, int B, bool C, BY D)
        {
            A.BC = ABB.A;
            CJB ds = new CJB(); 

            // Fields are read one after another with no seeks, in the order of BJB, using byte
            // order ABB.A.
            ds.D.A = A.FC();
            ds.D.B = A.DC();
            ds.D.C = A.LB();
            ds.D.D = A.LB();
            ds.D.E = A.FC();
            ds.D.F = A.FC();
            ds.D.G = A.DC();
            ds.D.H = A.LB();
            ds.D.I = A.LB();
            ds.D.J = A.LB();
            ds.D.K = A.LB();

            // F is scaled before UP uses it as the width and before it is stored as metadata tag
            // 1003: 216 becomes 1728.
            ds.D.F *= 8;  

            ds.CL = new ImGearRGBQuad[2];
            byte zero = 0; ds.CL[0].Red = ds.CL[0].Green = ds.CL[0].Blue = zero;
            byte ff = 255; ds.CL[1].Red = ds.CL[1].Green = ds.CL[1].Blue = ff;
            ds.CL[0].Reserved = ds.CL[1].Reserved = zero;

            if (C)
            {
                ds.AL = new ImGearMetadataTree(ImGearMetadataFormats.SUN3C, (int)ImGearMetadataFormats.SUN3C);
                int metaind = ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1000, ds.D.B, ImGearNativeDataTypes.SHORT, false));
                ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1001, ds.D.C, ImGearNativeDataTypes.BYTE, false));
                ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1002, ds.D.E, ImGearNativeDataTypes.LONG, false));
                metaind = ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1003, ds.D.F, ImGearNativeDataTypes.LONG, false));
                metaind = ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1004, ds.D.G, ImGearNativeDataTypes.SHORT, false));
                ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1005, ds.D.H, ImGearNativeDataTypes.BYTE, false));
                ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1006, ds.D.I, ImGearNativeDataTypes.BYTE, false));
                metaind = ds.AL.Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.SUN3C,
                    1007, ds.D.J, ImGearNativeDataTypes.BYTE, false));
            }
            return ds;
        }

        public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
        {
            ArrayList al = new ArrayList();
            al.Add(new EZ(ImGearColorSpaceIDs.BITONAL, 1, 0, null));      
            return GZ.U(A, al, D, E);
        }

        public override bool JP(VDB A)
        {
	        if (!A.KB(4)) return false;
	        byte[] hdr = A.LC(4);
	        // Signature check: 0x27, 'C', '1' and a zero byte.
	        if (hdr[0] == 0x27 && hdr[1] == 'C' && hdr[2] == '1' && hdr[3] == 0)
		        return true;
	        return false;
        }

        public override BY PP() { return new DJB(); }

        public override ImGearRasterPage UP(IY A)
        {
            CJB cjb = (CJB)A;
            // F gives the width and E the height; G is applied as the same inch resolution on both
            // axes.
            ImGearRasterPage img = new ImGearRasterPage(cjb.D.F, cjb.D.E, 
                new ImGearColorSpace(ImGearColorSpaceIDs.GRAY), new int[] {1}, false);
             
            ImGearResolution a = new ImGearResolution(ImGearResolutionUnits.INCHES);
            int xy = cjb.D.G;
            a.YNumerator = a.XNumerator = xy;
            a.XDenominator = a.YDenominator = 1;
            img.DIB.ImageResolution = a;
            // Attaches the tree that RP built when metadata was requested.
            img.Metadata.Child = A.AL;
            return img;
        }

        public override void EQ(ImGearRasterPage A, VDB B, int C, ImGearCompressions D, 
            ImGearSavingModes E, ImGearSaveOptions F, BY G)
        {
        }
    }
}

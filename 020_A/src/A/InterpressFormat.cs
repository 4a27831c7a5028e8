/*
 * Recognizes Interpress image files by a 36-byte header string and reads the page size and
 * resolution from fixed file offsets. It then decodes the raster into a one-bit bitonal page. RP
 * reads the header into ImageInfo and leaves the reader at offset YB, where TP expects the
 * raster's 12-byte header. UP builds the empty page from that info, and TP fills it row by row. GQ
 * returns null, and EQ writes no image data itself.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    class InterpressFormat : LY
    {
        public const string LC = "Interpress/Xerox/1.0/ImgFormat/1.00 ";
        public const string MC = "Interpress/Xerox/2.0/ImgFormat/2.00 ";

        public const long UB = 472, VB = 474, WB = 478, XB = 496, YB = 502;
        public const byte ZB = 112; public const int AC = 113, BC = 0, CC = 1, DC = 2, EC = 3; 
        public const int FC = 1, GC = 2, HC = 3, IC = 4; 
        public const int JC = 15, KC = 16; 

        /// <summary>
        /// Page size and resolution filled by Read. Resolution starts at 0/1 inches, so it has a
        /// defined value before Read runs.
        /// </summary>
        private class ImageInfo : IY
        {
            public short Width, Height; public ImGearResolution Resolution;

            public ImageInfo()
            {
                Resolution = new ImGearResolution(ImGearResolutionUnits.INCHES);
                Resolution.XNumerator = Resolution.YNumerator = 0; Resolution.XDenominator = Resolution.YDenominator = 1;
            }

            public void Read(VDB A)
            {
                // Byte order is set to ABB.B, then height and width are read as 16-bit values from
                // offsets 474 and 478.
                A.BC = ABB.B; A.OB(InterpressFormat.VB, RDB.Begin); Height = A.DC();
                A.OB(InterpressFormat.WB, RDB.Begin); Width = A.DC();

                A.OB(InterpressFormat.XB, RDB.Begin);
                // A single numerator and denominator at offset 496 serve both axes, so the
                // resolution is always square.
                Resolution.XNumerator = Resolution.YNumerator = A.EC();
                Resolution.XDenominator = Resolution.YDenominator = A.EC();

                // Leaves the reader at offset 502, where TP begins reading the raster.
                A.OB(InterpressFormat.YB, RDB.Begin);

                CL = new ImGearRGBQuad[2];
                // Index 0 is white and index 1 is black, so a set bit in the decoded rows maps to
                // black.
                byte zero = 255; CL[0].Red = CL[0].Green = CL[0].Blue = zero;
                zero = 0; CL[1].Red = CL[1].Green = CL[1].Blue = zero;
            }

            public override ImGearCompressions ZK { get { return ImGearCompressions.CCITT_G4; } }
        }

        private class VIB : BY
        {
            public VIB() {}
        }

        public InterpressFormat() { Init(); InitFormatHandlers(); } 

        public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, 
            ImGearSaveOptions D, bool E)
        {
            ArrayList al = new ArrayList();       
            return null;
        }

        /// <summary>
        /// Creates a bitonal page with one bit per pixel, sized from the header and carrying its
        /// resolution and metadata tree.
        /// </summary>
        public override ImGearRasterPage UP(IY A)
        {
            ImageInfo info = (ImageInfo)A;
            return new ImGearRasterPage(info.Width, info.Height, new ImGearColorSpace(ImGearColorSpaceIDs.BITONAL),
                new int[] {1}, false){DIB =  { ImageResolution = info.Resolution },
                Metadata ={ Child = info.AL}};
        }

        public override bool JP(VDB A)
        {
            bool ret = false;
	        // Needs 36 available bytes; the header text is accepted only if it equals one of the
	        // two MOB strings.
	        if (!A.KB(36)) return ret;
	        byte[] hdr = A.LC(36);
	        string s = IBB.E(36, hdr, 0);
            if (s.CompareTo(MOB.B(4348)) == 0 || 
                s.CompareTo(MOB.B(4421)) == 0)
                ret = true;
	        return ret;
        }

        public override IY RP(VDB A, int B, bool C, BY D)
        {
            ImageInfo i = new ImageInfo(); i.Read(A);
            // The metadata tree is created empty; no header values are added to it.
            if (C)
                i.AL = new ImGearMetadataTree(ImGearMetadataFormats.INTERPRESS, 
                    (int)ImGearMetadataFormats.INTERPRESS);
            return i;
        }

        public override BY PP() { return null; }
        public override int WO(VDB A, BY B) { return 1; }

        public override void EQ(ImGearRasterPage A, VDB B, int C, 
            ImGearCompressions D, ImGearSavingModes E, ImGearSaveOptions F, BY G)
        {
            // Only asks the base class for a writer and throws a compression-format mismatch when
            // there is none; nothing in this method writes to B.
            using (XY xy = base.GQ(A, G, D, F))
            {
                if (null == xy)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_COMPRESSION_FORMAT_MISMATCH, MOB.B(31),
                        (int)ImGearFormats.IG_IMG_INTERPRESS, (int)D);
            }
        }

        private void InitFormatHandlers() {}

        private void Init()
        {
            A = ImGearFormats.IG_IMG_INTERPRESS;
            B = MOB.B(4494); C = MOB.B(4501); D = MOB.B(3899);
        }

        /// <summary>
        /// Gives the single set bit for position A of a 4-bit group, counted from the left: 0 gives
        /// 8, 3 gives 1.
        /// </summary>
        private int NibbleBit(int A) { return (1 << (3 - A)); } 

        /// <summary>
        /// Decodes each row into dorw as one sample per byte, then packs the samples to bits. The
        /// row's mode sits in eol. Mode 0 means raw bits, and modes 1 to 3 mean nibble codes: 1 is
        /// XORed with the previous row, 3 is XORed within the row at distance shift, and 2 is kept
        /// as decoded. The code that ends a row becomes the next row's mode, and 113 (AC) ends the
        /// image.
        /// </summary>
        public override void TP(ImGearRasterPage A, VDB B, IY C)
	    {
		    ImageInfo i = (ImageInfo)C;
		    KBB d = (KBB)((ImGearPage)A).DIB;
            
		    int value = 0, n = 0, code = 0, len = 0; 
		    int j, v1, wd, shift, eol, seqparam;
		    byte lsb = 0, bits = 0;
		
		    // Row length in bytes, rounded up to whole 32-bit words: width 100 gives 128 bits,
		    // which is 16 bytes.
		    int w = ( (d.Width + 31) & ~31) >> 3;
            byte[] bytbuf = new byte[w];
		    int rawbitlen = d.Width;
            int[] rawbits = GDB.O(rawbitlen);
		    byte[] rawbytes = new byte[w];

		    byte[] hdr = B.LC(12);
		    // Raster header: bytes 4-5, 6-7 and 8-9 are n, shift and wd, high byte first. Byte 10
		    // must be 112, and byte 11 is the first row's mode. wd is the number of samples
		    // decoded per row.
		    n = (hdr[4] << 8) + hdr[5];  shift = (hdr[6] << 8) + hdr[7];  
		    wd = (hdr[8] << 8) + hdr[9];  eol = hdr[11];
		    if ((hdr[10] != ZB) || (n < 0 || n > 1) || (shift < 5 || shift > 8) || wd <= 0)
                ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_FORMAT_CORRUPTED, MOB.B(4550));

		    // The eight extra slots hold the row-ending code that follows a raw row.
		    byte[] dorw = new byte[wd + 8];
            byte[] lastrow = new byte[wd];
		    for (int row = 0; row < d.Height && eol != AC; eol = code, row++)
		    {
			    // Mode values above 3 are rejected; the loop condition has already stopped on 113.
			    if (eol > 3)
                    ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_UNSUPPORTED_PRIMITIVE, MOB.B(4550));
			    else if (eol == 0)
			    {
                    // Raw row: wd samples of one bit each, taken from the high bit of each byte
                    // down, then 8 more bits gathered into code as the next row's mode. lsb and
                    // bits form a bit reader that both modes share across rows.
                    for (j = 0; j < wd + 8; j++)
				    {
					    if (bits == 0)
					    {
						    lsb = B.LB();
						    bits = 8; 
					    }
					    dorw[j] = (byte)(lsb >> 7);
					    lsb <<= 1;
					    bits--;
				    }
				    for (j = 0, code = 0; j < 8; j++)
				    {
					    code <<= 1;
					    code |= dorw[wd+j];
				    }
			    }
			    else
			    {
                    for (j = 0; ; )
				    {
					    seqparam = 0; v1 = 1;
					    // Reads one nibble at a time into seqparam. A first nibble of the form
					    // 10xx is a complete code. Otherwise a second nibble is read, and if the
					    // resulting byte has its top bit set, a third is read for a 12-bit code.
					    // v1 ends as the number of nibbles read.
					    while (true)
					    {
						    if (bits == 0)
						    {
							    lsb = B.LB();
							    bits = 8;
						    }
						    seqparam <<= 4;
						    seqparam |= (byte)(lsb >> 4);
						    lsb <<= 4;
						    bits -= 4;
						    if (v1 == 1)
						    {
							    if ((seqparam & 12) == 8) break;
						    }
						    else if (v1 != 2 || (seqparam & 128) == 0)
							    break;
						    v1++;
					    }
					    // Each code yields len groups of four zero samples followed by one 4-bit
					    // value. A one-nibble code has no zeros and a single set bit: 1010 gives
					    // 0010.
					    if (v1 == 1)
					    {
						    len = 0;
						    value = NibbleBit(seqparam & 3);
					    }
					    else if (v1 == 2)
					    {
						    // Two-nibble codes 0 to 3 and 113 end the row and are kept in code.
						    // Values up to 103 pack the group count and a bit position: 41 gives
						    // len 10 and NibbleBit(1), so 40 zeros then 0100.
						    if (seqparam <= 3 || seqparam == AC)
						    {
							    code = seqparam;  break;
						    }
						    else if (seqparam <= 103)
						    {
							    len = seqparam >> 2;  value = NibbleBit(seqparam & 3);
						    }
						    else if (seqparam <= 127)
						    {
							    // Codes 104 to 127 give a value from bits 1 to 4, with 4 mapped to
							    // 3, after zero or one empty group.
							    value = ((seqparam >> 1) & 15);
							    if (value == 4) value = 3;
							    len = (seqparam & 1);
						    }
					    }
					    else
					    {
						    // Three-nibble codes carry the value in the low 4 bits and a 6-bit
						    // group count above it. When the value is 0, the count is scaled by 64
						    // less one, so count 2 gives 127 groups.
						    value = seqparam & 15;
						    len = ((seqparam >> 4) & 63);
						    if (value == 0)
						    {
							    len <<= 6;  len--;
						    }
					    }

					    // Counts are groups of four samples; a code whose zeros and value would
					    // run past wd is treated as corrupt.
					    len <<= 2;
					    if ((len + 4) > (wd - j))
                            ImGearException.ThrowError(ImGearErrorCodes.IG_ERROR_FORMAT_CORRUPTED, MOB.B(4591));
					    RAB.O(dorw, j, len, (byte)0);  j += len;
					    for (int k = 3; k >= 0; k--)
                            dorw[j++] = (byte)((value >> k) & 1);
				    }
				    // Samples after the last code in the row are zero.
				    RAB.O(dorw, j, (wd - j), (byte)0); 
			    }

			    if (eol == 1 || eol == 3)
			    {
				    // In mode 3 the XOR works in place from left to right, so each sample combines
				    // with an already-combined sample shift positions back. The first shift
				    // samples stay as they are.
				    for (j = 0; j < wd; j++)
				    {
				        if (eol==1)
					        v1 = lastrow[j];
                        else 
                            v1 = j < shift ? 0 : dorw[j - shift];
					    dorw[j] ^= (byte)v1;
				    }
			    }
				
                // The finished row, after any XOR, becomes the reference for a following mode-1
                // row.
                Array.Copy(dorw, 0, lastrow, 0, wd);
                RAB.O(bytbuf, (byte)0);
                // Samples are packed high bit first; any beyond the padded row buffer are dropped.
                int packlen = Math.Min(wd, bytbuf.Length << 3);
                for (j = 0; j < packlen; j++)
				    bytbuf[j>>3] |= (byte)(dorw[j] << (7 - (j & 7)));

		        // The packed row goes through GDB.R and GDB.P into the page's storage for this
		        // row.
		        GDB.R(bytbuf, 0, rawbits, d.Width);
				d.D[row] = GDB.P(rawbits);
		    }
	    }
    }
}

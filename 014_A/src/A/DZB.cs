/*
 * Reads PNG files into ImageGear raster pages. JP checks the eight-byte signature. RP then builds
 * the AZB load options: YEB seeds the resolution defaults, and ZEB walks the chunk stream, sending
 * each chunk body to a handler that fills the header, resolution, palette and metadata-tree fields
 * of the shared SYB. UP later turns those options into a page whose color space, channel depths,
 * transparency and ICC profile follow the parsed header. The constructor registers five control
 * parameters, which PP reads back by the same names into a BZB. The remaining helpers rescale
 * samples between bit depths, build a pHYs chunk from metadata and copy palette bytes into RGB
 * quads.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
	internal partial class DZB : LY
	{
        #region ChunkTypes
        /// <summary>
        /// Four-character PNG chunk type names as the PNG standard spells them; the letter case of
        /// each name is part of the type.
        /// </summary>
        private const string RL = "pHYs";
        private const string SL = "PLTE";
        private const string TL = "IDAT";
        private const string UL = "IEND";
        private const string VL = "IHDR";
        private const string WL = "tRNS";
        private const string XL = "gAMA";
        private const string YL = "cHRM";
        private const string ZL = "sRGB";
        private const string AM = "iCCP";
        private const string BM = "bKGD";
        private const string CM = "sBIT";
        private const string DM = "sPLT";
        private const string EM = "hIST";
        private const string FM = "tIME";
        private const string GM = "tEXt";
        private const string HM = "zTXt";
        private const string IM = "iTXt";
        private const string JM = "pCAL";
        private const string KM = "sCAL";
        private const string LM = "gIFx";
        private const string MM = "gIFg";
        private const string NM = "oFFs";
        private const string OM = "fRAc";
        private const string PM = "gIFt";
        #endregion ChunkTypes

        private const int QM = 79; // = "O";
        private const int FB = 32768;
        private const int RM = 0;
        private const int SM = 1;
        private const int TM = 4;
        private const int UM = 13;
        private const byte VM = (byte)235;

        private const string WM = "StripConfig";
        private const string XM = "BufferSize";
        private const string YM = "StripCount";
        private const string ZM = "CompLevel";
        private const string AN = "KeepAlpha";

        /// <summary>
        /// Keyword under which XMP metadata sits in a PNG international text chunk; declared
        /// internal, so any class in the assembly can match it.
        /// </summary>
        internal const string BN = "XML:com.adobe.xmp";

        private const int CN = -1;
        private const int EN = 0;
        private const int FN = 0;
        #region Constructor

        /// <summary>
        /// The constructor for the DZB class.
        /// </summary>
        public DZB()
		{
			// IQ fills the format identity fields, and XQ registers the control parameters that PP
			// later looks up by the same GFC.B names.
			IQ();
			XQ();
		}
        #endregion Constructor

        /// <summary>
        /// The PNG header signature.
        /// Section 5, paragraph 2
        /// </summary>
        public static byte[] DN = { 137, 80, 78, 71, 13, 10, 26, 10 };


        #region Stripper Routines
        /// <summary>
        /// Wraps a chunk name and its body in a new TYB and appends it to A. The index that Add
        /// returns is discarded, so the result is always 0 whatever Add did.
        /// </summary>
        private static int REB(UYB A, byte[] B, byte[] C, int D)
        {
            TYB a;
            a = new TYB();
            a.E(B, C, D);
            int b = A.Add(a);
            return 0;
        }
        /// <summary>
        /// Writes one chunk in PNG order: length E, the first four bytes of B as the type, E bytes
        /// of C from offset D, then F as the CRC. When C is null the length is still written but no
        /// data bytes follow, which yields an empty chunk when E is 0.
        /// </summary>
        private static int SEB(VDB A, byte[] B, byte[] C, int D, int E, int F)
        {
            A.IB(E); // Size
            A.IB(B, 0, 4); // Key
            if (C != null)
            {
                A.IB(C, D, E);
            }
            A.IB(F); // CRC
            return 0;
        }

        /// <summary>
        /// XOR with -1 flips every bit. For example, 0 becomes -1 (0xFFFFFFFF) and 0x12345678
        /// becomes 0xEDCBA987. KFB uses the same step to finish its running CRC.
        /// </summary>
        private int TEB(int A)
        {
            int returnValue = A ^ -1;
            return returnValue;
        }
        #endregion Stripper Routines



        /// <summary>
        /// Sets the defaults
        /// </summary>
        private void IQ()
		{
			// Marks this filter as the PNG format; the other four fields are filled from GFC.B
			// lookups.
			A = ImGearFormats.PNG;
			B =  GFC.B(6306);
			C =  GFC.B(6313);
			D = GFC.B(6364);
			F = GFC.B(6375);
		} // END :: IQ() ============================================================

		/// <summary>
		/// Defines control parameters
		/// </summary>
		private void XQ()
		{
			// Defaults are boxed values 0, 0, 0, 6 and true. PP unboxes them as ImGearPNGStrip,
			// int, int, int and bool, so a replacement value boxed as a different type would throw
			// InvalidCastException there.
			G.B(new ImGearControlParameter(GFC.B(6394), (object)0));
			G.B(new ImGearControlParameter(GFC.B(6417), (object)0));
			G.B(new ImGearControlParameter(GFC.B(6438), (object)0));
			G.B(new ImGearControlParameter(GFC.B(6459), (object)6));
			G.B(new ImGearControlParameter(GFC.B(5563), (object)true));
		} // END :: XQ() ============================================================

		/// <summary>
		/// Copies the current control parameter values into a new BZB, looking each one up by the
		/// name XQ registered. The fifth value lands in JB.E, which RP copies into SI.H; UP reads
		/// SI.H to decide whether alpha channels are kept.
		/// </summary>
		public override BY PP() {
			BZB options = new BZB();
			options.JB.A = (ImGearPNGStrip)G.GetByName(GFC.B(6394)).Value;
			options.JB.B = (int)G.GetByName(GFC.B(6417)).Value;
			options.JB.C = (int)G.GetByName(GFC.B(6438)).Value;
			options.JB.D = (int)G.GetByName(GFC.B(6459)).Value;
			options.JB.E = (bool)G.GetByName(GFC.B(5563)).Value;
			return options;
		} // END :: PP() ------------------------------------------------

		/// <summary>
		/// Reads DN.Length (eight) bytes and compares them with DN one by one. A short read or the
		/// first mismatching byte returns false; true only when all eight match.
		/// </summary>
		public override bool JP(VDB A) {
			int length = DZB.DN.GetLength(0);
			byte[] buffer = new byte[length];
			// Read enough to test
			if (length == A.NB(buffer, 0, length)) {
                for (int i = 0; i < length; i++)
                {
                    if (buffer[i] != DZB.DN[i])
                    {
                        return false;
                    }
                }
				// Passed the signature test
				return true;
			}
			else
			{
				// Failed the signature test
				return false;
			}
		} // END :: JP(VDB) -------------------------------------------------

		/// <summary>
		/// Returns the constant 1 without reading A or B.
		/// </summary>
		public override int WO(VDB A, BY B) {
			return 1;
		} // END :: WO(VDB, BY) ================================================

        /// <summary>
        /// Scales a sample of B bits to the 0..255 range as A*255/(2^B-1). The int-by-uint division
        /// is done in long, so A*255 cannot overflow. Example: B=4, A=10 gives 2550/15 = 170; B=16,
        /// A=32767 gives 8355585/65535 = 127 after truncation.
        /// </summary>
        private static byte QEB(short A, int B)
        {
            uint amp;
            amp = ((uint)1 << B) - 1;
            return (byte)(A * 255 / amp);
        }

        /// <summary>
        /// Inverse of QEB: maps an 8-bit value onto B bits as A*(2^B-1)/255, truncating. Example:
        /// B=4, A=128 gives 1920/255 = 7; A=255 gives 15.
        /// </summary>
        private static short UEB(byte A, int B)
        {
            uint amp;
            amp = (uint)(((uint)1 << B) - 1);
            return (short)(A * amp / 255);
        }

        /// <summary>
        /// Builds an empty page from parsed options. The color type picks the color space, and the
        /// header bit depth picks the channel depths (CML). A null CML means no page is created and
        /// null is returned. Transparency, metadata and ICC profile are attached only when a page
        /// exists.
        /// </summary>
        public override ImGearRasterPage UP(IY A)
		{
			AZB options = (AZB)(A);
			ImGearRasterPage page = null;
			int[] CML = null;
			ImGearColorSpace CSpace = new ImGearColorSpace(ImGearColorSpaceIDs.None);
            int bits = 0;
            // colors holds the header's bit-depth byte (QYB.C, byte 8 of the header body as parsed
            // by AFB), not a count of colors.
            int colors = options.SI.A.C;
			bool hasAlpha = options.SI.H;
            int CMLSize = 0;
            ImGearColorSpaceIDs id = ImGearColorSpaceIDs.None;
            YYB colorType = options.SI.A.D;
            switch (colorType)
            {
                case YYB.B: // RGB
                    CML = new int[3];
                    CML[0] = CML[1] = CML[2] = colors;
                    CSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                    break;
                // The alpha channel is kept only when SI.H is set; otherwise the page is built as
                // three-channel RGB with the same per-channel depth.
                case YYB.E: // RGB with Alpha
                    if (hasAlpha)
                    {
                        CMLSize = 4;
                        id = ImGearColorSpaceIDs.RGBA;
                    }
                    else
                    {
                        CMLSize = 3;
                        id = ImGearColorSpaceIDs.RGB;
                    }
                    CML = new int[CMLSize];
                    for (int j = 0; j < CMLSize; j++)
                    {
                        CML[j] = colors;
                    }
                    CSpace = new ImGearColorSpace(id);
                    break;
                case YYB.A: // Grayscale
                case YYB.C: // Indexed
                    // Depth 2 is widened to 4; every other depth starts unchanged. Example: a
                    // 2-bit indexed image gets CML {4}, and an 8-bit grayscale image gets CML {8}.
                    bits = colors;
                    switch (colors)
                    {
                        case 2:
                            bits = 4;
                            break;
                        case 16:
                            bits = 16;
                            break;
                    }
                    // Only depths 1, 4, 8 and 16 create a channel array. Any other value leaves
                    // CML null, so UP returns null for this color type.
                    switch (bits)
                    {
                        case 1:
                            CML = new int[1];
                            CML[0] = bits;
                            break;
                        case 4:
                            CML = new int[1];
                            CML[0] = bits;
                            break;
                        case 8:
                            CML = new int[1];
                            CML[0] = bits;
                            break;
                        case 16:
                            CML = new int[1];
                            CML[0] = bits;
                            break;
                    }
                    // Both color types share the depth logic above; only the color space differs,
                    // grayscale or indexed with transparency.
                    if (options.SI.A.D == YYB.A)
                    {
                        CSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Grayscale);
                    }
                    else
                    {
                        CSpace = new ImGearColorSpace(ImGearColorSpaceIDs.IndexedTransparent);
                    }
                    break;
                // As in the RGB case, SI.H decides between two channels with alpha and one plain
                // grayscale channel, each with the header depth.
                case YYB.D: // Greyscale with Alpha
                    if (hasAlpha)
                    {
                        CMLSize = 2;
                        id = ImGearColorSpaceIDs.GrayscaleAlpha;
                    }
                    else
                    {
                        CMLSize = 1;
                        id = ImGearColorSpaceIDs.Grayscale;
                    }
                    CML = new int[CMLSize];
                    for (int j = 0; j < CMLSize; j++)
                    {
                        CML[j] = colors;
                    }
                    CSpace = new ImGearColorSpace(id);
                    break;
            }
            /** set the image properties **/
			/* set CML and CS */
			if (CML != null)
			{
                /* create a new page with those properties */
				page = new ImGearRasterPage(
					options.SI.A.A,
					options.SI.A.B,
					CSpace,
					CML,
					false);
                /* set the resolution */
                page.DIB.ImageResolution = options.SI.D;
                /* set the transparency */
                if (options.SI.A.D == YYB.C)
                {
                    // XEB gives the palette index chosen as transparent, or -1. The range check
                    // against CL.Length means a missing palette, a negative key or a key past the
                    // trimmed palette sets no transparency.
                    int key = XEB(options.AL);
                    if (((options.CL != null)) && ((key >= 0) && (key < options.CL.Length)))
                    {
                        page.Transparency = new ImGearTransparency(options.CL[key].Red, options.CL[key].Green, options.CL[key].Blue);
                    }
                }
                else if (options.SI.A.D == YYB.A)
                {
                    // A grayscale key is used only when stored as Int16. It is scaled to 8 bits by
                    // the channel depth; a 4-bit key of 10 becomes gray 170.
                    ImGearMetadataLeaf TempLeaf = options.AL.Children.LookUp((ImGearPNGTagIDs)DataTags.TRANSPARENCY) as ImGearMetadataLeaf;
                    if (((object)TempLeaf != null) && (TempLeaf.Data is Int16))
                    {
                        byte g = QEB((Int16)TempLeaf.Data, CML[0]);
                        page.Transparency = new ImGearTransparency(g, g, g);
                    }
                }
                else if (options.SI.A.D == YYB.B)
                {
                    // An RGB key needs a three-element array whose first element is Int16. Each
                    // component is scaled by its own channel depth from CML.
                    ImGearMetadataLeaf TempLeaf = options.AL.Children.LookUp((ImGearPNGTagIDs)DataTags.TRANSPARENCY) as ImGearMetadataLeaf;
                    if (((object)TempLeaf != null) )
                    {
                        Array tempArray = (Array)TempLeaf.Data;
                        if (tempArray.Length == 3)
                        {
                            if (tempArray.GetValue(0).GetType() == typeof(Int16))
                            {
                                byte r = QEB((Int16)tempArray.GetValue(0), CML[0]);
                                byte g = QEB((Int16)tempArray.GetValue(1), CML[1]);
                                byte b = QEB((Int16)tempArray.GetValue(2), CML[2]);
                                page.Transparency = new ImGearTransparency(r, g, b);
                            }
                        }
                    }
                }
                /* set the metadata from the PNG */
                page.Metadata.Child = (ImGearMetadataNode)options.AL;
                /* set the color profile */
                byte[] ProfileBytes = VEB(options.AL);
                if (ProfileBytes != null)
                {
                    try
                    {
                        page.ColorProfile = new ImGearColorProfile(ProfileBytes);
                    }
                    catch (Exception Exp)
                    {
                        // A profile that the constructor rejects becomes a warning, and the page
                        // is still returned without a color profile.
                        ImGearWarning.D(ImGearErrorCodes.WarningColorProfileDataIgnored, Exp.Message);
                    }
                }
            }
			// Null when the color type or bit depth produced no channel array.
			return page;
		} // END :: UP() -------------------------------------------------

        /// <summary>
        /// Takes the node that Children.M returns for the iCCP tree tag, then the node that its
        /// Children.L returns for the profile tag. Returns a clone of that leaf's byte data, or
        /// null when either node is missing or the data is not an array.
        /// </summary>
        private byte[] VEB(ImGearMetadataTree A)
        {
            byte[] returnValue;
            returnValue = null;
            ImGearMetadataTree tempTree;
            tempTree = (ImGearMetadataTree)A.Children.M((ImGearPNGTagIDs)PNGMetadataTreeTags.iCCP_TREE);
            if (((object)tempTree != null))
            {
                ImGearMetadataLeaf tempLeaf;
                tempLeaf = (ImGearMetadataLeaf)tempTree.Children.L((ImGearPNGTagIDs)ICCProfileChunk.PROFILE);
                if (((tempLeaf != null) && (tempLeaf.Data is Array)))
                {
                    returnValue = (byte[])((byte[])tempLeaf.Data).Clone();
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Converts a boxed short or int to int. Any other boxed type, including byte, or null
        /// yields 0.
        /// </summary>
        private static int WEB(object A)
        {
            int returnValue;
            returnValue = 0;
            if ((A is short))
            {
                returnValue = (short)A;
            }
            else
            {
                if ((A is int))
                {
                    returnValue = (int)A;
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Finds the transparency key. For a byte array, it returns the index of the smallest byte,
        /// keeping the first one on ties because the test is strict. Example: [255, 0, 128, 0]
        /// returns 1. Non-byte or empty arrays leave -1. Non-array data is converted by WEB, and a
        /// missing leaf gives -1.
        /// </summary>
        private int XEB(ImGearMetadataTree A)
        {
            int returnValue;
            returnValue = -1;
            ImGearMetadataNode tempNode;
            tempNode = A.Children.LookUp((ImGearPNGTagIDs)DataTags.TRANSPARENCY);
            if ((tempNode is ImGearMetadataLeaf))
            {
                ImGearMetadataLeaf metaLeaf;
                metaLeaf = (ImGearMetadataLeaf)tempNode;
                if ((metaLeaf.Data is Array))
                {
                    Array tempData;
                    tempData = (Array)metaLeaf.Data;
                    Type tempType;
                    tempType = (metaLeaf.Data).GetType().GetElementType();
                    Int16 s;
                    // Starts above any byte value so that the first byte always becomes the
                    // minimum.
                    s = 256;
                    for (int i = 0; i < tempData.Length; i++)
                    {
                        if (tempType == typeof(byte))
                        {
                            byte b;
                            b = (byte)tempData.GetValue(i);
                            if (s > b)
                            {
                                s = b;
                                returnValue = i;
                            }
                        }
                    }
                }
                else
                {
                    returnValue = WEB(metaLeaf.Data);
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Parses the PNG structure into a new AZB without decoding pixels. Defaults go in first,
        /// then options from D, C and F, then ZEB walks the chunks and fills RGBTAB. For indexed
        /// images the palette is trimmed into Options.CL afterwards.
        /// </summary>
        public override IY RP(VDB A, int B, bool C, BY D, CY E, ImGearLoadOptions F)
		{
            // ZEB and its handlers index this buffer from 0 to 255, so it must hold at least 256
            // entries.
            ImGearRGBQuad[] RGBTAB = new ImGearRGBQuad[256];
            BZB Writer_options = (BZB)D;
            AZB Options = new AZB();
            YEB(ref Options.SI);
            /** parse options **/
            Options.SI.H = Writer_options.JB.E;
            // SI.E decides whether ZEB adds the header and pHYs subtrees to the metadata tree.
            Options.SI.E = C;
		   	
            if (F != null)
			{
                Options.SI.F = F.ParseXMP;
			}
			else
			{
                // Without load options, XMP parsing stays on.
                Options.SI.F = true;
			}
            ZEB(A, ref Options, ref Options.SI, RGBTAB);
            if (Options.SI.A.D == YYB.C)
            {
                // Palette size is 2^depth: 1 bit gives 2, 4 bits give 16, 8 bits give 256. A
                // 16-bit depth gives 65536, which the next check clamps to 256. Depths of 31 or
                // more skip the shift, whose result would be negative or wrap.
                int ColorCount = (Options.SI.A.C < 31) ? (int)(1 << Options.SI.A.C) : RGBTAB.Length;
                if (ColorCount <= 0 || ColorCount > RGBTAB.Length)
                {
                    ColorCount = RGBTAB.Length;
                }
                ImGearRGBQuad[] temparray = new ImGearRGBQuad[ColorCount];
                Array.Copy(RGBTAB, 0, temparray, 0, ColorCount);
                Options.CL = temparray;
            }
            return Options;
		} // END :: RP(VDB, int, bool, BY, CY, ImGearLoadOptions) -------------------------------------------------

		/// <summary>
		/// Passes null for the last two arguments, so XMP parsing defaults to on.
		/// </summary>
		public override IY RP(VDB A, int B, bool C, BY D)
		{
		    return RP(A, B, C, D, null, null);
		}


        /// <summary>
        /// Pixel units with denominators of 1 stay in place when no pHYs chunk is found; IFB
        /// overwrites them when one is.
        /// </summary>
        private void YEB(ref SYB A)
        {
            A.D.XDenominator = 1;
            A.D.YDenominator = 1;
            A.D.Units = ImGearResolutionUnits.Pixels;
        }
        /// <summary>
        /// Walks the chunk sequence that follows the signature. For each chunk it reads a length
        /// into N and four type bytes, then either skips the body (tag GFC.B(6604)), stops (tag
        /// GFC.B(6613)) or buffers the body and dispatches it to the handler for that tag. An
        /// EndOfStreamException ends the walk quietly, so a truncated file keeps whatever was
        /// already parsed.
        /// </summary>
        private void ZEB(VDB A, 
                               ref AZB B, 
                               ref SYB C, 
                               ImGearRGBQuad[] D)
        {
            ABB oldOrder;
            // The BC setting is saved here and restored after the walk, so the caller gets its
            // previous setting back.
            oldOrder = (A).BC;
            (A).BC = ABB.MSBFirst;
            long temp2;
            // Moves past the eight signature bytes relative to the current position, so A must sit
            // at the start of the signature on entry.
            temp2 = A.OB(8L, RDB.SeekCur);
            // 0 means that no GFC.B(6604) chunk has been seen yet; the first one replaces it with
            // its start.
            C.C = 0;
            byte[] TempBytes = new byte[5];
            int N;
            int crc;
            bool returnValue = false;
            bool firstIDAT = false;
            byte[] container = null;
            long start;
            int dataStart = 0;
            string TagName = "";
            // One tree shared through B.AL and C.I, so every handler adds into the same metadata
            // that UP later attaches to the page.
            B.AL = new ImGearMetadataTree(ImGearMetadataFormats.Png, (int)ImGearMetadataFormats.Png);
            C.I = B.AL;
            try
            {
                do
                {
                    start = (A).GB;
                    N = A.FC();
                    TempBytes = A.LC(4);
                    if (TempBytes.GetLength(0) == 4)
                    {
                        TagName = IBB.E(4, TempBytes, 0);
                        // These chunks are skipped by moving past N bytes and reading the CRC,
                        // without buffering their data. Only the first one records its start (the
                        // A.GB value taken before its length was read) in C.C. Setting firstIDAT
                        // makes chunk types that arrive later raise warnings.
                        if (TagName == GFC.B(6604))
                        {
                            container = null;
                            long curr = (A).OB((long)N, RDB.SeekCur);
                            crc = A.FC();
                            if (C.C == 0)
                            {
                                C.C = (int)start;
                            }
                            firstIDAT = true;
                        }
                        else if (TagName == GFC.B(6613))
                        {
                            // Ends the loop after this chunk; its body and CRC are not read.
                            returnValue = true;
                        }
                        else
                        {
                            try
                            {
                                // Two spare bytes beyond the N that are read. An allocation
                                // failure is rethrown with the tag name in the message.
                                container = new byte[N + 2];
                            }
                            catch (OutOfMemoryException e)
                            {
                                throw (new OutOfMemoryException(GFC.B(6622) + TagName + GFC.B(6697), e));
                            }
                            // Position just after the type bytes, passed to the handlers that also
                            // receive A.
                            dataStart = (int)A.GB;
                            (A).MB(container, 0, N);
                            crc = A.FC();
                            if (TagName == GFC.B(6702))
                            {
                                // AFB must run first, because BFB and EFB read the header fields
                                // it stores in C.A. BFB resets the palette and fills a gray ramp
                                // for the grayscale types.
                                ImGearMetadataTree headerTree = AFB(ref C.A, container, N, C.E);
                                if (C.E)
                                {
                                    C.I.Children.Add(headerTree);
                                }
                                BFB(ref C.A, ref D);
                                EFB(ref C.A, ref C.G);
                            }
                            else if (TagName == GFC.B(6711))
                            {
                                // Fills the resolution in C.D. The subtree is always built but
                                // added only when C.E is set.
                                ImGearMetadataTree physTree = IFB(A, ref C.B, ref C.D, container, N);
                                if (C.E)
                                {
                                    C.I.Children.Add(physTree);
                                }
                            }
                            else if (TagName == GFC.B(6720))
                            {
                                // Replaces the palette in D with the chunk's RGB triples.
                                JFB(ref C.A, D, container, N, crc);
                            }
                            else if (TagName == GFC.B(6729))
                            {
                                NFB(C, container, N);
                            }
                            else if (TagName == GFC.B(6738))
                            {
                                OFB(A, ref C, container, N);
                            }
                            else if (TagName == GFC.B(6747))
                            {
                                QFB(C, container, N);
                            }
                            else if (TagName == GFC.B(6756))
                            {
                                RFB(C, container, N);
                            }
                            else if (TagName == GFC.B(6765))
                            {
                                SFB(A, dataStart, ref C, container, N);
                            }
                            else if (TagName == GFC.B(6774))
                            {
                                TFB(C, container, N);
                            }
                            else if (TagName == GFC.B(6783))
                            {
                                VFB(C, container, N);
                            }
                            else if (TagName == GFC.B(6792))
                            {
                                FGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6801))
                            {
                                GGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6810))
                            {
                                HGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6819))
                            {
                                IGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6828))
                            {
                                CHB(A, dataStart, ref C, container, N);
                            }
                            else if (TagName == GFC.B(6837))
                            {
                                JHB(C, container);
                            }
                            else if (TagName == GFC.B(6846))
                            {
                                // A chunk of this type after the first GFC.B(6604) chunk only
                                // raises a warning; it is still parsed.
                                if (firstIDAT)
                                {
                                    ImGearWarning.D(ImGearErrorCodes.WarningChunkAfterImageData, GFC.B(6909));
                                }
                                OGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6855))
                            {
                                if (firstIDAT)
                                {
                                    ImGearWarning.D(ImGearErrorCodes.WarningChunkAfterImageData, GFC.B(7036));
                                }
                                PGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6864))
                            {
                                TGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6873))
                            {
                                VGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6882))
                            {
                                WGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6891))
                            {
                                XGB(C, container, N);
                            }
                            else if (TagName == GFC.B(6900))
                            {
                                AHB(C, container, N);
                            }
                            else
                            {
                                // handle unknown tags
                                BHB(A, ref C, TempBytes, container, N);
                            }
                        }
                    }
                } while (!returnValue);
            }
            catch (EndOfStreamException)
            {
            }
            // Restores the BC setting saved on entry once the loop has ended.
            A.BC = oldOrder;
        }
        /// <summary>
        /// Reads the header body the PNG way: width and height as big-endian 32-bit values at
        /// offsets 0 and 4, then bit depth, color type, compression, filter and interlace bytes at
        /// 8 to 12. The metadata subtree is built only when D is true; otherwise null is returned.
        /// </summary>
        private ImGearMetadataTree AFB(ref QYB A, byte[] B, int C, bool D)
        {
            ImGearMetadataTree returnValue = null;
            A.A = CBB.G(B, 0, ABB.MSBFirst);
            A.B = CBB.G(B, 4, ABB.MSBFirst);
            A.C = B[8];
            A.D = (YYB)B[9];
            A.E = B[10];
            A.F = B[11];
            A.G = B[12];
            #region Add Metadata
            if (D)
            {
                returnValue = new ImGearMetadataTree(ImGearMetadataFormats.Png, (int)PNGMetadataTreeTags.IHDR_TREE);
                int widthIndex = returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.WIDTH, A.A, ImGearNativeDataTypes.INT32, true));
                int heightIndex = returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.HEIGHT, A.B, ImGearNativeDataTypes.INT32, true));
                int bitDepthIndex = returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.BIT_DEPTH, A.C, ImGearNativeDataTypes.BYTE, true));
                returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.COLOR_TYPE, (byte)A.D, ImGearNativeDataTypes.BYTE, true));
                returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.COMPRESSION_METHOD, A.E, ImGearNativeDataTypes.BYTE, true));
                int filterIndex = returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.FILTER_METHOD, A.F, ImGearNativeDataTypes.BYTE, true));
                returnValue.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)IHDRChunk.INTERLACE_METHOD, A.G, ImGearNativeDataTypes.BYTE, true));
            }
            #endregion Add Metadata
            return returnValue;
        }

        /// <summary>
        /// Resets all 256 palette entries, then gives the grayscale color types (YYB.A and YYB.D) a
        /// ramp of 2^b levels. A 16-bit depth uses an 8-bit ramp, because b would otherwise make
        /// 65536 levels.
        /// </summary>
        private void BFB(ref QYB A, ref ImGearRGBQuad[] B)
        {
            int b;
            #region RGB Setup
            if (A.C == 16)
            {
                b = 8;
            }
            else
            {
                b = A.C;
            }
            #endregion RGB Setup
            #region Init
            CFB(B);
            #endregion Init
            switch (A.D)
            {
                case YYB.A:
                case YYB.D:
                    DFB(ref B, b);
                    break;
            }
        }
        /// <summary>
        /// Zeroes entries 0 through 255, so A must hold at least 256 elements.
        /// </summary>
        private void CFB(ImGearRGBQuad[] A)
        {
            for (int i = 0; i <= 255; i++)
            {
                A[i].Blue = (byte)0;
                A[i].Green = (byte)0;
                A[i].Red = (byte)0;
                A[i].Reserved = (byte)0;
            }
        }
        /// <summary>
        /// Fills the first 2^B entries, up to A.Length, with evenly spaced grays 255*i/(2^B-1).
        /// Example: B=2 gives 0, 85, 170 and 255; B=8 gives value i at index i.
        /// </summary>
        private void DFB(ref ImGearRGBQuad[] A, int B)
        {
            int a;
            a = 1;
            a = (a << B);
            byte b;
            for (int i = 0; i < a && i < A.Length; i++)
            {
                b = (byte)((255 * i) / (a - 1));
                A[i].Blue = b;
                A[i].Green = b;
                A[i].Red = b;
                A[i].Reserved = (byte)0;
            }
        }
        /// <summary>
        /// Sets the three values B.A, B.B and B.C to 60160 (VM × 256, VM in the high byte) for
        /// 16-bit depth, otherwise to VM. B.D always takes VM.
        /// </summary>
        private void EFB(ref QYB A, ref RYB B)
        {
            if (A.C == 16)
            {
                B.A = B.B = B.C = 60160;
            }
            else
            {
                B.A = B.B = B.C = VM;
            }
            B.D = VM;
        }

        /// <summary>
        /// Returns four bytes: the leaf's uint value in big-endian order when the native type is
        /// INT32 and the data is a uint. In every other case it returns four zero bytes and raises
        /// a warning naming B; a missing leaf uses a different message text. All cases use the same
        /// chromaticity warning code.
        /// </summary>
        private byte[] FFB(ImGearMetadataLeaf A, string B)
        {
            byte[] result = new byte[TM];
            #region Get RGB
            if (A != null)
            {
                if ((A.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes)(A.NativeType) == ImGearNativeDataTypes.INT32 && (A.Data != null))
                {
                    if ((A.Data is uint))
                    {
                        CBB.O((uint)A.Data, result, 0, ABB.MSBFirst);
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7170) + B);
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7170) + B);
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7223) + B + GFC.B(7260));
            }
            #endregion Get RGB
            return result;
        }

        /// <summary>
        /// Single-byte counterpart of FFB: returns the leaf's byte when the native type is BYTE and
        /// the data is a Byte, otherwise 0 with the same warnings.
        /// </summary>
        private byte GFB(ImGearMetadataLeaf A, string B)
        {
            byte returnValue = (byte)0;
            #region Get RGB
            if (A != null)
            {
                if ((A.NativeType is ImGearNativeDataTypes) && (ImGearNativeDataTypes)(A.NativeType) == ImGearNativeDataTypes.BYTE && (A.Data != null))
                {
                    if ((A.Data is Byte))
                    {
                        returnValue = (byte)A.Data;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7170) + B);
                    }
                }
                else
                {
                    ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7170) + B);
                }
            }
            else
            {
                ImGearWarning.D(ImGearErrorCodes.WarningCHRMDataIgnored, GFC.B(7223) + B + GFC.B(7260));
            }
            #endregion Get RGB
            return returnValue;
        }

        /// <summary>
        /// Rebuilds a pHYs chunk body from page metadata and appends it to A through REB. The head
        /// and its child tree must both be PNG format and contain the pHYs subtree, or nothing is
        /// added. The body is nine bytes: X and Y as four big-endian bytes each, then the unit
        /// byte. For example, X=2835 becomes 00 00 0B 13. Missing or mistyped leaves contribute
        /// zeros.
        /// </summary>
        private void HFB(UYB A, ImGearMetadataHead B)
        {
            if ((B != null) && (((ImGearMetadataNode)(B)).Format == ImGearMetadataFormats.Png))
            {
                if ((B).Child != null)
                {
                    if (((B).Child is ImGearMetadataTree))
                    {
                        if ((B).Child.Format == ImGearMetadataFormats.Png)
                        {
                            ImGearMetadataTree PHYS_TREE = ((ImGearMetadataTree)(B).Child).Children.M((ImGearPNGTagIDs)PNGMetadataTreeTags.pHYs_TREE) as ImGearMetadataTree;
                            if ((PHYS_TREE != null))
                            {
                                System.Collections.Generic.List<byte> gc = new System.Collections.Generic.List<byte>();
                                gc.AddRange(FFB(PHYS_TREE.Children.L((ImGearPNGTagIDs)PhysChunk.X_AXIS), GFC.B(7285)));
                                gc.AddRange(FFB(PHYS_TREE.Children.L((ImGearPNGTagIDs)PhysChunk.Y_AXIS), GFC.B(7320)));
                                gc.Add(GFB(PHYS_TREE.Children.L((ImGearPNGTagIDs)PhysChunk.UNIT), GFC.B(7355)));
                                byte[] Chunk_Name = IBB.A(GFC.B(6711));
                                int TotalToAdd = REB(A, Chunk_Name, gc.ToArray(), gc.Count);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads X and Y pixel counts (big-endian 32-bit) and the unit byte. Unit 1, per metre in
        /// PNG, becomes centimetres with denominator 100, so 2835 per metre reads as 2835/100 =
        /// 28.35 per centimetre. Any other unit is stored as pixels over 1. The leaves hold uint
        /// values, which is the type FFB later requires when writing the chunk back.
        /// </summary>
        private ImGearMetadataTree IFB(VDB A, ref PYB B, ref ImGearResolution C, byte[] D, int E)
        {
            B.A = CBB.G(D, 0, ABB.MSBFirst);
            B.B = CBB.G(D, 4, ABB.MSBFirst);
            B.C = D[8];
            C.XNumerator = B.A;
            C.XDenominator = ((B.C != 1) ? 1 : 100);
            C.YNumerator = B.B;
            C.YDenominator = ((B.C != 1) ? 1 : 100);
            C.Units = ((B.C != 1) ? ImGearResolutionUnits.Pixels : ImGearResolutionUnits.Centimeters);
            ImGearMetadataTree MYTree = new ImGearMetadataTree(ImGearMetadataFormats.Png, (int)PNGMetadataTreeTags.pHYs_TREE);
            int w = MYTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)PhysChunk.X_AXIS, (uint)B.A, ImGearNativeDataTypes.INT32, false));
            int h = MYTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)PhysChunk.Y_AXIS, (uint)B.B, ImGearNativeDataTypes.INT32, false));
            int u = MYTree.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.Png, (int)PhysChunk.UNIT, B.C, ImGearNativeDataTypes.BYTE, false));
            return MYTree;

        }

        /// <summary>
        /// Clears the palette, then fills it from the chunk body D, using the header bit depth A.C.
        /// </summary>
        private void JFB(ref QYB A, ImGearRGBQuad[] B, byte[] C, int D, int E)
        {
            CFB(B);
            KFB(B, A.C, D, C, E);
        }

        /// <summary>
        /// Computes a running CRC over the chunk's four type bytes and then its C data bytes. The
        /// CRC is seeded with -1, uses table G (passed to LFB first) and is complemented at the
        /// end, the order PNG uses for chunk CRCs. It then copies the body into the palette as
        /// consecutive red, green, blue bytes.
        /// </summary>
        private void KFB(ImGearRGBQuad[] A, int B, int C, byte[] D, int E)
        {
            int F;
            int[] G = new int[256];
            LFB(G);
            int H = E;
            F = MFB(-1, IBB.A(GFC.B(6720)), 4, G);
            F = MFB(F, D, C, G);
            F ^= -1;
            CFB(A);
            short J;
            // Whole triples only, at most 256. Example: C=10 gives 3 entries and the last byte is
            // ignored; C=900 stops at 256.
            short K = (short)(C / 3);
            short I;
            for (J = 0, I = 0; J < K && J < 256; J++)
            {
                A[J].Red = D[I++];
                A[J].Green = D[I++];
                A[J].Blue = D[I++];
            }
        }

	}

}

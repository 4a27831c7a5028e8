/*
 * Reads and writes CGM pages as vector pages backed by native buffers. ImGearCGMFormat, an HY
 * subclass, sets its identity and one control parameter when built, and PP copies that parameter
 * into the WQD that the read and write paths cast and pass on. ReadPage runs CGMReader's IC then
 * VC into a buffer from LPD.D and builds an ImGearVectPage from the reader's size, color space and
 * palette; ReadDocument repeats it per page from one stream position. Writing hands a vector
 * page's native data to CGMWriter. VRD holds parse state, a default palette from UB, a growing
 * text-segment list and small helpers.
 */
using System;
using System.Drawing;
using System.Text;
using System.Security;
using System.Security.Permissions;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;
using A;

namespace ImageGear.Formats.Vector.Internal
{
	#region CGMFormatParameters
	/// <summary>
	/// Parameter object for this format: PP fills RC from the control parameter and ReadPage passes
	/// RC to the CGMReader constructor. ReadPage and WritePage both cast their BY argument to WQD,
	/// so any other BY subtype there throws InvalidCastException.
	/// </summary>
	internal class WQD : BY
	{
        public int RC;

        public WQD()
            : base()
        {
        }
	}
	#endregion CGMFormatParameters

    #region ImGearCGMFormat
    internal class ImGearCGMFormat : HY
	{
        #region ImGearCGMFormat object construction
        internal ImGearCGMFormat()
        {
			InitializeFormat();
			InitializeParameters();
		}

		/// <summary>
		/// Fills the inherited identity fields: A gets the CGM format id, B and C the literal name,
		/// and F and D strings looked up through KSD.B.
		/// </summary>
		private void InitializeFormat()
		{
			A = ImageGear.Formats.ImGearFormats.CGM;
            C = "CGM";
            B = "CGM";
            F = KSD.B(38693);
            D = KSD.B(38704);
        }

        private void InitializeParameters()
        {
            // Adds the only control parameter, with default 512. PP reads it back by the same
            // KSD.B(32226) key, so the two keys must stay identical.
            G.Add(new ImGearControlParameter(KSD.B(32226), 512));
		}
        #endregion(ImGearCGMFormat object construction)

        #region ImGearCGMFormat overridden public methods
        /// <summary>
        /// Copies the current control value into a new WQD on each call, so later changes to the
        /// parameter don't reach a WQD already handed out. The (int) unboxing throws
        /// InvalidCastException if Value holds anything but a boxed int.
        /// </summary>
        public override BY PP()
        {
            WQD parametersToPass = new WQD();
            parametersToPass.RC = (int)G.GetByName(KSD.B(32226)).Value;
            return parametersToPass;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override int WO(VDB stream, BY parameters)
        {
            // Counts pages without a page buffer: the reader gets IntPtr.Zero and size 0, IC runs
            // before UC as in the other paths, and UC's result is returned. ReadDocument uses this
            // count as its end when pageEnd is negative.
            CGMReader parsingData = new CGMReader(IntPtr.Zero, 0);
            parsingData.IC();
            return parsingData.UC(stream);
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override bool JP(VDB stream)
        {
            // Detection is the static CGMReader.TC; no reader instance or native buffer is made.
            return CGMReader.TC(stream);
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearPage KP(VDB stream, int pageNumber, App.Core.PageMode options, BY parameters)
		{
            return ReadPage(stream, pageNumber, options, parameters);
        }

        /// <summary>
        /// Raster reading is not offered for CGM: every call raises customError through
        /// ImGearException.ThrowError.
        /// </summary>
        public override ImGearRasterPage LP(VDB stream, int pageNumber, App.Core.PageMode options, BY parameters)
        {
            ImGearException.ThrowError(ImGearErrorCodes.customError);
            return null;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override ImGearDocument MP(VDB stream, int firstPage, int pageEnd, App.Core.PageMode options, BY parameters)
        {
            return ReadDocument(stream, firstPage, pageEnd, options, parameters);
        }

        /// <summary>
        /// Accepts every page, compression and option set; the page type is checked only when
        /// WritePage runs.
        /// </summary>
        public override bool CP(ImGearPage page, ImGearCompressions compression, ImGearSaveOptions options)
        { 
            return true;
        }

        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        public override void NP(ImGearPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY parameters)
        {
            WritePage(page, stream, pageNumber, compression, savingMode, options, parameters);
        }

        /// <summary>
        /// Saving a whole document is not offered; every call raises customError.
        /// </summary>
        public override void OP(ImGearDocument document, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY parameters)
        {
            ImGearException.ThrowError(ImGearErrorCodes.customError);
        }

        #endregion(ImGearCGMFormat overridden public methods)

        #region ImGearCGMFormat private methods
        /// <summary>
        /// Builds one vector page from page pageNumber of the stream. LPD.D fills vectorData; if it
        /// stays IntPtr.Zero, nothing is parsed and null is returned, which ReadDocument skips.
        /// Otherwise a reader built on that buffer and RC runs IC then VC, and its C, D, E and BB
        /// shape the page, which keeps the buffer in HB.A.
        /// </summary>
        private ImGearPage ReadPage(VDB stream, int pageNumber, App.Core.PageMode options, BY parameters)
        {
            int i;
            ImGearVectPage page = null; 
            IntPtr vectorData = IntPtr.Zero;
            
            LPD.D(ref vectorData);
            if (vectorData != IntPtr.Zero)
            {
                // parameters must be a WQD such as PP returns; a null one throws
                // NullReferenceException when RC is read.
                WQD cgmParameters = (WQD)parameters;
                CGMReader parsingData = new CGMReader(vectorData, cgmParameters.RC);
                int[] aBitPerSample;

                try
                {
                    parsingData.IC();
                    parsingData.VC(stream, pageNumber, cgmParameters);
                }
                catch (Exception e)
                {
                    // On a parse failure no page will hold the buffer, so it is handed to LPD.F
                    // before the error leaves.
                    LPD.F(vectorData);
                    // An ImGearException is rethrown as it is; any other exception is replaced by
                    // an invalidOption error with a KSD message.
                    if(e is ImGearException)
                        throw e;
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.invalidOption, KSD.B(32260));
                }

                if (parsingData.E == ImGearColorSpaceIDs.RGB)
                    aBitPerSample = new int[3];
                else
                    aBitPerSample = new int[1];

                for (i = 0; i < aBitPerSample.Length; i++)
                    aBitPerSample[i] = 8;

                page = new ImGearVectPage(parsingData.C, parsingData.D, 
                    new ImGearColorSpace(parsingData.E), aBitPerSample);

                // From here the page holds the native buffer, and this method no longer passes it
                // to LPD.F.
                page.HB.A = vectorData;
                // Indexed pages get a 256-entry palette filled from the reader's BB. Array.Copy
                // takes BB.Length entries, so a BB longer than 256 throws ArgumentException and a
                // shorter one leaves the remaining entries zeroed.
                if (parsingData.E == ImGearColorSpaceIDs.I)
                {
                    page.DIB.Palette = new ImGearRGBQuad[256];

                    Array.Copy(
                        parsingData.BB,
                        page.DIB.Palette, parsingData.BB.Length);
                }
            }

            return page;
        }

        /// <summary>
        /// Reads pages firstPage up to but not including pageEnd into a new document. A negative
        /// pageEnd means all pages, counted by WO. For example, firstPage 0, pageEnd -1 and a count
        /// of 3 read pages 0, 1 and 2. If firstPage is not below pageEnd, the document comes back
        /// empty.
        /// </summary>
        private ImGearDocument ReadDocument(VDB stream, int firstPage, int pageEnd, App.Core.PageMode options, BY parameters)
		{
			ImGearDocument document = new ImGearDocument();
			if (pageEnd < 0)
				pageEnd = WO(stream, parameters);

			// The start position is taken after any counting. The stream is sought back to it
			// before every page, so each ReadPage call starts from the same place with only the
			// page number changing.
			long nextPosition = stream.Position;
			for (int i = firstPage; i < pageEnd; i++)
			{
				try
				{
					stream.Seek(nextPosition, RDB.Begin);
					ImGearPage page = ReadPage(stream, i, options, parameters);
					// Null pages are left out, so the document can hold fewer than pageEnd minus
					// firstPage pages.
					if (page != null)
						document.Pages.Add(page);
				}
				catch (Exception)
				{
					// The first page that fails ends the loop and its error is passed to the
					// caller.
					throw;
				}
			}
			return document;
        }

        /// <summary>
        /// Writes one vector page through CGMWriter, with the license check running before the page
        /// type is examined. A non-vector page raises notSupportedFormat. A vector page whose
        /// VectorData.A is IntPtr.Zero writes nothing and returns without error.
        /// </summary>
        private void WritePage(ImGearPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY parameters)
		{
            ImGearLicense.ValidateLicense(true);

            if (page is ImGearVectPage)
			{
                IntPtr vectorData = ((ImGearVectPage)page).VectorData.A;
                if (vectorData != IntPtr.Zero)
				{
                    WQD saveParameters = (WQD)parameters;

                    // The writer gets the page's native data and its DIB width; IC runs before ZG
                    // writes page pageNumber to the stream.
                    CGMWriter cgmData = new CGMWriter(vectorData, page.DIB.Width);
                    cgmData.IC();
                    cgmData.ZG(stream, pageNumber, saveParameters);
				}
			}
			else
			{
                ImGearException.ThrowError(ImGearErrorCodes.notSupportedFormat, KSD.B(38723));
			}
		}
        #endregion(ImGearCGMFormat private methods)
    }
    #endregion ImGearCGMFormat

	#region CGMData
    /// <summary>
    /// Parse state for one CGM page: the native page pointer, page size C by D and color space E,
    /// palette BB, text segments, many precision and flag fields, and nested record and overlay
    /// types. BB stays all zeros until IC runs.
    /// </summary>
    internal class VRD
    {
        internal IntPtr A;
        public ImGearVectorColor B;

        public int C;                       //Page width
        public int D;                      //Page height
        public ImGearColorSpaceIDs E;  //Color space

        internal VRD.LRD F;
        internal VRD.LRD G;

        internal int I;
        internal bool J;
        internal bool K;
        internal bool L;

        internal int M;
        internal int N;
        internal int O;
        internal int P;
        internal int Q;
        internal int R;
        internal int S;
        internal int T;
        internal int U;
        internal int V;
        internal int W;
        internal int X;

        internal bool Y;
        internal bool Z;
        internal bool AB;

        internal int CB;
        internal int DB;
        internal int EB;
        internal int FB;

        internal ImGearVectorColorEx GB;
        /// <summary>
        /// Count of used entries in IB; LC writes at this index and then increments it.
        /// </summary>
        internal int HB;
        /// <summary>
        /// Text segments; capacity grows in steps of 16, so the array can be longer than HB.
        /// </summary>
        internal VRD.IRD[] IB;
        internal string[] JB;
        internal int KB;
        internal int RB;
        internal VRD.CRD[] QB;
        internal int MB;
        /// <summary>
        /// Static, so it is shared by all instances; every VRD construction rebuilds it with the
        /// same 96 characters.
        /// </summary>
        private static string SB;
        internal VRD.JRD TB;

        internal const int BufferSize = 12;
        internal const int HeaderSize = 12;
        /// <summary>
        /// 16-bit masks: Solid sets every bit, Dash alternates runs of four set and four clear
        /// bits, and Dot uses runs of two.
        /// </summary>
        internal const ushort SolidPattern = 0xFFFF;
        internal const ushort DashPattern = 0xF0F0;
        internal const ushort DotPattern = 0xCCCC;
        internal const ushort DashDotPattern = 0xFF88;
        internal const ushort DashDotDotPattern = 0xFF24;

        internal byte[] H = new byte[12];
        public ImGearRGBQuad[] BB = new ImGearRGBQuad[256];
        internal VRD.BRD LB = new VRD.BRD();
        internal IntPtr NB = IntPtr.Zero;
        internal ushort[] OB = new ushort[18];
        internal IntPtr PB = IntPtr.Zero;

        /// <summary>
        /// Sets both C and D to size, so the page starts square, and E to I. SB becomes the 96
        /// characters with codes 32 to 127 (32 + 95 = 127). A keeps ptrPage for IC.
        /// </summary>
        public VRD(IntPtr ptrPage, int size)
        {
            this.A = ptrPage;
            this.C = size;
            this.D = size;
            this.E = ImGearColorSpaceIDs.I;

            char[] charData;
            int symbol = 32; // 32 = ' ' (space)

            charData = new char[96];
            for (int i = 0; i < 96; i++)
                charData[i] = (char) (symbol + i);

            SB = new string(charData);
        }

        /// <summary>
        /// Default palette source read by IC from its start; shortening it below what IC reads
        /// makes IC throw IndexOutOfRangeException.
        /// </summary>
        internal static byte[] UB = new byte[]
        {
            255, 255, 255, 0, 0, 0, 0, 0, 255, 0, 255, 0,
            0, 255, 255, 0, 255, 0, 255, 0, 255, 255, 255, 0,
            255, 255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255,
            255, 0, 0, 255, 0, 255, 255, 255, 0, 255, 255, 255,
            255, 0, 102, 204, 0, 102, 153, 51, 102, 102, 0, 102,
            51, 0, 102, 0, 0, 102, 255, 255, 51, 204, 255, 102,
            153, 255, 51, 102, 255, 51, 51, 255, 51, 255, 204, 102,
            204, 204, 51, 153, 204, 51, 102, 204, 51, 51, 204, 51,
            0, 204, 51, 255, 153, 51, 204, 153, 51, 153, 153, 102,
            102, 153, 51, 51, 153, 51, 0, 153, 102, 255, 102, 51,
            204, 102, 51, 153, 102, 51, 102, 102, 51, 51, 102, 51,
            0, 102, 51, 255, 51, 51, 204, 51, 51, 153, 51, 51,
            102, 51, 51, 51, 51, 51, 0, 51, 51, 255, 0, 51,
            204, 0, 51, 153, 0, 102, 102, 0, 51, 51, 0, 51,
            0, 0, 51, 204, 255, 51, 153, 255, 0, 102, 255, 0,
            255, 204, 51, 204, 204, 0, 153, 204, 0, 102, 204, 0,
            51, 204, 0, 0, 204, 0, 255, 153, 0, 204, 153, 0,
            153, 153, 51, 102, 153, 0, 51, 153, 0, 0, 153, 51,
            255, 102, 0, 204, 102, 0, 153, 102, 0, 102, 102, 0,
            51, 102, 0, 0, 102, 0, 255, 51, 0, 204, 51, 0,
            153, 51, 0, 102, 51, 0, 51, 51, 0, 0, 51, 0,
            204, 0, 0, 153, 0, 51, 102, 0, 0, 51, 0, 0,
            0, 153, 153, 153, 0, 153, 0, 0, 153, 153, 153, 0,
            0, 153, 0, 153, 0, 0, 90, 255, 222, 160, 160, 160,
            136, 136, 136, 121, 121, 121, 105, 105, 105, 52, 52, 52,
            77, 77, 77, 40, 40, 40, 34, 34, 34, 28, 28, 28,
            21, 21, 21, 14, 14, 14, 89, 53, 15, 255, 255, 204,
            204, 255, 255, 204, 255, 204, 255, 204, 204, 233, 233, 233,
            227, 227, 227, 221, 221, 221, 214, 214, 214, 170, 170, 170,
            178, 178, 178, 189, 189, 189, 198, 198, 198, 0, 131, 127,
            0, 175, 175, 41, 255, 108, 51, 19, 0, 16, 41, 57,
            24, 24, 41, 82, 86, 111, 204, 0, 255, 153, 255, 255,
            102, 255, 255, 51, 255, 255, 255, 204, 255, 204, 204, 255,
            153, 204, 255, 102, 204, 255, 51, 204, 255, 0, 204, 255,
            255, 153, 255, 204, 153, 255, 153, 153, 255, 102, 153, 255,
            51, 153, 255, 0, 153, 255, 255, 102, 255, 204, 102, 255,
            153, 102, 255, 102, 102, 255, 51, 102, 255, 0, 102, 255,
            255, 51, 255, 204, 51, 255, 153, 51, 255, 102, 51, 255,
            51, 51, 255, 0, 51, 255, 153, 0, 255, 102, 0, 255,
            51, 0, 255, 255, 0, 204, 204, 255, 0, 153, 255, 204,
            102, 255, 204, 51, 255, 204, 0, 255, 204, 255, 204, 0,
            204, 204, 204, 153, 204, 204, 102, 204, 204, 51, 204, 204,
            0, 204, 204, 255, 153, 204, 204, 153, 204, 153, 153, 204,
            102, 153, 204, 51, 153, 204, 0, 153, 204, 255, 102, 204,
            204, 102, 204, 153, 102, 204, 102, 102, 204, 51, 102, 204,
            0, 102, 204, 255, 51, 204, 204, 51, 204, 153, 51, 204,
            102, 51, 204, 51, 51, 204, 0, 51, 204, 204, 0, 204,
            153, 0, 204, 102, 0, 204, 51, 0, 204, 0, 0, 204,
            255, 255, 153, 204, 255, 153, 153, 255, 153, 102, 255, 153,
            51, 255, 153, 0, 255, 153, 255, 204, 153, 204, 204, 153,
            153, 204, 153, 102, 204, 153, 51, 204, 153, 0, 204, 153,
            255, 153, 153, 204, 153, 153, 153, 153, 153, 102, 153, 153,
            51, 153, 153, 255, 102, 153, 204, 102, 153, 153, 102, 153,
            102, 102, 153, 51, 102, 153, 0, 102, 153, 255, 51, 153,
            204, 51, 153, 102, 51, 153, 51, 51, 153, 0, 51, 153,
            255, 0, 153, 204, 0, 153, 102, 0, 153, 51, 0, 153,
            0, 255, 51, 51, 255, 0, 255, 102, 102, 102, 204, 102,
            102, 255, 102, 51, 255, 102, 255, 255, 102, 204, 204, 102,
            153, 255, 102, 51, 204, 102, 0, 255, 102, 255, 153, 102,
            204, 153, 102, 153, 204, 102, 102, 153, 102, 51, 153, 102,
            0, 204, 102, 204, 102, 102, 153, 102, 102, 102, 102, 102,
            51, 102, 102, 0, 102, 102, 0, 4, 15, 197, 145, 90,
            127, 127, 127, 0, 255, 255, 128, 128, 0, 0, 0, 255,
            255, 255, 0, 0, 255, 0, 255, 0, 0, 255, 255, 255
        };

        #region Members initialization for default pernament values                    
        /// <summary>
        /// Resets defaults before parsing or writing. LPD.FN receives A and writes parsedData,
        /// which LPD.FM then uses to fill B. GB becomes zero RGB with alpha 255 and flags -1. BB is
        /// rebuilt from UB, overwriting any earlier palette.
        /// </summary>
        public virtual void IC()
		{
			IntPtr parsedData = IntPtr.Zero;
			LPD.FN(this.A, ref parsedData);
			LPD.FM(parsedData, ref this.B);

			int j;
			this.GB.m_color.m_b = 0;
			this.GB.m_color.m_r = this.GB.m_color.m_g = 0;
			this.GB.m_color.m_a = 255;
			this.GB.m_flags = -1;

			j = 0;
			// UB is read three bytes per entry in blue, green, red order; 256 entries
			// use 768 bytes.
			for (int i = 0;i < 256;i++)                       
			{
				this.BB[i].Blue = UB[j++];
				this.BB[i].Green = UB[j++];
				this.BB[i].Red = UB[j++];
				this.BB[i].Reserved = (byte)0;
			}			
		}
		#endregion(Members initialization for default pernament values)
		
		#region Font measurement

		/// <summary>
		/// Returns the width-to-height ratio of a KSD sample string drawn at 48 pixels, divided by
		/// 40. For example, a measured 960 by 60 gives 960 / 60 / 40 = 0.4. Weights above 400 use
		/// bold, and 400 or below use regular. If the Font constructor throws for fontName, a KSD
		/// fallback family is tried with the same size and style, and its failure is not caught.
		/// </summary>
		internal float JC(string fontName, int weight)
		{
            System.Drawing.Font font;
            try
            {
			    font = new System.Drawing.Font(fontName, 48f,
                    (weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
            }
            catch
            {
                font = new System.Drawing.Font(KSD.B(20435), 48f,
                    (weight > 400) ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, (byte)1);
            }

			// A Graphics from a zero window handle measures against the screen; the using block
			// disposes it.
			using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
			{
				System.Drawing.SizeF avgGlyphSize = graph.MeasureString(KSD.B(38802), font);

				return avgGlyphSize.Width / avgGlyphSize.Height / 40f;
			}
		}
		#endregion(Font measurement)

		#region Color size

		internal int KC()
		{
			// The size of a VDC value. Integer VDCs: the VDC integer precision in bytes, a precision
			// of 16 gives 16 >> 3 = 2.
			if (this.R == 0) 
			{
				return this.S >> 3;
			} 
			else 
			{
				// Real VDCs: precisions 0 and 2 (32-bit float, 16.16 fixed) give 4, 1 and 3 (64-bit
				// float, 32.32 fixed) give 8, and any other gives 0.
				switch (this.T) 
				{
					case 0: 
					case 2: 
						return 4; 
					case 1: 
					case 3: 
						return 8; 
					default: 
						return 0; 
				}
			}
        }
        #endregion Color size

        #region Text segments
		/// <summary>
		/// Appends one text segment. When HB is a multiple of 16 (0, 16, 32, ...), IB is replaced
		/// by an array 16 longer and the first HB entries are copied over. For example, at HB 16 a
		/// 32-entry array gets entries 0 to 15, the new segment goes to index 16, and HB becomes
		/// 17. IB may be null only when HB is a multiple of 16.
		/// </summary>
		internal void LC(int type, float length, ushort characterSet)
		{            
            if ((this.HB & 0xF) == 0)
			{
                VRD.IRD[] newElements = new VRD.IRD[this.HB + 16];
                if (this.IB != null)
                    Array.Copy(this.IB, 0, newElements, 0, this.HB);
                this.IB = newElements;
			}

			this.IB[this.HB].A = type;
			this.IB[this.HB].B = length;
			this.IB[this.HB].C = characterSet;
			this.HB++;
		}
        #endregion Text segments

        #region Floating point numbers verification	
		/// <summary>
		/// True when Value is within about 1e-6 of zero, because its square is compared with 1e-12.
		/// For example, 5e-7 squared is 2.5e-13, which is true, while 2e-6 squared is 4e-12, which
		/// is false. NaN gives false.
		/// </summary>
		internal bool MC(float Value)
		{
			return (Value * Value) < 1.0E-12;
		}

		/// <summary>
		/// Same test on the difference: true when the values differ by less than about 1e-6, as 1.0
		/// and 1.0000005 do.
		/// </summary>
		internal bool NC(float aValueA, float aValueB)
		{
			return ((aValueA-aValueB) * (aValueA-aValueB)) < 1.0E-12;
		}
		#endregion(Floating point numbers verification)
		
		#region Strings manipulation
		/// <summary>
		/// Length of a zero-terminated byte string: the index of the first 0, or array.Length if
		/// there is none. For example, {65, 66, 0, 67} gives 2. A null array throws
		/// NullReferenceException.
		/// </summary>
		internal int OC(byte[] array)
		{
			int index = 0;
			while (index < array.Length && array[index] != 0)
					index++;
			return index;
        }

        /// <summary>
        /// Angle of the point x = aValueB, y = aValueA in radians, moved from Atan2's (−π, π] range
        /// into [0, 2π). For example, PC(-1, 0) gives −π/2 + 2π = 3π/2.
        /// </summary>
        internal static double PC(double aValueA, double aValueB)
		{
			double value = System.Math.Atan2(aValueA, aValueB);
			if (value < 0)
				value += 2 * System.Math.PI;
			return value;
        }

        /// <summary>
        /// Uses the same zero-terminated scan as OC, then widens each byte straight to a char with
        /// no encoding step. Byte 233 becomes U+00E9, and bytes after the first 0 are dropped.
        /// </summary>
        internal static char[] QC(byte[] array)
        {
            int length = 0;
            while (length < array.Length && array[length] != 0)
                length++;

            char[] chars = new char[length];
            for (int i = 0; i < length; i++)
                chars[i] = (char)array[i];
            return chars;
        }
		#endregion(Strings manipulation)

        /// <summary>
        /// Holds five arrays of record structs (DRD, ERD, FRD, GRD, HRD), each followed by an int
        /// field; each VRD creates one as LB.
        /// </summary>
        internal class BRD
        {
          public VRD.DRD[] A;
          public int B;

          public VRD.ERD[] C;
          public int D;

          public VRD.FRD[] E;
          public int F;

          public VRD.GRD[] G;
          public int H;

          public VRD.HRD[] I;
          public int J;

          public BRD()
          {
          }
        }

        internal enum ARD : int
        {
            A = 0,
            B = 32,
            C = 4128,
            D = 4448,
            E = 4160,
            F = 4512,
            G = 4192,
            H = 4224,
            I = 4256,
            J = 4288,
            K = 4320,
            L = 4352,
            M = 4384,
            N = 4480,
            O = 4704,
            P = 12320,
            Q = 12352,
            R = 12928,
            S = 96,
            T = 8224,
            U = 256,
            V = 288,
            W = 8256,
            X = 8416,
            Y = 8704,
            Z = 8736,
            AB = 8352,
            BB = 8288,
            CB = 8320,
            DB = 8544,
            EB = 8576,
            FB = 8608,
            GB = 8640,
            HB = 8672,
            IB = 8384,
            JB = 128,
            KB = 12448,
            LB = 12608,
            MB = 20768,
            NB = 20928,
            OB = 20960,
            PB = 20800,
            QB = 20864,
            RB = 20896,
            SB = 20992,
            TB = 21024,
            UB = 21056,
            VB = 21824,
            WB = 16512,
            XB = 16544,
            YB = 16576,
            ZB = 21152,
            AC = 21184,
            BC = 21216,
            CC = 21248,
            DC = 21312,
            EC = 21344,
            FC = 21376,
            GC = 21408,
            HC = 21440,
            IC = 21504,
            JC = 20640,
            KC = 20672,
            LC = 20704,
            MC = 20736,
            NC = 16480,
            OC = 16608,
            PC = 16640,
            QC = 16704,
            RC = 16736,
            SC = 16768,
            TC = 16800,
            UC = 16832,
            VC = 16864,
            WC = 16896,
            XC = 16928,
            YC = 16960,
            ZC = 16992,
            AD = 17024,
            BD = 17056,
            CD = 20512,
            DD = 20544,
            ED = 20576,
            FD = 20608,
            GD = 16416,
            HD = 16448,
            ID = 21568,
            JD = 21600,
            KD = 16672,
            LD = 17280,
            MD = 17312,
            ND = 608,
            OD = 640,
            PD = 192,
            QD = 32960,
            RD = 32992,
            SD = 32800,
            TD = 224,
            UD = 17152,
            VD = 17184,
            WD = 17216,
            XD = 160,
            YD = 64,
        }

        internal struct JRD
        {
            public IntPtr A;
            public ushort B;
            public int C;
            public int D;
            public int E;
            public int F;
            public float G;
            public float H;
            public int I;
            public int J;
            public int K;
            public int L;
            public int M;
        }

        internal struct CRD
        {
            public string A;
            public string B;
            public int C;
        }

		internal struct DRD
		{
            public float A;
            public int B;
            public VRD.KRD C;
		}

		internal struct ERD
		{
            public float A;
            public int B;
            public VRD.KRD C;
		}

		internal struct FRD
		{
            public short A;
            public VRD.KRD B;
            public int C;
            public int D;
		}

		internal struct GRD
		{
            public float A;
            public int B;
            public VRD.KRD C;
		}

        internal struct HRD
        {
            public int A;
            public short B;
            public float C;
            public float D;
            public VRD.KRD E;
		}

        internal struct IRD
        {
            public int A;
            public float B;
            public ushort C;
        }

        internal struct KRD
        {
            public ImGearVectorColor A;
            public int B;
        }

        internal struct LRD
        {
            public VRD.LRD.MRD A;
            public VRD.LRD.NRD B;
            public VRD.LRD.ORD C;
            public VRD.LRD.PRD D;
            public VRD.LRD.QRD E;

            public struct MRD
            {
                public float A;
                public float B;
                public float C;
                public float D;
            }

            public struct NRD
            {
                public int A;
                public float B;
                public int C;
                public VRD.KRD D;
            }

            public struct ORD
            {
                public int A;
                public int B;
                public VRD.KRD C;
                public int D;
                public ushort E;
                public ushort F;
                public float G;
                public int H;
                public VRD.KRD I;
            }

            public struct PRD
            {
                public float A;
                public int B;
                public VRD.KRD C;
                public float D;
                public int E;
                public float F;
                public float G;
                public float H;
                public float I;
                public ushort J;
                public ushort K;
                public float L;
                public float M;
                public short N;
                public float O;
                public ushort P;
            }

            public struct QRD
            {
                public int A;
                public int B;
                public float C;
                public VRD.KRD D;
            }
        }

        /// <summary>
        /// Overlays two bytes on one ushort, so C reads A and B as a single value in machine byte
        /// order. On a little-endian machine, A = 0x34 and B = 0x12 give C = 0x1234.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct RRD
        {
            [FieldOffset(0)]
            public byte A;

            [FieldOffset(1)]
            public byte B;

            [FieldOffset(0)]
            public ushort C;
        }

        /// <summary>
        /// Same overlay for four bytes and a uint; on a little-endian machine A is the lowest byte
        /// of E and D the highest.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct SRD
        {
            [FieldOffset(0)]
            public byte A;

            [FieldOffset(1)]
            public byte B;

            [FieldOffset(2)]
            public byte C;

            [FieldOffset(3)]
            public byte D;

            [FieldOffset(0)]
            public uint E;
		}

        /// <summary>
        /// Reinterprets 32 bits as an IEEE 754 float without conversion; A = 0x3F800000 reads as B
        /// = 1.0f.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct TRD
        {
            [FieldOffset(0)]
            public uint A;

            [FieldOffset(0)]
            public float B;
        }

        /// <summary>
        /// Two uints over one double. On a little-endian machine A holds the low 32 bits, so C =
        /// 1.0 (0x3FF0000000000000) reads as A = 0 and B = 0x3FF00000.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        [PermissionSetAttribute(SecurityAction.Assert, Name = "FullTrust")]
        internal struct URD
        {
            [FieldOffset(0)]
            public uint A;

            [FieldOffset(4)]
            public uint B;

            [FieldOffset(0)]
            public double C;
		}

        /// <summary>
        /// The explicit values 0 to 18 keep each member's number fixed if members are reordered.
        /// </summary>
        internal enum DataType : int
        {
            BitStream = 0,
            ColorDirect = 1,
            ColorIndex = 2,
            ColorList = 3,
            Color = 4,
            DataRecord = 5,
            Enumerated = 6,
            Integer = 7,
            Index = 8,
            Name = 9,
            Point = 10,
            Real = 11,
            String = 12,
            StringFixed = 13,
            SizeSpecification = 14,
            VdcValue = 15,
            Vdc = 16,
            UnsignedInteger8 = 17,
            UnsignedInteger32 = 18,
        }

        internal enum ElementClass : int
        {
            Delimiter = 0,
            MetafileDescriptor = 1,
            PictureDescriptor = 2,
            Control = 3,
            GraphicalPrimitive = 4,
            Attribute = 5,
            Escape = 6,
            External = 7,
            SegmentControl = 8,
            ApplicationStructureDescriptor = 9,
        }
	}
    #endregion CGMData
}

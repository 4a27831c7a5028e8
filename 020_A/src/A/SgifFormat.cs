using ImageGear.Core;
using System.Collections;

namespace A
{
	// -----------------------------------------------------------
	// Implementation for the SGIF format
	internal class SgifFormat : LY
	{
		// Metadata tags of the SGIF header entries
		private const int TagMagicNumber = 1901;
		private const int TagReturnCode = 1902;
		private const int TagCompressionCode = 1903;
		private const int TagHeaderSize = 1904;
		private const int TagScanLineWidth = 1905;
		private const int TagScanLineHeight = 1906;
		private const int TagIdDimension = 1907;
		private const int TagIdFlavor = 1908;
		private const int TagBitsPerPixel = 1909;
		private const int TagXResolution = 1910;
		private const int TagYResolution = 1911;
		private const int TagIsRunLengthCoded = 1912;
		private const int TagIsMagPresentInRld = 1913;
		private const int TagNextSegmentTab = 1914;
		private const int TagTextNote2 = 1915;
		private const int TagTextNote3 = 1916;
		private const int TagTextNote4 = 1917;
		private const int TagLongRldPtr = 1918;
		private const int TagTextNote5 = 1919;
		private const int TagTextNote6 = 1920;
		private const int TagTextNote7 = 1921;
		private const int TagTextNote8 = 1922;
		private const int TagTextNote9 = 1923;
		private const int TagTextNote10 = 1924;
		private const int TagTextNote11 = 1925;

		// Public methods --------------------------------------------------------
		/// <summary> Create an SGIF format object </summary>
		public SgifFormat() { IQ(); }
		private void IQ()
		{
			this.A = ImageGear.Formats.ImGearFormats.SGIF;
			B = MOB.B(5995);
			C = MOB.B(5995);
			D = MOB.B(6002);
		}

		/// <summary>Identify the file format of the given file. Returns 1 if the 
		/// current plug-in recognizes the format. Returns –1 if the current plug-in 
		/// did not recognize the format (another plug-in must identify the format). 
		/// Returns 0 if an identification error occurs.</summary>
		public override int WO(VDB stream, BY options)
		{
			return 1;
		}

		/// <summary>Please see comments for IIMGSpi.Load.</summary>
		public override void TP(ImageGear.Core.ImGearRasterPage sgiPage, VDB Stream, IY FmtOpts)
		{
			// Fixed at 2, so the decoder below is always built with its first flag true and the
			// run-length data is always inverted.
			int fMirror = 2;

			// declare the data members used to store the file header
			SgifFormat.TJB pFmtOpts = (SgifFormat.TJB)FmtOpts;

			// pImg is the address of the image to load
			ImageGear.Core.ImGearDIB pImg = sgiPage.DIB;

			// A zero offset means the image data follows the header directly, so the stream is
			// left where header parsing stopped instead of seeking.
			if (pFmtOpts.Header.DATA_OFFSET != 0)
			{
				// position the stream to ImageDataOffset
				Stream.OB(pFmtOpts.Header.DATA_OFFSET, RDB.Begin);
			}

			// read the image data
			GWB rld = new GWB(((fMirror == 1)? 0 : 1) != 0,false);		// fMirror != 1, we need to invert the RLD
			// Decodes exactly the header's height in rows into the page image, so the page must
			// already be sized from the same header values.
			rld.M(Stream,0,pImg,(int)pFmtOpts.Header.HEIGHT_PIXELS,0);

			// worry about the gray flavor only
			if (pFmtOpts.Header.IMAGE_TYPE == 1)
			{
				// check the color
				int [] data = GDB.O(pImg.Width);
				// round up
				int col = (((pImg.Width % 8)!= 0)? (pImg.Width >> 3) + 1 : (pImg.Width >> 3));
				byte [] bData = new byte[col];

				// Each row is packed into bytes, every byte is mapped through the lookup table,
				// unpacked back to one value per pixel, and the result replaces the stored row.
				for (int i = 0; i < pImg.Height; i++)
				{
					ImageGear.Core.ImGearArrayRef rasterData = pImg.GetRaster(i);
					// The packing step writes only col bytes, so any bits past the image width in
					// the last byte are carried through the table unchanged.
					GDB.S((int [])rasterData.Content, bData, 0, col);

					for(int j = 0; j < col; j++)
						bData[j] = App.ByteConversion.BitReversal.Table[(int)bData[j]];

					GDB.R(bData, 0, data, pImg.Width);

					((KBB)pImg).D[i] = GDB.P(data);
				}
			}
		}

		/// <summary>Please see comments for IIMGSpi.ReadFormatOptions.</summary>
		public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options)
		{
			// position to the beginning of the input stream
			stream.BC = ABB.BigEndian;

			SgifFormat.TJB pFmtOpts = new SgifFormat.TJB();

			// The header fields are read in file order with no seeking, so the order of these
			// reads must match the on-disk layout exactly.
			pFmtOpts.Header.MAGIC_NUMBER = stream.FC();		/* IOCPU magic number                     */
			pFmtOpts.Header.RET_CODE = stream.DC();		/* return code of pipe                    */
			pFmtOpts.Header.COMP_CODE = stream.DC();		/* compression used                       */
			pFmtOpts.Header.HEADER_SIZE = stream.FC();		/* HEADER_SIZE                            */
			pFmtOpts.Header.SCAN_LINE_PIXELS = stream.DC();		/* WIDTH of each scan line in pixels      */
			// Reject a negative byte count, or one whose eight-fold pixel width would overflow the
			// short field it is stored back into.
			if ((pFmtOpts.Header.SCAN_LINE_PIXELS < 0) || (pFmtOpts.Header.SCAN_LINE_PIXELS > short.MaxValue / 8))
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.SCAN_LINE_PIXELS);
			}
			// The stored count is in bytes, so it is widened to pixels here; the bound checked
			// above keeps the product within a short, for example 100 becomes 800 and the largest
			// accepted value, 4095, becomes 32760.
			pFmtOpts.Header.SCAN_LINE_PIXELS *= 8;
			pFmtOpts.Header.HEIGHT_PIXELS = stream.DC();		/* HEIGHT of each scan line in pixels     */
			// A negative height would reach the page constructor and the decoder's row count, so
			// it is rejected before anything is allocated.
			if (pFmtOpts.Header.HEIGHT_PIXELS < 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.HEIGHT_PIXELS);
			}
			pFmtOpts.Header.BITMAP_DIMENSION = stream.DC();		/* image ID dimension                     */
			pFmtOpts.Header.IMAGE_TYPE = stream.LB();		/* image ID flavor (mono/RGB)             */
			pFmtOpts.Header.RLD_BIT_3 = stream.LB();		/* RLE BPC or verbatim bits per scan pixel*/
			pFmtOpts.Header.X_RESOLUTION = stream.DC();		/* x resolution in pixels per inch        */
			pFmtOpts.Header.Y_RESOLUTION = stream.DC();		/* y resolution in pixels per inch        */
			pFmtOpts.Header.IS_RUN_LENGTH_CODED = stream.LB();		/* 1 for RL, 0 for raw                    */
			pFmtOpts.Header.IS_MAG_PRESENT_IN_RLD = stream.LB();		/* 0 for one bit image ID, 1 for 8 bit mag*/
			pFmtOpts.Header.SEG_TAB = stream.DC();		/* Starting segment or next segment tab   */
			// A fixed 20-byte note block; its length is part of the layout, so changing it shifts
			// every later field.
			pFmtOpts.Header.TEXT_NOTE1 = stream.LC(20);	/* image notes                            */
			pFmtOpts.Header.TEXT_NOTE2 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE3 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE4 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.UNUSED1 = stream.LC(4);	/* unused 4 bytes                         */
			pFmtOpts.Header.RLE_NXT = stream.FC();		/* long integer pointer to next initial   */
			pFmtOpts.Header.TEXT_NOTE5 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE6 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE7 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE8 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.TEXT_NOTE9 = stream.FC();		/* more NOTES                             */
			pFmtOpts.Header.DATA_OFFSET = stream.FC();		/* offset of the image data               */
			// A negative offset would make the seek in the load step go before the start of the
			// stream, so it is rejected while the header is parsed.
			if (pFmtOpts.Header.DATA_OFFSET < 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.DATA_OFFSET);
			}
			pFmtOpts.Header.TEXT_NOTE11 = stream.FC();		/* more NOTES                             */
			// Trailing padding is consumed so the header read always spans its full fixed size
			// whatever the data offset says.
			pFmtOpts.Header.UNUSED2 = stream.LC(32);	/* unused 32 bytes                        */

			// Only one-bit files are accepted; run-length data carrying an 8-bit magnitude is
			// refused with a bad-value error.
			if (pFmtOpts.Header.IS_MAG_PRESENT_IN_RLD != 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.IS_MAG_PRESENT_IN_RLD);
			}

			// Create a default palette - not used in the SGIF format, actually
			// but we need some definition
			pFmtOpts.CL = new ImageGear.Core.ImGearRGBQuad [2];

			pFmtOpts.CL[0].Red = pFmtOpts.CL[0].Green = pFmtOpts.CL[0].Blue = 0;
			pFmtOpts.CL[1].Red = pFmtOpts.CL[1].Green = pFmtOpts.CL[1].Blue = 255;
			pFmtOpts.CL[0].Reserved = pFmtOpts.CL[1].Reserved = 0;

			// Metadata leaves are built only on request; when this is false the options carry no
			// tree and the page gets no metadata child.
			if (readMetadata)
			{
				// fill metadata
				pFmtOpts.AL = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.SGIF,(int)ImageGear.Formats.ImGearMetadataFormats.SGIF);

				ImageGear.Core.ImGearMetadataLeaf leaf;
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagMagicNumber, pFmtOpts.Header.MAGIC_NUMBER, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagReturnCode, pFmtOpts.Header.RET_CODE, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagCompressionCode, pFmtOpts.Header.COMP_CODE, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagHeaderSize, pFmtOpts.Header.HEADER_SIZE, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				// Stored after widening, so this entry holds the pixel width, not the byte count
				// read from the file.
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagScanLineWidth, pFmtOpts.Header.SCAN_LINE_PIXELS, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagScanLineHeight, pFmtOpts.Header.HEIGHT_PIXELS, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagIdDimension, pFmtOpts.Header.BITMAP_DIMENSION, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagIdFlavor, pFmtOpts.Header.IMAGE_TYPE, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagBitsPerPixel, pFmtOpts.Header.RLD_BIT_3, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagXResolution, pFmtOpts.Header.X_RESOLUTION, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagYResolution, pFmtOpts.Header.Y_RESOLUTION, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagIsRunLengthCoded, pFmtOpts.Header.IS_RUN_LENGTH_CODED, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagIsMagPresentInRld, pFmtOpts.Header.IS_MAG_PRESENT_IN_RLD, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagNextSegmentTab, pFmtOpts.Header.SEG_TAB, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote2, pFmtOpts.Header.TEXT_NOTE2, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote3, pFmtOpts.Header.TEXT_NOTE3, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote4, pFmtOpts.Header.TEXT_NOTE4, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagLongRldPtr, pFmtOpts.Header.RLE_NXT, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote5, pFmtOpts.Header.TEXT_NOTE5, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote6, pFmtOpts.Header.TEXT_NOTE6, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote7, pFmtOpts.Header.TEXT_NOTE7, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote8, pFmtOpts.Header.TEXT_NOTE8, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote9, pFmtOpts.Header.TEXT_NOTE9, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote6, pFmtOpts.Header.DATA_OFFSET, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote7, pFmtOpts.Header.TEXT_NOTE7, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote10, pFmtOpts.Header.DATA_OFFSET, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);

				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.SGIF, TagTextNote11, pFmtOpts.Header.TEXT_NOTE11, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);
			}

			return pFmtOpts;
		}

		/// <summary> Please see comments for IIMGSpi.Save </summary>
		public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool flag)
		{
			ArrayList alCustomResources = new ArrayList();

			return GZ.U(page, alCustomResources, saveOptions, flag);
		}

		/// <summary> Please see comments for IIMGSpi.IsValidFormat </summary>
		public override bool JP(VDB stream)
		{
			// At least three bytes must be available before the signature is read; shorter streams
			// are rejected rather than failing the read.
			if (!stream.KB(3))
				return false;

			byte[] bMagic = stream.LC(3);

			return IBB.E(3, bMagic, 0) == MOB.B(6074);
		}

		/// <summary> Please see comments for IIMGSpi.ReadFormatOptions </summary>
		public override BY PP()
		{
			return (new SgifFormat.UJB());
		}
		/// <summary>Please see comments for IIMGSpi.CreatePage.</summary>
		public override ImageGear.Core.ImGearRasterPage UP(IY formatOptions)
		{
			SgifFormat.TJB pFmtOpts = (SgifFormat.TJB)formatOptions;
			int[] bitsPerSample=new[] {1};

			// create a page
			ImageGear.Core.ImGearRasterPage sgiPage = new ImageGear.Core.ImGearRasterPage(pFmtOpts.Header.SCAN_LINE_PIXELS,pFmtOpts.Header.HEIGHT_PIXELS, new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.ICS_GRAY), bitsPerSample, false);

			// set the DPI
			ImageGear.Core.ImGearResolution resolution = new ImageGear.Core.ImGearResolution(ImageGear.Core.ImGearResolutionUnits.INCH);
			resolution.XNumerator = pFmtOpts.Header.X_RESOLUTION;
			resolution.YNumerator = pFmtOpts.Header.Y_RESOLUTION;
			// Resolution is whole pixels per inch, so both denominators are 1.
			resolution.XDenominator = resolution.YDenominator = 1;
			sgiPage.DIB.ImageResolution = resolution;

			// set the intrinsic metadata associated with this page
			sgiPage.Metadata.Child = formatOptions.AL;

			return sgiPage;
		}

		/// <summary>Saves one raster page to the stream using the specified options.</summary>
		public override void EQ(ImageGear.Core.ImGearRasterPage page, VDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY options)
		{
		}
		// Protected and hidden ---------------------------------------------

		// This class is hold the file header info
		public class TJB : IY
		{
			public SgifFormat.SGIF Header;

			/// <summary> Create an SGIF format options object </summary>
			public TJB() { }

			/// <summary>Check the compression mode of the SGIF image.</summary>
			public override ImageGear.Formats.ImGearCompressions ZK { get { return (ImageGear.Formats.ImGearCompressions.NONE); } }
		}

		public class UJB : BY
		{
			public UJB() { }
		}

		// Data structure for the header of SGIF
		public struct SGIF
		{
			public int MAGIC_NUMBER;	// IOC-PGM magic number
			public short RET_CODE;	// return code of pipe
			public short  COMP_CODE;	// compression method used

			public int HEADER_SIZE;     // length of the header in bytes
			public short  SCAN_LINE_PIXELS;     // number of pixels in scan line
			public short  HEIGHT_PIXELS;	// height in pixels of image, each scan line is a colum of pixels across.		
			
			public short  BITMAP_DIMENSION;     // raw bitmap id dimension  
			public byte IMAGE_TYPE;	// raw bitmap id type  
			public byte RLD_BIT_3;	// RLE bits x precision or raw id depth
			
			public short  X_RESOLUTION;	// x resolution
			public short  Y_RESOLUTION;	// y resolution
			
			public byte IS_RUN_LENGTH_CODED;	// 1..rle coded, 0..raw 
			public byte IS_MAG_PRESENT_IN_RLD;	// 0..8 bit 0/1 mono id, 1..8 bit mag,
			
			public short  SEG_TAB;	// raster scan start or next segment tab             
			
			public byte[] TEXT_NOTE1;         // text string
			public int TEXT_NOTE2;          // cont.
			public int TEXT_NOTE3;          // cont.
			public int TEXT_NOTE4;          // cont.
			public byte[] UNUSED1;          // unused
			public int RLE_NXT;      // pointer to next initial
			public int TEXT_NOTE5;          // cont.
			public int TEXT_NOTE6;          // cont.
			public int TEXT_NOTE7;          // cont.
			public int TEXT_NOTE8;          // cont.
			public int TEXT_NOTE9;          // cont.
			public int DATA_OFFSET;         // offset of the image data
			public int TEXT_NOTE11;         // cont.
			public byte[] UNUSED2;          // unused
			
		}// struct
	}
} // namespace A

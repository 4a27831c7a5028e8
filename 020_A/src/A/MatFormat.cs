using ImageGear.Core;
using System.Collections;

namespace A
{
	// -----------------------------------------------------------
	// Implementation for the MAT format
	internal class MatFormat : LY
	{
		// Metadata tags of the MAT header entries
		private const int TagDeviceIndependentYDim = 1100;
		private const int TagIntrinsicDataSize = 1101;
		private const int TagBytesPerRaster = 1104;
		private const int TagBitsPerPixel = 1105;
		private const int TagBitmapIdType = 1106;
		private const int TagXResolution = 1107;
		private const int TagYResolution = 1108;
		private const int TagBwmapThreshold = 1109;
		private const int TagReserved1 = 1110;
		private const int TagReserved2 = 1111;
		private const int TagReserved3 = 1112;
		private const int TagReserved4 = 1113;
		private const int TagVersion = 1114;
		private const int TagReserved = 1115;

		// Public methods --------------------------------------------------------
		/// <summary> Create a MAT format object </summary>
		public MatFormat() { IQ(); }
		private void IQ()
		{
			this.A = ImageGear.Formats.ImGearFormats.MAT;
			B = MOB.B(6081);
			C = MOB.B(6081);
			D = MOB.B(6086);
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
		public override void TP(ImageGear.Core.ImGearRasterPage matPage, VDB Stream, IY FmtOpts)
		{
			// declare the data members used to store the file header
			MatFormat.XJB pFmtOpts = (MatFormat.XJB)FmtOpts;

			// pImg is the address of the image to load
			ImageGear.Core.ImGearDIB pImg = matPage.DIB;

			// Inversion is requested only for id types 0 and 2; every other type decodes without
			// inverting.
			GWB matRLD = new GWB(((pFmtOpts.Header.BITMAP_ID_TYPE == 0) || (pFmtOpts.Header.BITMAP_ID_TYPE == 2) ? true : false), false);

			bool fRleMono;
			// Only id type 2 is treated as run-length mono; all other values fall through to the
			// raw decode path.
			switch(pFmtOpts.Header.BITMAP_ID_TYPE)
			{
				case 2:		// RLE Mono
					fRleMono = true;
					break;

				default:
					fRleMono = false;
					break;
			}// end switch


			if (fRleMono)
			{
				// The run-length path decodes the header's raster height in rows into the page
				// image.
				matRLD.L(Stream, 0, pImg, (int)pFmtOpts.Header.RASTERSCAN_ID_HEIGHT, 0, false, false, false);
			}
			else
			{
				matRLD.M(Stream, 0, pImg, (int)pFmtOpts.Header.RASTERSCAN_ID_HEIGHT, 0);
			}
		}

		/// <summary>Please see comments for IIMGSpi.ReadFormatOptions.</summary>
		public override IY RP(VDB stream, int pageIndex, bool readMetadata, BY options)
		{
			// position to the beginning of the input stream
			stream.BC = ABB.BigEndian;

			MatFormat.XJB pFmtOpts = new MatFormat.XJB();

			// Every header field is read in file order with no seeking, so these reads must follow
			// the on-disk layout exactly.
			pFmtOpts.Header.DEVICE_INDEPENDENT_X_DIM = stream.DC();                 // DEVICE_INDEPENDENT_X_DIM
			pFmtOpts.Header.DEVICE_INDEPENDENT_Y_DIM = stream.DC();                 // DEVICE_INDEPENDENT_Y_DIM
			pFmtOpts.Header.INTRINSIC_DATA_SIZE = stream.DC();                 // INTRINSIC_DATA_SIZE
			pFmtOpts.Header.RASTERSCAN_ID_HEIGHT = stream.DC();                 // RASTERSCAN_ID_HEIGHT
			pFmtOpts.Header.RASTERSCAN_ID_WIDTH = stream.DC();                 // RASTERSCAN_ID_WIDTH
			pFmtOpts.Header.BYTES_PER_RASTER = stream.DC();                 // BYTES_PER_RASTER
			pFmtOpts.Header.BITS_PER_PIXEL = stream.LB();                 // BITS_PER_PIXEL
			pFmtOpts.Header.BITMAP_ID_TYPE = stream.LB();                 // BITMAP_ID_TYPE
			pFmtOpts.Header.X_RESOLUTION = stream.DC();                 // X_RESOLUTION
			pFmtOpts.Header.Y_RESOLUTION = stream.DC();                 // Y_RESOLUTION
			pFmtOpts.Header.BWMAP_THRESHOLD = stream.DC();                 // BWMAP_THRESHOLD
			pFmtOpts.Header.RESERVED1 = stream.DC();                 // RESERVED1
			pFmtOpts.Header.RESERVED2 = stream.DC();                 // RESERVED2
			pFmtOpts.Header.RESERVED3 = stream.DC();                 // RESERVED3
			pFmtOpts.Header.RESERVED4 = stream.DC();                 // RESERVED4
			pFmtOpts.Header.VERSION = stream.FC();                 // VERSION
			// The final reserved block is consumed so that the fixed header is read in full.
			pFmtOpts.Header.RESERVED = stream.LC(480);     //RESERVED

			// Negative dimensions would reach the page constructor, so both are rejected once the
			// whole header has been read.
			if (pFmtOpts.Header.RASTERSCAN_ID_HEIGHT < 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.RASTERSCAN_ID_HEIGHT);
			}
			if (pFmtOpts.Header.RASTERSCAN_ID_WIDTH < 0)
			{
				ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.GE_BAD_VALUE, MOB.B(6025), 32, pFmtOpts.Header.RASTERSCAN_ID_WIDTH);
			}

			// Create a default palette - not used in the MAT format, actually
			// but we need some definition
			pFmtOpts.CL = new ImageGear.Core.ImGearRGBQuad [2];

			pFmtOpts.CL[0].Red = pFmtOpts.CL[0].Green = pFmtOpts.CL[0].Blue = 0;
			pFmtOpts.CL[1].Red = pFmtOpts.CL[1].Green = pFmtOpts.CL[1].Blue = 255;
			pFmtOpts.CL[0].Reserved = pFmtOpts.CL[1].Reserved = 0;

			if (readMetadata)
			{
				// fill metadata
				pFmtOpts.AL = new ImageGear.Core.ImGearMetadataTree(ImageGear.Formats.ImGearMetadataFormats.MAT,(int)ImageGear.Formats.ImGearMetadataFormats.MAT);

				ImageGear.Core.ImGearMetadataLeaf leaf;
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagBytesPerRaster, pFmtOpts.Header.BYTES_PER_RASTER, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagVersion, pFmtOpts.Header.VERSION, ImageGear.Formats.ImGearNativeDataTypes.DWORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagBitmapIdType, pFmtOpts.Header.BITMAP_ID_TYPE, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagBitsPerPixel, pFmtOpts.Header.BITS_PER_PIXEL, ImageGear.Formats.ImGearNativeDataTypes.BYTE, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagXResolution, pFmtOpts.Header.X_RESOLUTION, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagReserved2, pFmtOpts.Header.RESERVED2, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagReserved1, pFmtOpts.Header.RESERVED1, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				// The reserved block is stored as a single value derived from all of its bytes,
				// not as separate entries.
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagReserved, IBB.E(pFmtOpts.Header.RESERVED.Length, pFmtOpts.Header.RESERVED, 0), ImageGear.Formats.ImGearNativeDataTypes.LONGPTR, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagBwmapThreshold, pFmtOpts.Header.BWMAP_THRESHOLD, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagYResolution, pFmtOpts.Header.Y_RESOLUTION, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagIntrinsicDataSize, pFmtOpts.Header.INTRINSIC_DATA_SIZE, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagDeviceIndependentYDim, pFmtOpts.Header.DEVICE_INDEPENDENT_Y_DIM, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagReserved4, pFmtOpts.Header.RESERVED4, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
				leaf = new ImageGear.Core.ImGearMetadataLeaf(ImageGear.Formats.ImGearMetadataFormats.MAT, TagReserved3, pFmtOpts.Header.RESERVED3, ImageGear.Formats.ImGearNativeDataTypes.WORD, false);
				pFmtOpts.AL.Children.Add(leaf);
			}


			return pFmtOpts;
		}

		/// <summary> Please see comments for IIMGSpi.Save </summary>
		public override XY GQ(ImageGear.Core.ImGearRasterPage page, BY options, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSaveOptions saveOptions, bool flag)
		{
			ArrayList alCustomResources = new ArrayList();

			int nIndex = alCustomResources.Add(new EZ(ImageGear.Core.ImGearColorSpaceIDs.ICS_MONOCHROME, 1, 0, null));

			return GZ.U(page, alCustomResources, saveOptions, flag);
		}

		/// <summary> Please see comments for IIMGSpi.IsValidFormat </summary>
		public override bool JP(VDB stream)
		{
			if (!stream.KB(2))
				return false;

			byte[] bMagic = stream.LC(2);

			// Both leading bytes must equal 0xDC; at least two bytes must be available, otherwise
			// the stream is rejected by the check above.
			return ((bMagic[0] == 0xdc) && (bMagic[1] ==0xdc));
		}

		/// <summary> Please see comments for IIMGSpi.ReadFormatOptions </summary>
		public override BY PP()
		{
			return (new MatFormat.YJB());
		}

		/// <summary>Please see comments for IIMGSpi.CreatePage.</summary>
		public override ImageGear.Core.ImGearRasterPage UP(IY formatOptions)
		{
			MatFormat.XJB pFmtOpts = (MatFormat.XJB)formatOptions;
			int[] bitsPerSample=new[] {1};

			// create a page
			ImageGear.Core.ImGearRasterPage matPage = new ImageGear.Core.ImGearRasterPage(pFmtOpts.Header.RASTERSCAN_ID_WIDTH,pFmtOpts.Header.RASTERSCAN_ID_HEIGHT, new ImageGear.Core.ImGearColorSpace(ImageGear.Core.ImGearColorSpaceIDs.ICS_GRAY), bitsPerSample, false);

			// set the DPI
			ImageGear.Core.ImGearResolution resolution = new ImageGear.Core.ImGearResolution(ImageGear.Core.ImGearResolutionUnits.INCH);
			// The header's resolution fields give the page resolution in pixels per inch,
			// over a denominator of one in both directions.
			resolution.XNumerator = pFmtOpts.Header.X_RESOLUTION;
			resolution.YNumerator = pFmtOpts.Header.Y_RESOLUTION;
			resolution.XDenominator = resolution.YDenominator = 1;
			matPage.DIB.ImageResolution = resolution;

			// set the intrinsic metadata associated with this page
			matPage.Metadata.Child = formatOptions.AL;

			return matPage;
		}

		/// <summary>Saves one raster page to the stream using the specified options.</summary>
		public override void EQ(ImageGear.Core.ImGearRasterPage page, VDB stream, int pageIndex, ImageGear.Formats.ImGearCompressions compression, ImageGear.Formats.ImGearSavingModes savingMode, ImageGear.Formats.ImGearSaveOptions saveOptions, BY options)
		{
		}
		// Protected and hidden ---------------------------------------------
		// This class is hold the file header info
		public class XJB : IY
		{
			public MatFormat.MAT Header;

			/// <summary> Create a MAT format options object </summary>
			public XJB() { }

			/// <summary>Check the compression mode of the MAT image.</summary>
			public override ImageGear.Formats.ImGearCompressions ZK
			{
				get 
				{
					// Id type 2 is reported as run-length compressed, matching the decode path
					// chosen in the load step; everything else reports no compression.
					if (Header.BITMAP_ID_TYPE == 2) 
						return (ImageGear.Formats.ImGearCompressions.HUFFMAN); 
					else 
						return (ImageGear.Formats.ImGearCompressions.NONE); 
				}
			}
		}

		public class YJB : BY
		{
			public YJB() { }
		}

		// Data structure for the header of MAT
		public struct MAT
		{
			public short  DEVICE_INDEPENDENT_X_DIM;			// pixels per inch unit 
			public short  DEVICE_INDEPENDENT_Y_DIM;			// pixels per inch unit
			public short  INTRINSIC_DATA_SIZE;     			// in pixels

			public short  RASTERSCAN_ID_HEIGHT;				// same as image height
			public short  RASTERSCAN_ID_WIDTH;				// same as image width
			public short  BYTES_PER_RASTER;					// bytes per row
			public byte   BITS_PER_PIXEL;					// one for monochrome
			public byte   BITMAP_ID_TYPE;					// monochrome, RLE4, etc.

			public short  X_RESOLUTION;						// in pixels per inch unit
			public short  Y_RESOLUTION;						// in pixels per inch unit
			public short  BWMAP_THRESHOLD;					// 128 for monochrome
			public short  RESERVED1;						// not used

			public short  RESERVED2; 						// not used
			public short  RESERVED3;						// not used
			public short  RESERVED4; 						// not used

			public int    VERSION;						// version

			public byte[] RESERVED;							// pad header to 512 bytes

		}// struct 
	}
} // namespace A

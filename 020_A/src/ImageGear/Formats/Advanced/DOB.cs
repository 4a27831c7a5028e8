/*
 * Reads and writes a big-endian raster format whose header is 25 unsigned 32-bit values. The
 * header may be followed by a color map of 12-byte entries, then rows of pixels stored as a
 * bitmap, plane by plane, or packed. On load, JP checks the leading fields, RP parses the header
 * through DobHeader.Read and can copy every field into a metadata tree, UP sizes the page and
 * picks a loader delegate by pixmap format and depth, and TP runs that delegate. On save, EQ gets
 * a conversion to 1, 4 or 8-bit indexed or 24-bit RGB through GQ, PrepareHeader fills and writes
 * the header and color map, and WriteRaster runs the writer delegate PrepareHeader chose. One
 * DobHeader instance carries the parsed fields, palette and chosen delegate between these calls,
 * so they must run in that order on the same header.
 */
using System;
using System.IO;
using System.Collections;
using System.Drawing;

using ImageGear.Core;
using ImageGear.Formats;


namespace ImageGear.Formats.Advanced
{
    /// <summary>
    /// The public overrides (GQ, UP, JP, RP, PP, WO, EQ, TP) are the entry points; the private
    /// helpers below are reached from them or from the constructor.
    /// </summary>
    internal class DOB : LY
    {
        #region Constants and Enums

        /// <summary>
        /// Only version 7 headers are parsed; version 6 passes the JP signature check but
        /// DobHeader.Read sends it to its error branch.
        /// </summary>
        private const UInt32 DOB_OLD_FILE_VERSION    = 6;
        private const UInt32 DOB_MODERN_FILE_VERSION = 7;
        /// <summary>
        /// Byte length of the fixed header: HeaderSize, Version and 23 field values, 25 four-byte
        /// values in all; any larger HeaderSize found on load is skipped before the color map is
        /// read.
        /// </summary>
        private const UInt32 DOB_MODERN_HEADER_SIZE  = 100;

        /// <summary>
        /// Metadata tags numbered 1 to 25 in the same order the header values are stored in the
        /// file; RP creates one leaf per tag and ApplyMetadata reads six of them back.
        /// </summary>
        private const Int32 MDOBTAG_HEADER_SIZE = 1;
        private const Int32 MDOBTAG_FILE_VERSION = 2;
        private const Int32 MDOBTAG_PIXMAP_FORMAT = 3;
        private const Int32 MDOBTAG_PIXMAP_DEPTH = 4;
        private const Int32 MDOBTAG_PIXMAP_WIDTH = 5;
        private const Int32 MDOBTAG_PIXMAP_HEIGHT = 6;
        private const Int32 MDOBTAG_X_OFFSET = 7;
        private const Int32 MDOBTAG_BYTE_ORDER = 8;
        private const Int32 MDOBTAG_BITMAP_UNIT = 9;
        private const Int32 MDOBTAG_BITMAP_BIT_ORDER = 10;
        private const Int32 MDOBTAG_BITMAP_PAD = 11;
        private const Int32 MDOBTAG_BITS_PER_PIXEL = 12;
        private const Int32 MDOBTAG_BYTES_PER_LINE = 13;
        private const Int32 MDOBTAG_VISUAL_CLASS = 14;
        private const Int32 MDOBTAG_RED_MASK = 15;
        private const Int32 MDOBTAG_GREEN_MASK = 16;
        private const Int32 MDOBTAG_BLUE_MASK = 17;
        private const Int32 MDOBTAG_BITS_PER_RGB = 18;
        private const Int32 MDOBTAG_COLORMAP_ENTRIES = 19;
        private const Int32 MDOBTAG_COLOR_COUNT = 20;
        private const Int32 MDOBTAG_WINDOW_WIDTH = 21;
        private const Int32 MDOBTAG_WINDOW_HEIGHT = 22;
        private const Int32 MDOBTAG_WINDOW_X = 23;
        private const Int32 MDOBTAG_WINDOW_Y = 24;
        private const Int32 MDOBTAG_WINDOW_BORDER_WIDTH = 25;

        /// <summary>
        /// PixmapFormat values: 0 is a single-bit bitmap, 1 stores each bit plane as its own block
        /// of rows, 2 stores whole pixels packed in each row.
        /// </summary>
        private const int DOB_XY_BITMAP = 0;
        private const int DOB_XY_PIXMAP = 1;
        private const int DOB_Z_PIXMAP  = 2;

        /// <summary>
        /// Used for both ByteOrder and BitmapBitOrder; the loaders treat any value other than 1 as
        /// needing a byte swap or a bit reversal.
        /// </summary>
        private const int DOB_LSB_FIRST = 0;
        private const int DOB_MSB_FIRST = 1;

        /// <summary>
        /// LoadRgbRaster uses channel masks only when VisualClass is greater than 3, and
        /// PrepareHeader writes 2 for indexed output and 5 for RGB.
        /// </summary>
        private const int DOB_VISUAL_STATIC_COLOR = 2;
        private const int DOB_VISUAL_PSEUDO_COLOR = 3;
        private const int DOB_VISUAL_DIRECT_COLOR = 5;

        /// <summary>
        /// One identifier reused as the format enum, the metadata format enum, the metadata tree
        /// tag and the format argument of every error raised here.
        /// </summary>
        private const Int32 XWD_FORMAT_ID = 41;
        private const ImGearFormats XWD_FORMAT = (ImGearFormats)XWD_FORMAT_ID;
        private const ImGearMetadataFormats XWD_METADATA_FORMAT = (ImGearMetadataFormats)XWD_FORMAT_ID;
        /// <summary>
        /// Every metadata leaf is typed as UInt32; ApplyMetadata depends on this when it reads leaf
        /// data back.
        /// </summary>
        private const ImGearNativeDataTypes XWD_METADATA_TYPE = ImGearNativeDataTypes.UINT32;
        private const ImGearCompressions XWD_COMPRESSION = ImGearCompressions.NONE;

        private const ImGearColorSpaceIDs COLOR_SPACE_RGB     = ImGearColorSpaceIDs.RGB;
        private const ImGearColorSpaceIDs COLOR_SPACE_I       = ImGearColorSpaceIDs.I;
        /// <summary>
        /// Color space UP starts from and keeps when the header's version or pixmap format matches
        /// none of its cases.
        /// </summary>
        private const ImGearColorSpaceIDs COLOR_SPACE_UNKNOWN = (ImGearColorSpaceIDs)1024;

        private const ImGearErrorCodes ERROR_BAD_SIGNATURE    = (ImGearErrorCodes)2;
        private const ImGearErrorCodes ERROR_PALETTE_REQUIRED = (ImGearErrorCodes)3;
        private const ImGearErrorCodes ERROR_BAD_PARAMETER    = (ImGearErrorCodes)10;
        private const ImGearErrorCodes ERROR_FILE_READ        = (ImGearErrorCodes)18;
        private const ImGearErrorCodes ERROR_CANNOT_CONVERT   = (ImGearErrorCodes)21;

        #endregion

        #region Structures

        /// <summary>
        /// Per-image state shared by load and save: the raw header values, the palette read into CL
        /// and the raster delegate chosen for this image. One instance must flow from RP through UP
        /// to TP, or from PrepareHeader to WriteRaster.
        /// </summary>
        private class DobHeader : IY
        {
            /// <summary>
            /// Resolution starts as 0/1 on both axes with default units, and nothing in this file
            /// changes it, so UP hands that resolution to every page it builds.
            /// </summary>
            public ImGearResolution Resolution = default(ImGearResolution);

            public UInt32 HeaderSize;
            public UInt32 Version;
            public HeaderFields Fields;
            public LoadRasterHandler LoadRaster;
            public SaveRasterHandler SaveRaster;

            public DobHeader(): base()
            {
                this.Resolution.Units = default(ImGearResolutionUnits);
                this.Resolution.XNumerator = this.Resolution.YNumerator = 0;
                this.Resolution.XDenominator = this.Resolution.YDenominator = 1;
            }

            /// <summary>
            /// Writes ColorCount color map entries from the conversion palette. Each entry holds
            /// the index as Pixel, each 8-bit component widened into the high byte of 16 bits (0xAB
            /// becomes 0xAB00), Flags 7 and a zero pad byte. Nothing is written when the palette is
            /// empty, and the field order matches what Read consumes.
            /// </summary>
            void WriteColorMap( YDB stream, XY convInfo, ImGearRasterPage page )
            {
                ImGearRGBQuad[] rgbPalette = convInfo.B.B;
                if ( rgbPalette.Length > 0 )
                {
                    ColorMapEntry dobPaletteEntry;

                    dobPaletteEntry.Flags = 7;
                    dobPaletteEntry.Pad = 0;
                    // ColorCount comes from PrepareHeader (2, 16 or 256), so the palette must hold
                    // at least that many entries.
                    for ( int i = 0; i < Fields.ColorCount; i++ )
                    {
                        dobPaletteEntry.Pixel = Convert.ToUInt32( i );
                        dobPaletteEntry.Red   = (UInt16)( rgbPalette[i].Red   << 8 );
                        dobPaletteEntry.Green = (UInt16)( rgbPalette[i].Green << 8 );
                        dobPaletteEntry.Blue  = (UInt16)( rgbPalette[i].Blue  << 8 );
                        
                        stream.IB( dobPaletteEntry.Pixel );
                        stream.IB( dobPaletteEntry.Red );
                        stream.IB( dobPaletteEntry.Green );
                        stream.IB( dobPaletteEntry.Blue );
                        stream.IB( dobPaletteEntry.Flags );
                        stream.IB( dobPaletteEntry.Pad );
                    }
                }
            }

            /// <summary>
            /// Writes the 25 header values in the same order Read consumes them, pads, then appends
            /// the color map for indexed output. PrepareHeader calls it once every field is final,
            /// and the stream must be at the start of the file.
            /// </summary>
            public void Write( YDB stream, XY convInfo, ImGearRasterPage page )
            {
                stream.IB(          HeaderSize               );

                // Header part                     
                stream.IB(          Version                  );
                stream.IB(          Fields.PixmapFormat      );
                stream.IB(          Fields.PixmapDepth       );
                stream.IB(          Fields.PixmapWidth       );
                stream.IB(          Fields.PixmapHeight      );
                stream.IB(          Fields.XOffset           );
                stream.IB(          Fields.ByteOrder         );
                stream.IB(          Fields.BitmapUnit        );
                stream.IB(          Fields.BitmapBitOrder    );
                stream.IB(          Fields.BitmapPad         );
                stream.IB(          Fields.BitsPerPixel      );
                stream.IB(          Fields.BytesPerLine      );
                stream.IB(          Fields.VisualClass       );
                stream.IB(          Fields.RedMask           );
                stream.IB(          Fields.GreenMask         );
                stream.IB(          Fields.BlueMask          );
                stream.IB(          Fields.BitsPerRgb        );
                stream.IB(          Fields.ColormapEntries   );
                stream.IB(          Fields.ColorCount        );
                stream.IB(          Fields.WindowWidth       );
                stream.IB(          Fields.WindowHeight      );
                stream.IB(          Fields.WindowX           );
                stream.IB(          Fields.WindowY           );
                stream.IB(          Fields.WindowBorderWidth );
            
                // Filling the rest of the header with "0"
                byte bFillWith = 0;
                // Pads with zero bytes until the stream position reaches HeaderSize, counting from
                // position 0; if each value takes four bytes, the 25 values already reach 100 and
                // the loop writes nothing.
                while ( stream.GB < HeaderSize )
                {
                    stream.IB( bFillWith );
                }
                // Only indexed output carries a color map; RGB output sets ColorCount to 0 and its
                // pixels follow the header directly.
                if ( convInfo.A.Value == COLOR_SPACE_I )
                {
                    WriteColorMap( stream, convInfo, page );
                }
            }

            /// <summary>
            /// Parses a version 7 header from the current stream position, which must be the start
            /// of the header, then reads the color map into CL. Any other version raises a
            /// bad-signature error.
            /// </summary>
            public void Read( YDB stream )
            {
                // Switches the stream to big-endian before the first read, because every value in
                // this format is stored most significant byte first.
                stream.BC = DBB.BigEndian;
                // Header part
                HeaderSize        = (UInt32)stream.FC();
                Version           = (UInt32)stream.FC();
                switch( Version )
                {
                case DOB_MODERN_FILE_VERSION:
                    {
                        Fields.PixmapFormat      = (UInt32)stream.FC();
                        Fields.PixmapDepth       = (UInt32)stream.FC();
                        Fields.PixmapWidth       = (UInt32)stream.FC();
                        Fields.PixmapHeight      = (UInt32)stream.FC();
                        Fields.XOffset           = (UInt32)stream.FC();
                        Fields.ByteOrder         = (UInt32)stream.FC();
                        Fields.BitmapUnit        = (UInt32)stream.FC();
                        Fields.BitmapBitOrder    = (UInt32)stream.FC();
                        Fields.BitmapPad         = (UInt32)stream.FC();
                        Fields.BitsPerPixel      = (UInt32)stream.FC();
                        Fields.BytesPerLine      = (UInt32)stream.FC();
                        Fields.VisualClass       = (UInt32)stream.FC();
                        Fields.RedMask           = (UInt32)stream.FC();
                        Fields.GreenMask         = (UInt32)stream.FC();
                        Fields.BlueMask          = (UInt32)stream.FC();
                        Fields.BitsPerRgb        = (UInt32)stream.FC();
                        Fields.ColormapEntries   = (UInt32)stream.FC();
                        Fields.ColorCount        = (UInt32)stream.FC();
                        Fields.WindowWidth       = (UInt32)stream.FC();
                        Fields.WindowHeight      = (UInt32)stream.FC();
                        Fields.WindowX           = (UInt32)stream.FC();
                        Fields.WindowY           = (UInt32)stream.FC();
                        Fields.WindowBorderWidth = (UInt32)stream.FC();

                        // BytesPerLine is later cast to int for buffer sizes and seeks, so values
                        // above Int32.MaxValue are rejected here.
                        if ( Fields.BytesPerLine > Int32.MaxValue )
                        {
                            ImGearException.ThrowError( ERROR_BAD_PARAMETER, POB.B(12672), XWD_FORMAT_ID, (Int32)Fields.BytesPerLine );
                        }

                        // Caps the palette at 256 entries before CL is allocated from ColorCount.
                        if ( Fields.ColorCount > 256 )
                        {
                            ImGearException.ThrowError( ERROR_BAD_PARAMETER, POB.B(13279), XWD_FORMAT_ID, (Int32)Fields.ColorCount );
                        }

                        // Skips header bytes beyond the fixed 100 (a HeaderSize of 120 skips 20),
                        // so the color map is read from where the declared header ends.
                        Int64 refAddress = stream.OB( HeaderSize - DOB_MODERN_HEADER_SIZE, UDB.Current );

                        CL = new ImGearRGBQuad[Fields.ColorCount];
                        ColorMapEntry colorMapEntry;
                        // Each entry is read as a UInt32, three UInt16 values and two bytes.
                        // Entries fill CL in file order at index i, keeping only the high byte of
                        // each 16-bit component, so 0xABCD becomes 0xAB.
                        for ( int i = 0; i < Fields.ColorCount; i++ )
                        {
                            colorMapEntry.Pixel           = (UInt32)stream.FC();
                            colorMapEntry.Red             = (UInt16)stream.DC();
                            colorMapEntry.Green           = (UInt16)stream.DC();
                            colorMapEntry.Blue            = (UInt16)stream.DC();
                            colorMapEntry.Flags           =         stream.LB();
                            colorMapEntry.Pad             =         stream.LB();

                            CL[i].Red   = (Byte)(colorMapEntry.Red >> 8);
                            CL[i].Green = (Byte)(colorMapEntry.Green >> 8);
                            CL[i].Blue  = (Byte)(colorMapEntry.Blue >> 8);
                        }
                        break;
                    }

                default:
                    {
                        ImGearException.ThrowError( ERROR_BAD_SIGNATURE, POB.B(13332), XWD_FORMAT_ID, (Int32)Version );
                        break;
                    }
                }
            }

            /// <summary>
            /// Reports no compression for every image of this format.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return XWD_COMPRESSION;
                }
            }
        }

        /// <summary>
        /// Adds no options of its own to BY; PP returns null rather than an instance.
        /// </summary>
        private class DobLoadOptions : BY
        {
            public DobLoadOptions()
            {
            }
        }

        /// <summary>
        /// Loader signature stored in DobHeader.LoadRaster by UP and called by TP to fill the page
        /// rows from the stream.
        /// </summary>
        private delegate void LoadRasterHandler( YDB stream, ImGearRasterPage page, DobHeader hdr );

        /// <summary>
        /// Writer signature stored in DobHeader.SaveRaster by PrepareHeader and called by
        /// WriteRaster.
        /// </summary>
        private delegate void SaveRasterHandler( DobHeader hdr, ImGearRasterPage page, YDB stream, XY convInfo );
        
        /// <summary>
        /// The 23 header values that follow HeaderSize and Version, in file order. Read, Write and
        /// RP walk them in this sequence, and JP reads the first eight.
        /// </summary>
        public struct HeaderFields
        {
            public UInt32     PixmapFormat;
            public UInt32     PixmapDepth;
            public UInt32     PixmapWidth;
            public UInt32     PixmapHeight;
            public UInt32     XOffset;
            public UInt32     ByteOrder;
            public UInt32     BitmapUnit;
            public UInt32     BitmapBitOrder;
            public UInt32     BitmapPad;
            public UInt32     BitsPerPixel;
            public UInt32     BytesPerLine;
            public UInt32     VisualClass;
            public UInt32     RedMask;
            public UInt32     GreenMask;
            public UInt32     BlueMask;
            public UInt32     BitsPerRgb;
            public UInt32     ColormapEntries;
            public UInt32     ColorCount;
            public UInt32     WindowWidth;
            public UInt32     WindowHeight;
            public UInt32     WindowX;
            public UInt32     WindowY;
            public UInt32     WindowBorderWidth;
        }
        
        /// <summary>
        /// One color map entry as laid out on disk: 4 + 2 + 2 + 2 + 1 + 1 = 12 bytes.
        /// </summary>
        public struct ColorMapEntry
        {
            public UInt32       Pixel;  // Index
            public UInt16       Red;    // 16-bit Red  Color Component
            public UInt16       Green;  // 16-bit Green Color Component
            public UInt16       Blue;   // 16-bit Blue  Color Component
            public Byte         Flags;
            public Byte         Pad;
        }

        /// <summary>
        /// Describes how one channel is taken from a direct-color pixel: AND with Mask, shift right
        /// by RightShift to drop the mask's trailing zeros, then shift left by LeftShift to widen
        /// the channel to 8 bits.
        /// </summary>
        public struct ChannelShift
        {
            public Int32        Mask;
            public Int32        RightShift;
            public Int32        LeftShift;
        }

        /// <summary>
        /// Red, green and blue shifts, built once per image by CreateRgbConversion and reused for
        /// every row.
        /// </summary>
        public struct RgbConversion
        {
            public ChannelShift Red;
            public ChannelShift Green;
            public ChannelShift Blue;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Fills the plugin declaration; InitFormatSettings has an empty body.
        /// </summary>
        public DOB()
        {
            InitPluginDeclaration();
            InitFormatSettings();
        }

        #endregion

        /// <summary>
        /// Offers four target layouts to GZ.U (indexed at 1, 4 and 8 bits, RGB at 8 bits per
        /// channel), which returns the conversion for the page or null. When validating, an indexed
        /// result without a palette raises the palette-required error, because the writer must emit
        /// a color map from that palette.
        /// </summary>
        public override XY GQ( ImGearRasterPage page, BY loadOptions, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool validate )
        {
            ArrayList supportedFormats = new ArrayList();
            supportedFormats.Add( new EZ( COLOR_SPACE_I,   1, 0, null ) );
            supportedFormats.Add( new EZ( COLOR_SPACE_I,   4, 0, null ) );
            supportedFormats.Add( new EZ( COLOR_SPACE_I,   8, 0, null ) );
            supportedFormats.Add( new EZ( COLOR_SPACE_RGB, 8, 0, null ) );
            XY convInfo = GZ.U( page, supportedFormats, saveOptions, validate );
            if ( validate && convInfo != null )
            {
                if ( convInfo.A.Value == COLOR_SPACE_I && convInfo.B.B == null )
                {
                    ImGearException.ThrowError( ERROR_PALETTE_REQUIRED, POB.B(3987) );
                }
            }
            return convInfo;
        }

        #region Load

        /******************************
        *   Private Methods           *
        ******************************/
        private static int RoundUpToDWORD( int width, int bitsPerPixel )
        {
            // Bytes in a row of width pixels padded to a multiple of 32 bits. Width 10 at 1 bit
            // gives (10 + 31) & ~31 = 32 bits, which is 4 bytes; width 3 at 24 bits gives 96 bits,
            // which is 12 bytes.
            return ( ( width * bitsPerPixel + 31 ) & ~31 ) >> 3;
        }

        /// <summary>
        /// Mirrors the bit order of each byte in place over length bytes from offset: bit 7 swaps
        /// with 0, 6 with 1, and so on, so 0x03 becomes 0xC0. Bits pushed past bit 7 by the left
        /// shifts are dropped by the byte cast.
        /// </summary>
        private void ReverseBits( byte[] buffer, int offset, int length )
        {
            for ( int i = 0; i < length; i++ )
            {
                byte value = buffer[offset + i];
                buffer[offset + i] = (byte)( ( value >> 7 ) | ( value << 7 ) | ( ( value >> 5 ) & 2 ) | ( ( value << 5 ) & 64 ) |
                                             ( ( value >> 3 ) & 4 ) | ( ( value << 3 ) & 32 ) | ( ( value >> 1 ) & 8 ) | ( ( value << 1 ) & 16 ) );
            }
        }

        /// <summary>
        /// Reads one stride of bytes per row and mirrors the bits when the file is not most
        /// significant bit first. It then expands the row with JDB.R into lineMSB2LSB and stores
        /// JDB.P's result as row i of the bitonal DIB.
        /// </summary>
        private void LoadBitonalRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )
        {
            NBB bitonal_dib = (NBB)page.DIB;

            int stride = (int)hdr.Fields.BytesPerLine;
            // Sized to the larger of the file stride and the 32-bit padded row, so the buffer
            // holds either a full file row or a full padded row of Width bits.
            byte[] line = new byte[Math.Max( stride, RoundUpToDWORD(bitonal_dib.Width, 1) )];
            int[] lineMSB2LSB = JDB.O( bitonal_dib.Width );

            try
            {
                for ( int i = 0; i < bitonal_dib.Height; i++ )
                {
                    stream.MB( line, 0, stride );
                    if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST )
                    {
                        ReverseBits( line, 0, stride );
                    }
                    JDB.R( line, 0, lineMSB2LSB, bitonal_dib.Width );
                    bitonal_dib.D[i] = JDB.P( lineMSB2LSB );
                }
            }
            catch ( System.IO.EndOfStreamException )
            {
                // A short file ends loading with a warning instead of an exception; rows not yet
                // read stay as they were.
                ImGearWarning.D( ERROR_FILE_READ, POB.B(12607) );
            }
            finally
            {
                // Rewinds to the start of the stream whether or not the read finished.
                stream.OB( 0, UDB.Begin );
            }
        }

        /// <summary>
        /// Shifts right for a positive count and left for a negative one, so callers can move a bit
        /// either way with one signed distance: ShiftBits(0x80, 7) is 1, and ShiftBits(1, -3) is 8.
        /// </summary>
        private Int32 ShiftBits( Int32 value, Int32 shift )
        {
            Int32 tempVal;
            if ( shift < 0 )
            {
                tempVal = (Int32)( value <<  -shift );
            }
            else
            {
                tempVal = (Int32)( value >> shift );
            }
            return tempVal;
        }

        /// <summary>
        /// Reads an image stored as PixmapDepth planes: all rows of plane 0 come first, then plane
        /// 1, and so on, each stride bytes per row. For each image row it gathers that row from
        /// every plane, fixes byte and bit order, and rebuilds each pixel as a 4-bit value in its
        /// own byte, with plane 0 as the top bit.
        /// </summary>
        private void LoadPlanar4BitRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )   // 4bit
        {
            OBB grayscale_dib = (OBB)page.DIB;
            int stride = (int)hdr.Fields.BytesPerLine;
            int bitsPerComp = (int)hdr.Fields.PixmapDepth;

            if ( bitsPerComp > 8 )
            {
                ImGearException.ThrowError( ERROR_BAD_PARAMETER, POB.B(12672), XWD_FORMAT_ID, (int)bitsPerComp );
            }

            // Each plane gets its own slot of planeStride bytes in tempData, at least one padded
            // bit row, so the bit indexes for the full width stay within the slot.
            int planeStride = Math.Max( stride, RoundUpToDWORD( grayscale_dib.Width, 1 ) );
            byte[] tempData = new byte[planeStride*bitsPerComp];

            Int32 shift;
            // Position where pixel data begins, right after the color map; every plane seek is
            // measured from here because the loop jumps between planes.
            Int64 dataOffset = stream.GB;

            try
            {
                for ( int i = 0; i < grayscale_dib.Height; i++ )
                {
                    for ( int j = 0; j < bitsPerComp; j++ )
                    {
                        // Row i of plane j sits at dataOffset + i*stride + j*stride*Height; with
                        // stride 4 and Height 10, row 2 of plane 1 is 8 + 40 = 48 bytes past
                        // dataOffset.
                        Int64 foo = stream.OB( dataOffset +i*stride+j*stride*grayscale_dib.Height, UDB.Begin );
                        stream.MB( tempData, j*planeStride, stride );
                    }
                    // Byte swapping follows BitsPerPixel, so SwapBytes changes data only when that
                    // is 16 or 32.
                    if( hdr.Fields.ByteOrder != DOB_MSB_FIRST )
                    {
                        for( int j = 0; j < bitsPerComp; j++ )
                        {
                            SwapBytes( hdr.Fields.BitsPerPixel, tempData, j*planeStride, stride );
                        }
                    }
                    if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST )
                    {
                        for( int j = 0; j < bitsPerComp; j++ )
                        {
                            ReverseBits( tempData, j*planeStride, stride );
                        }
                    }

                    ImGearArrayRef quad = grayscale_dib.GetRaster(i);
                    byte[] lineDst = (Byte[])quad.Content;
                    int offset = quad.Offset;

                    Int32 tempVal;
                    int bitNum = 0;
                    int tmpIdx = 0;
                    // Two pixels per pass: the first uses bit shift of byte bitNum in every plane,
                    // the second uses bit shift-1. shift steps through 7, 5, 3 and 1, then moves
                    // on to the next byte.
                    shift = 7;
                    for(int j = 0; j < grayscale_dib.Width; j+=2)
                    {
                        tempVal = 0;
                        tmpIdx = 0;
                        for( int k = 0; k < bitsPerComp; k++ )
                        {
                            // For plane k, the first pixel's bit moves to bit 7-k and the later
                            // shift right by 4 drops it to bit 3-k; the second pixel's bit at
                            // shift-1 moves right by shift-4+k, also landing at bit 3-k. With
                            // shift 7 and k 0, plane 0 goes from bit 7 to bit 3 for the first
                            // pixel and from bit 6 to bit 3 for the second.
                            tempVal |= ShiftBits( tempData[planeStride*k+bitNum]&(1<<shift), shift-7+k );
                            tmpIdx  |= ShiftBits( tempData[planeStride*k+bitNum]&(1<<(shift-1)), shift-4+k );
                        }
                        lineDst[offset++] = (Byte)(tempVal>>4);
                        lineDst[offset++] = (Byte)(tmpIdx);
                        
                        if ( shift > 1 )
                        {
                            shift -= 2;
                        }
                        else
                        {
                            shift = 7;
                            bitNum++;
                        }
                    }
                }
            }
            catch ( System.IO.EndOfStreamException )
            {
                ImGearWarning.D( ERROR_FILE_READ, POB.B(12607) );
            }
            finally
            {
                stream.OB( 0, UDB.Begin );
            }
        }

        /// <summary>
        /// Reads stride bytes per row, mirrors the bits when needed, and passes the row with the
        /// image width to JDB.EB to fill row i. An EndOfStreamException here reaches the caller.
        /// </summary>
        private void LoadPacked4BitRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )   // 4bit
        {
            OBB grayscale_dib = (OBB)page.DIB;
            int stride = (int)hdr.Fields.BytesPerLine;
            
            byte[] line = new byte[Math.Max( stride, RoundUpToDWORD( grayscale_dib.Width, 4 ) )];

            int strideLen = RoundUpToDWORD( grayscale_dib.Width, 8 );
            for ( int i = 0; i < grayscale_dib.Height; i++ )
            {
                stream.MB( line, 0, stride );
                if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST )
                {
                    ReverseBits( line, 0, stride );
                }
                ImGearArrayRef quad = grayscale_dib.GetRaster(i);
                JDB.EB( line, 0, (byte[])(quad.Content), quad.Offset, grayscale_dib.Width );
            }
        }

        /// <summary>
        /// Uses the same plane layout and seeking as LoadPlanar4BitRaster, but rebuilds one 8-bit
        /// value per pixel, one bit per plane, with plane 0 as the most significant bit.
        /// </summary>
        private void LoadPlanar8BitRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )   // 8bit
        {
            OBB grayscale_dib = (OBB)page.DIB;
            int stride = (int)hdr.Fields.BytesPerLine;
            int bitsPerComp = (int)hdr.Fields.PixmapDepth;

            if ( bitsPerComp > 8 )
            {
                ImGearException.ThrowError( ERROR_BAD_PARAMETER, POB.B(12672), XWD_FORMAT_ID, (int)bitsPerComp );
            }

            int planeStride = Math.Max( stride, RoundUpToDWORD( grayscale_dib.Width, 1 ) );
            byte[] tempData = new byte[planeStride*bitsPerComp];

            Int32 shift;

            Int64 dataOffset = stream.GB;

            try
            {
                for ( int i = 0; i < grayscale_dib.Height; i++ )
                {
                    for( int j = 0; j < bitsPerComp; j++ )
                    {
                        Int64 foo = stream.OB( dataOffset+i*stride+j*stride*grayscale_dib.Height, UDB.Begin );
                        stream.MB( tempData, j*planeStride, stride );
                    }
                    if( hdr.Fields.ByteOrder != DOB_MSB_FIRST )
                    {
                        for( int j = 0; j < bitsPerComp; j++ )
                        {
                            SwapBytes( hdr.Fields.BitsPerPixel, tempData, j*planeStride, stride );
                        }
                    }
                    if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST )
                    {
                        for( int j =0; j < bitsPerComp; j++ )
                        {
                            ReverseBits( tempData, j*planeStride, stride );
                        }
                    }
                    // now let's sort bits in correct order and 
                    // write unpacked data to the buffer

                    ImGearArrayRef quad = grayscale_dib.GetRaster(i);
                    byte[] lineDst  = (Byte[])quad.Content;
                    int offset = quad.Offset;

                    int bitNum = 0;
                    shift = 7;
                    Int32 tempVal;
                    for(int j = 0; j < grayscale_dib.Width; j++)
                    {
                        tempVal = 0;
                        for( int k = 0; k < bitsPerComp; k++ )
                        {
                            // Moves plane k's bit from position shift to position bitsPerComp-1-k.
                            // With 8 planes and shift 7, plane 0 stays at bit 7 and plane 7 drops
                            // to bit 0; for the next pixel (shift 6), plane 0 moves left by one to
                            // bit 7.
                            tempVal |= ShiftBits( tempData[planeStride*k+bitNum]&(1<<shift), shift-(bitsPerComp-1-k) );
                        }

                        lineDst[offset++] = (Byte)(tempVal);
                        // Eight pixels use one byte of each plane; after bit 0, the next pixel
                        // starts at bit 7 of the next byte.
                        if ( shift > 0 )
                        {
                            shift--;
                        }
                        else
                        {
                            shift = 7;
                            bitNum++;
                        }
                    }
                }
            }
            catch ( System.IO.EndOfStreamException )
            {
                ImGearWarning.D( ERROR_FILE_READ, POB.B(12607) );
            }
            finally
            {
                stream.OB( 0, UDB.Begin );
            }
        }

        /// <summary>
        /// Counts the mask's trailing zeros into RightShift, finds the bit just past its top set
        /// bit, and sets LeftShift to 8 minus the channel width. For 0x00FF0000: RightShift 16, top
        /// at 24, width 8, LeftShift 0. For 0xF800: RightShift 11, width 5, LeftShift 3, so 31
        /// becomes 248. A zero mask would never leave the first loop, which is why
        /// CreateRgbConversion calls this only for non-zero masks.
        /// </summary>
        private void ComputeChannelShift( ref ChannelShift channelInfo, UInt32 mask )
        {
            channelInfo.RightShift = 0;
            while ( (mask >> channelInfo.RightShift) % 2 == 0 )
            {
                channelInfo.RightShift++;
            }
            channelInfo.LeftShift = channelInfo.RightShift;
            while ( (mask >> channelInfo.LeftShift) != 0 && channelInfo.LeftShift < 32 )
            {
                channelInfo.LeftShift++;
            }
            channelInfo.LeftShift = 8 - (channelInfo.LeftShift - channelInfo.RightShift);
        }

        /// <summary>
        /// Builds shifts only for channels whose mask is non-zero; a zero mask leaves Mask and both
        /// shifts at 0, so that channel converts to 0.
        /// </summary>
        private RgbConversion CreateRgbConversion( DobHeader hdr )
        {
            RgbConversion convInfo;

            convInfo.Red.LeftShift = convInfo.Green.LeftShift = convInfo.Blue.LeftShift = convInfo.Red.RightShift = convInfo.Green.RightShift = convInfo.Blue.RightShift = convInfo.Red.Mask = convInfo.Green.Mask = convInfo.Blue.Mask = 0;

            if ( hdr.Fields.RedMask != 0 )
            {
                convInfo.Red.Mask = (Int32)hdr.Fields.RedMask;
                ComputeChannelShift( ref convInfo.Red, hdr.Fields.RedMask );
            }
            if ( hdr.Fields.GreenMask != 0 )
            {
                convInfo.Green.Mask = (Int32)hdr.Fields.GreenMask;
                ComputeChannelShift( ref convInfo.Green, hdr.Fields.GreenMask );
            }
            if ( hdr.Fields.BlueMask != 0 )
            {
                convInfo.Blue.Mask = (Int32)hdr.Fields.BlueMask;
                ComputeChannelShift( ref convInfo.Blue, hdr.Fields.BlueMask );
            }
            return convInfo;
        }

        /// <summary>
        /// Copies each file row into the page row, min(stride, Width) bytes with one byte per
        /// pixel, so padding at the end of a stride is dropped. Bits are mirrored only when
        /// BitsPerPixel is below 8.
        /// </summary>
        private void LoadPacked8BitRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )   // 8bit
        {
            OBB bitonal_dib = (OBB)page.DIB;
            int stride = (int)hdr.Fields.BytesPerLine;
            
            byte[] line = new byte[stride];
            int rowLength = Math.Min( stride, bitonal_dib.Width );
            int strideLen = RoundUpToDWORD( bitonal_dib.Width, 8);
            for ( int i = 0; i < bitonal_dib.Height; i++ )
            {
                ImGearArrayRef quad = bitonal_dib.GetRaster(i);
                stream.MB( line, 0, stride );
                if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST && hdr.Fields.BitsPerPixel < 8 )
                {
                    ReverseBits( line, 0, stride );
                }
                Array.Copy( line, 0, (Byte[])quad.Content, quad.Offset, rowLength );
            }
        }

        /// <summary>
        /// Reverses byte order in place within each pixel. For 16 bits it swaps each pair (AA BB
        /// becomes BB AA); for 32 bits it reverses each group of four (11 22 33 44 becomes 44 33 22
        /// 11). Any other depth leaves the data unchanged, and a trailing partial pair or group is
        /// left as it is.
        /// </summary>
        private void SwapBytes( UInt32 bitsPerPixel, Byte[] cache, Int32 offset, Int32 length )
        {
            switch ( bitsPerPixel )
            {
            case 16: 
                for ( int i = 0; i < (length/2); i++ )
                {
                    Byte foo = cache[offset + i*2];
                    cache[offset + i*2    ] = cache[offset + i*2 + 1];
                    cache[offset + i*2 + 1] = foo;
                }
                break;

            case 32: 
                for ( int i = 0; i + 3 < length; i+=4 )
                {
                    Byte foo = cache[offset + i];
                    cache[offset + i    ] = cache[offset + i + 3];
                    cache[offset + i + 3] = foo;
                    foo = cache[offset + i + 1];
                    cache[offset + i + 1] = cache[offset + i + 2];
                    cache[offset + i + 2] = foo;
                }
                break;

            default:
                break;
            }
        }

        /// <summary>
        /// Assembles each pixel most significant byte first from the cache (two bytes for 16 bits,
        /// four for 24 or 32) and writes three bytes, red, green and blue, each computed as (pixel
        /// &amp; Mask) &gt;&gt; RightShift &lt;&lt; LeftShift. With masks 0xFF0000, 0xFF00 and
        /// 0xFF, the bytes 00 12 34 56 give 12, 34 and 56.
        /// </summary>
        private void ConvertToRgb( RgbConversion convInfo, UInt32 bitsPerPixel, byte[] cache, Int32 offset, Int32 length, byte[] imageBuffer, int imageOffset )
        {
            switch ( bitsPerPixel )
            {
            case 16: 
                {
                    UInt16 val = 0;
                    for ( int i = 0; i < length/2; i++ )
                    {
                        val = (UInt16)( ( cache[offset + 2*i] << 8 ) + cache[offset + 2*i+1] );
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Red.Mask   ) >> convInfo.Red.RightShift   << convInfo.Red.LeftShift   );
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Green.Mask ) >> convInfo.Green.RightShift << convInfo.Green.LeftShift );
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Blue.Mask  ) >> convInfo.Blue.RightShift  << convInfo.Blue.LeftShift  );
                    }
                    break;
                }
            case 24:
            case 32:
                {
                    UInt32 val = 0;
                    for ( int i = 0; i < length/4; i++ )
                    {
                        val = ( (UInt32)cache[offset + 4*i] << 24 ) + ( (UInt32)cache[offset + 4*i+1] << 16 ) + ( (UInt32)cache[offset + 4*i+2] << 8 ) + cache[offset + 4*i+3];
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Red.Mask   ) >> convInfo.Red.RightShift   << convInfo.Red.LeftShift   );
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Green.Mask ) >> convInfo.Green.RightShift << convInfo.Green.LeftShift );
                        imageBuffer[imageOffset++] = (byte)( ( val & convInfo.Blue.Mask  ) >> convInfo.Blue.RightShift  << convInfo.Blue.LeftShift  );
                    }
                    break;
                }

            default:
                break;
            }
        }

        /// <summary>
        /// Loads 24 or 32-bit pixel data into an RGB page row by row. Each row is read at the file
        /// stride and put into most significant byte first order, then either converted through the
        /// channel masks or copied as bytes that are already RGB.
        /// </summary>
        private void LoadRgbRaster( YDB stream, ImGearRasterPage page, DobHeader hdr )   // RGB: 24-32bit
        {
            OBB rgb_dib = (OBB)page.DIB;
            RgbConversion convInfo = CreateRgbConversion( hdr );
            int strideLen = RoundUpToDWORD( rgb_dib.Width, 8*3); 

            int stride = (int)hdr.Fields.BytesPerLine;
            byte[] line = new byte[stride];
            // Only 16-bit pixels take two bytes; 24 and 32-bit pixels both take four.
            // convertLength and copyLength are clipped to the file stride, so width 100 with
            // stride 300 converts 300/4 = 75 pixels.
            int pixelSize = hdr.Fields.BitsPerPixel == 16 ? 2 : 4;
            int convertLength = (int)Math.Min( (long)stride, (long)rgb_dib.Width * pixelSize );
            int copyLength = (int)Math.Min( (long)stride, (long)rgb_dib.Width * 3 );
          
            try
            {
                for ( int i = 0; i < rgb_dib.Height; i++ )
                {
                    ImGearArrayRef quad = rgb_dib.GetRaster(i);
                    stream.MB( line, 0, stride );

                    if( hdr.Fields.ByteOrder != DOB_MSB_FIRST )
                    {
                        SwapBytes( hdr.Fields.BitsPerPixel, line, 0, stride );
                    }

                    if ( hdr.Fields.BitmapBitOrder != DOB_MSB_FIRST && hdr.Fields.BitsPerPixel < 8 )
                    {
                        ReverseBits( line, 0, stride );
                    }

                    // Classes above 3, such as direct color 5, are decoded through the masks;
                    // classes 3 and below are copied as 3*Width bytes.
                    if ( hdr.Fields.VisualClass > DOB_VISUAL_PSEUDO_COLOR )
                    {
                        ConvertToRgb( convInfo, hdr.Fields.BitsPerPixel, line, 0, convertLength, (byte[])(quad.Content), quad.Offset );
                    }
                    else
                    {
                        Array.Copy( line, 0, (byte[])quad.Content, quad.Offset, copyLength );
                    }
                }
            }
            catch ( System.IO.EndOfStreamException )
            {
                ImGearWarning.D( ERROR_FILE_READ, POB.B(12607) );
            }
            finally
            {
                stream.OB( 0, UDB.Begin );
            }
        }

        /// <summary>
        /// Maps bits per pixel and pixmap format to a loader: 1 goes to bitonal, 4 and 8 go to
        /// planar for format 1 and packed otherwise, 24 and 32 go to RGB. Any other depth returns
        /// null, which UP turns into a bad-parameter error.
        /// </summary>
        private LoadRasterHandler SelectLoadRaster( UInt32 pixmapFormat, UInt32 bitsPerPixel )
        {
            LoadRasterHandler loadRasterData = null;

            switch( bitsPerPixel )
            {
            case 1:
                loadRasterData = LoadBitonalRaster; // bitonal
                break;

            case 4:
                if ( pixmapFormat == DOB_XY_PIXMAP )
                {
                    loadRasterData = LoadPlanar4BitRaster;
                }
                else
                {
                    loadRasterData = LoadPacked4BitRaster;
                }
                break;

            case 8:
                if ( pixmapFormat == DOB_XY_PIXMAP )
                {
                    loadRasterData = LoadPlanar8BitRaster;
                }
                else
                {
                    loadRasterData = LoadPacked8BitRaster;
                }
                break;

            case 24:
            case 32:
                loadRasterData = LoadRgbRaster; // RGB
                break;
            } // bitsPerPixel

            return loadRasterData;
        }

        #endregion

        /// <summary>
        /// Builds the empty page for a parsed header and records the loader that TP will call.
        /// Color space and sample depth follow PixmapDepth: 1 gives 1-bit indexed, up to 4 gives
        /// 4-bit, up to 8 gives 8-bit, and up to 32 gives 8 bits per channel RGB. Format 0 is 1-bit
        /// indexed whatever its depth.
        /// </summary>
        public override ImGearRasterPage UP( IY headerInfo )
        {
            DobHeader hdr = (DobHeader)headerInfo;

            int[] bitsPerSample = { 1 };
            ImGearColorSpace colorSpace = new ImGearColorSpace( COLOR_SPACE_UNKNOWN ); 

            // Only version 7 is handled; any other version leaves an unknown color space, a single
            // 1-bit sample and no loader, though Read in RP has already rejected such headers.
            switch ( hdr.Version )
            {
            case DOB_MODERN_FILE_VERSION:
                switch( hdr.Fields.PixmapFormat )
                {
                case DOB_XY_BITMAP:
                    hdr.LoadRaster = SelectLoadRaster( hdr.Fields.PixmapFormat, 1 );
                    colorSpace = new ImGearColorSpace( COLOR_SPACE_I );
                    bitsPerSample[0] = 1;
                    break;

                case DOB_XY_PIXMAP:
                case DOB_Z_PIXMAP:
                    hdr.LoadRaster = SelectLoadRaster( hdr.Fields.PixmapFormat, hdr.Fields.PixmapDepth );
                    // A depth with no loader, such as 16, stops here instead of reaching TP with a
                    // null delegate.
                    if ( hdr.LoadRaster == null )
                    {
                        ImGearException.ThrowError( ERROR_BAD_PARAMETER, POB.B(12672), XWD_FORMAT_ID, (Int32)hdr.Fields.PixmapDepth );
                    }
                    if ( hdr.Fields.PixmapDepth == 1 )
                    {
                        colorSpace = new ImGearColorSpace( COLOR_SPACE_I );
                        bitsPerSample[0] = 1;
                    }
                    else if ( hdr.Fields.PixmapDepth <=  4 )
                    {
                        colorSpace = new ImGearColorSpace( COLOR_SPACE_I );
                        bitsPerSample[0] = 4;
                    }
                    else if ( hdr.Fields.PixmapDepth <=  8 )
                    {
                        colorSpace = new ImGearColorSpace( COLOR_SPACE_I );
                        bitsPerSample[0] = 8;
                    }
                    else if ( hdr.Fields.PixmapDepth <= 32 )
                    {
                        colorSpace = new ImGearColorSpace( COLOR_SPACE_RGB );
                        bitsPerSample = new int[3];
                        bitsPerSample[0] = bitsPerSample[1] = bitsPerSample[2] = 8;
                    }
                    break;
                } // hdr.Fields.PixmapFormat
                break;
            } // hdr.Version
            // Width and height are cast from UInt32 to int, and the metadata tree RP stored in the
            // header is attached as the page's metadata child.
            ImGearRasterPage pageInfo = new ImGearRasterPage( (int)hdr.Fields.PixmapWidth, (int)hdr.Fields.PixmapHeight, colorSpace, bitsPerSample, false );
            pageInfo.DIB.ImageResolution = hdr.Resolution;
            pageInfo.Metadata.Child = hdr.AL;
            return pageInfo;
        }

        /// <summary>
        /// Checks whether the stream looks like this format by reading the leading values
        /// big-endian. At least 8 bytes are needed for HeaderSize and Version. Version 6 is
        /// accepted at once; version 7 is accepted only when pixmap format, byte order, bitmap unit
        /// and bit order all hold listed values. Any other version is rejected.
        /// </summary>
        public override bool JP( YDB stream )
        {
            Boolean signatureOk = false;
            // Header part
            if ( !stream.KB( 8 ) ) // should be at least 8 bytes
            {
                return signatureOk;
            }

            DobHeader dobHeader = new DobHeader();
            stream.BC = DBB.BigEndian;
            dobHeader.HeaderSize  = (UInt32)stream.FC();
            dobHeader.Version     = (UInt32)stream.FC();
            
            switch( dobHeader.Version )
            {
            case DOB_OLD_FILE_VERSION:
                signatureOk = true;
                break;

            case DOB_MODERN_FILE_VERSION:
                dobHeader.Fields.PixmapFormat    = (UInt32)stream.FC();
                dobHeader.Fields.PixmapDepth     = (UInt32)stream.FC();
                dobHeader.Fields.PixmapWidth     = (UInt32)stream.FC();
                dobHeader.Fields.PixmapHeight    = (UInt32)stream.FC();
                dobHeader.Fields.XOffset         = (UInt32)stream.FC();
                dobHeader.Fields.ByteOrder       = (UInt32)stream.FC();
                dobHeader.Fields.BitmapUnit      = (UInt32)stream.FC();
                dobHeader.Fields.BitmapBitOrder  = (UInt32)stream.FC();
        
                if( ( dobHeader.Fields.PixmapFormat == DOB_XY_BITMAP || 
                      dobHeader.Fields.PixmapFormat == DOB_XY_PIXMAP || 
                      dobHeader.Fields.PixmapFormat == DOB_Z_PIXMAP ) &&
                    ( dobHeader.Fields.ByteOrder == DOB_LSB_FIRST || dobHeader.Fields.ByteOrder == DOB_MSB_FIRST ) &&
                    ( dobHeader.Fields.BitmapUnit ==  8 || dobHeader.Fields.BitmapUnit  == 16 || dobHeader.Fields.BitmapUnit == 32 ) &&
                    ( dobHeader.Fields.BitmapBitOrder == DOB_LSB_FIRST || dobHeader.Fields.BitmapBitOrder == DOB_MSB_FIRST ) )
                {
                    signatureOk = true;
                }
                break;
            }
            return signatureOk;
        }

        /// <summary>
        /// Parses the header from the current stream position. When loadMetadata is set, it copies
        /// every header value into a metadata tree of 25 UInt32 leaves tagged 1 to 25 in file
        /// order. The X offset and window leaves get false as their last argument and the others
        /// get true; those six are the tags ApplyMetadata copies back when saving.
        /// </summary>
        public override IY RP( YDB stream, Int32 pageNum, Boolean loadMetadata, BY loadOptions )
        {
            DobHeader dobHeader = new DobHeader();
            dobHeader.Read( stream );
            if (loadMetadata)
            {
                dobHeader.AL = new ImGearMetadataTree( XWD_METADATA_FORMAT, XWD_FORMAT_ID );
            
                Int32 rootIndex  = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_HEADER_SIZE        , dobHeader.HeaderSize                , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex1 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_FILE_VERSION       , dobHeader.Version                   , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex2 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_PIXMAP_FORMAT      , dobHeader.Fields.PixmapFormat       , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_PIXMAP_DEPTH       , dobHeader.Fields.PixmapDepth        , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex3 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_PIXMAP_WIDTH       , dobHeader.Fields.PixmapWidth        , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex4 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_PIXMAP_HEIGHT      , dobHeader.Fields.PixmapHeight       , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_X_OFFSET           , dobHeader.Fields.XOffset            , XWD_METADATA_TYPE , false ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BYTE_ORDER         , dobHeader.Fields.ByteOrder          , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex5 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BITMAP_UNIT        , dobHeader.Fields.BitmapUnit         , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex6 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BITMAP_BIT_ORDER   , dobHeader.Fields.BitmapBitOrder     , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BITMAP_PAD         , dobHeader.Fields.BitmapPad          , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex7 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BITS_PER_PIXEL     , dobHeader.Fields.BitsPerPixel       , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex8 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BYTES_PER_LINE     , dobHeader.Fields.BytesPerLine       , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_VISUAL_CLASS       , dobHeader.Fields.VisualClass        , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_RED_MASK           , dobHeader.Fields.RedMask            , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex9 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_GREEN_MASK         , dobHeader.Fields.GreenMask          , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex10 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BLUE_MASK         , dobHeader.Fields.BlueMask           , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_BITS_PER_RGB       , dobHeader.Fields.BitsPerRgb         , XWD_METADATA_TYPE , true ) );
                Int32 rootIndex11 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_COLORMAP_ENTRIES  , dobHeader.Fields.ColormapEntries    , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_COLOR_COUNT        , dobHeader.Fields.ColorCount         , XWD_METADATA_TYPE , true ) );
                dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_WINDOW_WIDTH       , dobHeader.Fields.WindowWidth        , XWD_METADATA_TYPE , false ) );
                Int32 rootIndex12 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_WINDOW_HEIGHT     , dobHeader.Fields.WindowHeight       , XWD_METADATA_TYPE , false ) );
                Int32 rootIndex13 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_WINDOW_X          , dobHeader.Fields.WindowX            , XWD_METADATA_TYPE , false ) );
                Int32 rootIndex14 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_WINDOW_Y          , dobHeader.Fields.WindowY            , XWD_METADATA_TYPE , false ) );
                Int32 rootIndex15 = dobHeader.AL.Children.Add( new ImGearMetadataLeaf( XWD_METADATA_FORMAT, MDOBTAG_WINDOW_BORDER_WIDTH, dobHeader.Fields.WindowBorderWidth , XWD_METADATA_TYPE , false ) );
            }
            return dobHeader;
        }

        /// <summary>
        /// Supplies no load options object for this format.
        /// </summary>
        public override BY PP()
        {
            return null;
        }

        /// <summary>
        /// Returns 1 for any stream without reading from it.
        /// </summary>
        public override Int32 WO( YDB YA, BY loadOptions )
        {
            return 1;
        }

        #region Save
        /******************************
        *   Private Methods           *
        ******************************/

        private void PrepareHeader( DobHeader hdr, ImGearRasterPage page, YDB stream, XY convInfo )
        {
            // Fills every header field from the page and the conversion, lets saved metadata
            // override six of them, picks the writer, and writes the header and color map
            // big-endian, in the order Read and JP expect.
            stream.BC = DBB.BigEndian;

            // default writing: modern header
            hdr.HeaderSize = DOB_MODERN_HEADER_SIZE;
            hdr.Version = DOB_MODERN_FILE_VERSION;

            Int32 numberOfComponents = 0;

            // Sums the bits of each channel in the conversion: 1 for bitonal, 4 or 8 for indexed,
            // 8+8+8 = 24 for RGB.
            for ( int i = 0; i < convInfo.C.Length; i++ )
            {
                numberOfComponents += convInfo.C[i];
            }

            // One bit gives format 0. Fewer than 24 gives plane-by-plane format 1, where each
            // plane row holds one bit per pixel, so BytesPerLine is ceil(Width/8): width 10 gives
            // 2. A total of 24 or more gives packed format 2.
            if ( numberOfComponents == 1 )
            {
                hdr.Fields.PixmapFormat = DOB_XY_BITMAP;
                hdr.Fields.BytesPerLine = (UInt32)( ( page.DIB.Width + 7 )/8 );
            }
            else if ( numberOfComponents < 24 )
            {
                hdr.Fields.PixmapFormat = DOB_XY_PIXMAP;
                hdr.Fields.BytesPerLine = (UInt32)( ( page.DIB.Width + 7 )/8 );
            }
            else
            {
                hdr.Fields.PixmapFormat = DOB_Z_PIXMAP;
            }
            hdr.Fields.PixmapDepth = (UInt32)numberOfComponents;
            hdr.Fields.PixmapWidth = (UInt32)page.DIB.Width;
            hdr.Fields.PixmapHeight = (UInt32)page.DIB.Height;
            hdr.Fields.XOffset = 0;
            hdr.Fields.ByteOrder = DOB_MSB_FIRST;
            hdr.Fields.BitmapBitOrder = DOB_MSB_FIRST;
            hdr.Fields.BitsPerPixel = (UInt32)numberOfComponents;
            hdr.Fields.WindowWidth = (UInt32)page.DIB.Width;
            hdr.Fields.WindowHeight = (UInt32)page.DIB.Height;
            hdr.Fields.WindowX = 0;
            hdr.Fields.WindowY = 0;
            hdr.Fields.WindowBorderWidth = 0;

            switch ( numberOfComponents )
            {
            case 1:
                hdr.Fields.BitmapUnit = 8;
                hdr.Fields.BitmapPad = 8;
                // For example, width 10 gives (10 + 31) & ~31 = 32 bits, which is 4 bytes,
                // matching the padded row that SaveBitonalRaster builds.
                hdr.Fields.BytesPerLine = ( ( hdr.Fields.PixmapWidth + 31 ) & 0xFFFFFFE0 ) >> 3; // width of data line in bytes should be a multiple of 4 byte
                hdr.Fields.VisualClass = 0;
                hdr.Fields.RedMask = 0;
                hdr.Fields.GreenMask = 0;
                hdr.Fields.BlueMask = 0;
                hdr.Fields.BitsPerRgb = 0;
                // A bitonal file still gets a two-entry color map written from the palette.
                hdr.Fields.ColormapEntries = 2;
                hdr.Fields.ColorCount = 2;
                break;

            case 4:
                hdr.Fields.BitmapUnit = 8;
                hdr.Fields.BitmapPad = 8;
                if ( hdr.Fields.PixmapFormat == DOB_Z_PIXMAP )
                {
                    hdr.Fields.BytesPerLine = ( hdr.Fields.PixmapWidth + 1 ) / 2;
                }
                hdr.Fields.VisualClass = DOB_VISUAL_STATIC_COLOR;
                hdr.Fields.RedMask = 0;
                hdr.Fields.GreenMask = 0;
                hdr.Fields.BlueMask = 0;
                hdr.Fields.BitsPerRgb = 0;
                hdr.Fields.ColormapEntries = 16;
                hdr.Fields.ColorCount = hdr.Fields.ColormapEntries;
                break;

            case 8:
                hdr.Fields.BitmapUnit = 8;
                hdr.Fields.BitmapPad = 8;
                if ( hdr.Fields.PixmapFormat == DOB_Z_PIXMAP )
                {
                    hdr.Fields.BytesPerLine = hdr.Fields.PixmapWidth;
                }
                hdr.Fields.VisualClass = DOB_VISUAL_STATIC_COLOR;
                hdr.Fields.RedMask = 0;
                hdr.Fields.GreenMask = 0;
                hdr.Fields.BlueMask = 0;
                hdr.Fields.BitsPerRgb = 0;
                hdr.Fields.ColormapEntries = 256;
                hdr.Fields.ColorCount = hdr.Fields.ColormapEntries;
                break;

            // RGB is stored as 32-bit pixels, 0x00RRGGBB most significant byte first, four bytes
            // each, so BytesPerLine is Width*4. A ColorCount of 0 means no color map follows the
            // header.
            case 24:
                hdr.Fields.BitsPerPixel = 32;
                hdr.Fields.BitmapUnit = 32;
                hdr.Fields.BitmapPad = 32;
                hdr.Fields.BytesPerLine = hdr.Fields.PixmapWidth * 4;
                hdr.Fields.VisualClass = DOB_VISUAL_DIRECT_COLOR;
                hdr.Fields.RedMask = 0x00FF0000;
                hdr.Fields.GreenMask = 0x0000FF00;
                hdr.Fields.BlueMask = 0x000000FF;
                hdr.Fields.BitsPerRgb = 24;
                hdr.Fields.ColormapEntries = 256;
                hdr.Fields.ColorCount = 0;
                break;

            // Any other component total keeps only the shared values set above and gets a null
            // writer.
            default:
                break;
            } // numberOfComponents

            // Runs after the defaults so that metadata values win, and before Write so that they
            // reach the file.
            this.ApplyMetadata( hdr, page );
            hdr.SaveRaster = SelectSaveRaster( numberOfComponents, hdr.Fields.PixmapFormat );
            hdr.Write( stream, convInfo, page );
        }

        /// <summary>
        /// Maps the component total to a writer: 1 goes to bitonal, 4 and 8 go to packed for format
        /// 2 and planar otherwise, 24 goes to RGB; any other total returns null.
        /// </summary>
        private SaveRasterHandler SelectSaveRaster
            (
            Int32         numOfComps,
            UInt32        pixmapFormat
            )
        {
            SaveRasterHandler saveRasterData = null;

            switch ( numOfComps )
            {
            case 1:
                saveRasterData = SaveBitonalRaster;
                break;

            case 4:
                saveRasterData = pixmapFormat == DOB_Z_PIXMAP ? new SaveRasterHandler( SavePacked4BitRaster ) :  new SaveRasterHandler( SavePlanar4BitRaster ) ;
                break;

            case 8:
                saveRasterData = pixmapFormat == DOB_Z_PIXMAP ? new SaveRasterHandler( SavePacked8BitRaster ) :  new SaveRasterHandler( SavePlanar8BitRaster ) ;
                break;

            case 24:
                saveRasterData = new SaveRasterHandler( SaveRgbRaster );
                break;
            }

            return ( saveRasterData );
        }

        /// <summary>
        /// Copies six values, the X offset and the five window values, from a metadata tree whose
        /// format and tag match this format, so they survive a load-then-save round trip. Non-leaf
        /// children are skipped, the first leaf of another format or with non-UInt32 data stops the
        /// scan, and leaves with other tags are ignored.
        /// </summary>
        private void ApplyMetadata( DobHeader hdr, ImGearRasterPage page )
        {
            // A page without metadata, or whose child is not a tree, keeps the values
            // PrepareHeader set.
            ImGearMetadataNode metaData = ( page.Metadata != null ? page.Metadata.Child : (ImGearMetadataNode)null );
            if ( ( metaData != null ) && ( metaData is ImGearMetadataTree ) )
            {
                ImGearMetadataTree metaTree = (ImGearMetadataTree)metaData;

                if( metaTree.Format == XWD_METADATA_FORMAT && metaTree.Tag == XWD_FORMAT_ID )
                {
                    System.Collections.IList children = metaTree.Children;
                    foreach( ImGearMetadataNode nodeData in children )
                    {
                        if( nodeData is ImGearMetadataLeaf )
                        {
                            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)nodeData;

                            if( leaf.Format != XWD_METADATA_FORMAT ){ break; }
                            if( !( leaf.Data is UInt32 ) ) { break; }

                            switch( leaf.Tag )
                            {
                            case MDOBTAG_X_OFFSET :
                                {
                                    hdr.Fields.XOffset = (UInt32)(leaf.Data);
                                    break;
                                }
                            case MDOBTAG_WINDOW_WIDTH :
                                {
                                    hdr.Fields.WindowWidth = (UInt32)(leaf.Data);
                                    break;
                                }
                            case MDOBTAG_WINDOW_HEIGHT :
                                {
                                    hdr.Fields.WindowHeight = (UInt32)(leaf.Data);
                                    break;
                                }
                            case MDOBTAG_WINDOW_X :
                                {
                                    hdr.Fields.WindowX = (UInt32)(leaf.Data);
                                    break;
                                }
                            case MDOBTAG_WINDOW_Y :
                                {
                                    hdr.Fields.WindowY = (UInt32)(leaf.Data);
                                    break;
                                }
                            case MDOBTAG_WINDOW_BORDER_WIDTH :
                                {
                                    hdr.Fields.WindowBorderWidth = (UInt32)(leaf.Data);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the writer PrepareHeader stored. If SelectSaveRaster returned null, the call throws
        /// NullReferenceException, so PrepareHeader must run first.
        /// </summary>
        private void WriteRaster( DobHeader hdr, ImGearRasterPage page, YDB stream, XY convInfo )
        {
            hdr.SaveRaster( hdr, page, stream, convInfo );
        }

        /// <summary>
        /// For each row, gets the converted row from convInfo.K, packs it with JDB.S into a padded
        /// line of strideLen bytes, and writes BytesPerLine bytes of it; both equal the row rounded
        /// up to 4 bytes.
        /// </summary>
        private void SaveBitonalRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   page,
            YDB      stream,
            XY       convInfo
            )
        {
            int stride = (int)hdr.Fields.BytesPerLine;
            int strideLen = RoundUpToDWORD(page.DIB.Width,1);
            byte[] line = new byte[strideLen];

            Int32 i = 0;
            for ( i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef quad = convInfo.K( page.DIB, i, convInfo );
                JDB.S( (int[])quad.Content, line, quad.Offset, strideLen );
                Byte[] bytes = line;
                stream.IB( bytes, 0, stride );
            }
        }

        private void SavePacked4BitRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   page,
            YDB      stream,
            XY       convInfo
            )
        {
            Int32 strideLen = RoundUpToDWORD(page.DIB.Width,4);
            byte[] line = new byte[strideLen];

            for ( int i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef quad = convInfo.K( page.DIB, i, convInfo );
                JDB.FB( (byte[])quad.Content, quad.Offset, line, strideLen, page.DIB.Width );
                stream.IB( line, 0, (int)hdr.Fields.BytesPerLine );
            }
        }

        private void SavePacked8BitRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   page,
            YDB      stream,
            XY       convInfo
            )
        {
            ImGearArrayRef quad;

            for ( int i = 0; i < page.DIB.Height; i++)
            {
                quad = convInfo.K( page.DIB, i, convInfo );
                stream.IB( (byte[])(quad.Content), quad.Offset, (int)hdr.Fields.BytesPerLine );
            }
        }

        /// <summary>
        /// Writes plane by plane: for plane j it walks every row and emits bit 3-j of each 4-bit
        /// pixel, so plane 0 holds the top bit. All rows of one plane are written before the next
        /// plane starts, which is the layout LoadPlanar4BitRaster seeks through.
        /// </summary>
        private void SavePlanar4BitRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   page,
            YDB      stream,
            XY       convInfo
            )
        {
            ImGearArrayRef quad;
            Int32 paddedByte = (Int32)hdr.Fields.BytesPerLine;
            Byte[] doubleCompressedChunk;
            Byte[] paddedChunk = new Byte[paddedByte];
            Int32 nI, nJ, nL;

            for ( int j = 0; j < hdr.Fields.PixmapDepth; j++ )
            {
                for ( int i = 0; i < page.DIB.Height; i++ )
                {
                    nI = 0;
                    quad = convInfo.K( page.DIB, i, convInfo );
                    doubleCompressedChunk = (Byte[])(quad.Content);
                    nJ = 0;
                    nL = 7;
                    // Each pass puts two pixels into bits nL and nL-1 of the output byte; once
                    // bits 1 and 0 are filled, the byte is stored and nL restarts at 7. Shifting
                    // the first pixel left by 4 lets it use the same 7-j distance as the 8-bit
                    // writer.
                    for ( int k = 0; k < page.DIB.Width; k += 2 )
                    {
                        Int32 tempVal = doubleCompressedChunk[quad.Offset+k]<<4;
                        nJ |= ((tempVal>>(7-j))&1)<<nL ;
                        nJ |= ((doubleCompressedChunk[quad.Offset+k+1]>>(3-j))&1)<<(nL-1) ;
                        if( nL != 1 )
                        {
                            nL -= 2;
                        }
                        else
                        {
                            paddedChunk[nI++] = (Byte)nJ;
                            nJ = 0;
                            nL = 7;
                        }
                    }

                    // Flushes a partly filled last byte when the width is not a multiple of 8; the
                    // unfilled bits stay 0 because nJ restarts at 0.
                    if ( nL != 7 )
                    {
                        paddedChunk[nI] = (Byte)nJ;
                    }
                    // Each plane row is BytesPerLine = ceil(Width/8) bytes, the same count the
                    // loader reads as its stride.
                    stream.IB( paddedChunk, 0, paddedByte );
                }
            }
        }

        /// <summary>
        /// Uses the same plane-major layout with eight planes: plane j holds bit 7-j of each pixel,
        /// one pixel per bit. For width 10, pixels 0 to 7 fill byte 0 and pixels 8 and 9 land in
        /// bits 7 and 6 of byte 1, which the tail check flushes with nL at 5.
        /// </summary>
        private void SavePlanar8BitRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   page,
            YDB      stream,
            XY       convInfo
            )
        {
            ImGearArrayRef quad;
            Int32 paddedByte = (Int32)hdr.Fields.BytesPerLine;
            Byte[] doubleCompressedChunk;
            Byte[] paddedChunk = new Byte[paddedByte];
            Int32 nI, nJ, nL;

            for ( int j = 0; j < hdr.Fields.PixmapDepth; j++ )
            {
                for ( int i = 0; i < page.DIB.Height; i++ )
                {
                    nI = 0;
                    quad = convInfo.K( page.DIB, i, convInfo );
                    doubleCompressedChunk = (Byte[])(quad.Content);
                    nJ = 0;
                    nL = 7;
                    for ( int k = 0; k < page.DIB.Width; k++ )
                    {
                        nJ |= ((doubleCompressedChunk[quad.Offset+k]>>(7-j))&1)<<nL;
                        if( nL == 0 )
                        {
                            paddedChunk[nI++] = (Byte)nJ;
                            nJ = 0;
                            nL = 7;
                        }
                        else
                        {
                            nL--;
                        }
                    }

                    if ( nL != 7 )
                    {
                        paddedChunk[nI] = (Byte)nJ;
                    }
                    stream.IB( paddedChunk, 0, paddedByte );
                }
            }
        }

        /// <summary>
        /// Writes each pixel as four bytes, a zero followed by the three converted bytes in row
        /// order. This matches the 0x00FF0000, 0x0000FF00 and 0x000000FF masks the header declares,
        /// so the first source byte lands under the red mask.
        /// </summary>
        private void SaveRgbRaster
            (
            DobHeader          hdr,
            ImGearRasterPage   pageInfo,
            YDB      stream,
            XY       convInfo
            )
        {
            ImGearArrayRef quad;
            byte[] p;
            for ( int i = 0; i < pageInfo.DIB.Height; i++ )
            {
                quad = convInfo.K( pageInfo.DIB, i, convInfo );
                p    = (Byte[])quad.Content;
                for ( int j = 0; j < pageInfo.DIB.Width; j++ )
                {
                    stream.IB( (Byte)0 );
                    stream.IB( p[quad.Offset + 3*j    ] );
                    stream.IB( p[quad.Offset + 3*j + 1] );
                    stream.IB( p[quad.Offset + 3*j + 2] );
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets a conversion to one of the GQ layouts from the base and raises a cannot-convert
        /// error when there is none. It then writes the header, color map and pixels in that order;
        /// the conversion is disposed when the using block ends, after every row is written.
        /// </summary>
        public override void EQ( ImGearRasterPage page, YDB stream, int compression, ImGearCompressions saveCompression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY loadOptions )
        {
            using ( XY convInfo = base.GQ( page, loadOptions, saveCompression, saveOptions ) )
            {
                if (convInfo == null)
                {
                    ImGearException.ThrowError( ERROR_CANNOT_CONVERT, POB.B(31), XWD_FORMAT_ID, (int)saveCompression );
                }
            
                DobHeader dobHeader = new DobHeader();
                PrepareHeader( dobHeader, page, stream, convInfo );
                WriteRaster( dobHeader, page, stream, convInfo );
            }
        }

        /// <summary>
        /// Runs the loader UP placed in this same header, so UP must have processed the header
        /// first.
        /// </summary>
        public override void TP( ImGearRasterPage page, YDB stream, IY headerInfo )
        {
            DobHeader hdr = (DobHeader)headerInfo;
            hdr.LoadRaster( stream, page, hdr );
        }

        #region Init&Cleanup

        /******************************
        *   Private Methods           *
        ******************************/

        private void InitFormatSettings()
        {
        }

        /// <summary>
        /// Sets A to this format's identifier; B, C, D and F come from POB.B with fixed arguments.
        /// </summary>
        private void InitPluginDeclaration()
        {
            this.A = XWD_FORMAT;

            this.B = POB.B(12769);
            this.C = POB.B(12776);
            this.D = POB.B(12803);
            this.F = POB.B(12814);
        }

        #endregion
    }
}

using System;
using System.IO;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;
using App.Core;
using App.ByteConversion;
using Palettes;
using Accessors;
using ColorSpaces;
using Annotations.Model;
using Resources;

namespace PngCodec
{

//*****************************************************************************
// Reader and writer of the BMP file format.
internal partial class BmpFormat : global::ColorTransforms.RasterCodecBase
{

// signature word of BM file defined as first value of file header
// containing letters "BM"
private const short BitmapSignature = 0x4D42;

// signature word of bitmap array file defined as first value of file header
// containing letters "BA"
private const short ArraySignature = 0x4142;

// size of the file header
private const short FileHeaderSize = 14;

// size of BITMAPCOREHEADER
private const short CoreHeaderSize = 12;

// size of BITMAPINFOHEADER
public const short InfoHeaderSize = 40;

private const Int32
    Win3HeaderSize = 40;
private const Int32
    Win3HeaderSizeSwapped = 0x28000000;
private const short
    Os2V2HeaderSize = 64;
private const short
    V4HeaderLength = 108;
private const Int32
    V4HeaderSize = 108;
private const Int32
    V4HeaderSizeSwapped = 0x6C000000;
private const short V5HeaderLength = 124;
private const Int32
    V5HeaderSize = 124;
private const Int32
    V5HeaderSizeSwapped = 0x7C000000;
private const Int32
    Red555Mask = 0x7C00;
private const Int32
    Green555Mask = 0x3E0;
private const Int32
    Blue555Mask = 0x1F;
private const Int32
    Red565Mask = 0xF800;
private const Int32
    Green565Mask = 0x7E0;
private const Int32
    Blue565Mask = 0x1F;

//*****************************************************************************
// equivalent of (0x00FF0000)
private const Int32 Red888Mask = 16711680;
//*****************************************************************************
// equivalent of (0x0000FF00)
private const Int32 Green888Mask = 65280;
//*****************************************************************************
// equivalent of (0x000000FF)
private const Int32 Blue888Mask = 255;
//*****************************************************************************
// values of bitmap compression types
private const short
    CompressionNone = 0,     // none compression
    CompressionRle8 = 1,     // RLE-8 compression
    CompressionRle4 = 2;     // RLE-4 compression
//*****************************************************************************
// values of the compression field including bit field masks
private const short
    CompressionCodeRgb = 0,
    CompressionCodeRle8 = 1,
    CompressionCodeRle4 = 2,
    CompressionCodeBitfields = 3;


// constructor for class attributes of file BMP
public BmpFormat()
    {
    InitializeFormatInfo();
    InitializeParameters();
    }

//*****************************************************************************
// Check if BMP file content matches BMP signature (header identification).
//
// <param name="stream">
// streamer to check
// </param>
//
// <returns>
// True if check is successful.
// </returns> 
public override bool IsFormat( BinaryStream stream )
    {
    if (!stream.HasAtLeast(0x4L))
        return false;
    stream.ByteOrder(DrawMode.DrawNone);
    short
        signature = stream.ReadInt16();
    if ((signature == BitmapSignature) || (signature == ArraySignature))
        return true;

    {
    stream.Seek(-0x00000002L, global::Palettes.Compression.a);
    int headerSize = stream.ReadInt32();
    if ((headerSize == Win3HeaderSize) || (headerSize == Win3HeaderSizeSwapped))
        return true;
    }
    return false;
    }

//*****************************************************************************
// Get number of pages for a BMP file format object reading from Input;
// returned data doesn't affect object state.
//
// <param name="stream">
// Input object with file data
// </param>
//
// <param name="options">
// Some common options for format
// </param>
//
// <returns>
// number of pages
// </returns> 
public override int GetPageCount( BinaryStream stream, LoadParameters options )
    {
    MultiPageEntry
        entry = new MultiPageEntry();
    int
        pageCount = 1;

    // start of the file
    Int64 start = stream.Position();

    stream.ByteOrder(DrawMode.DrawNone);
    entry.Tag = stream.ReadInt16();

    if (entry.Tag == ArraySignature)
        {
        stream.Seek(-0x00000002L, global::Palettes.Compression.a);
        try
            {
            pageCount = 0x0;
            while (true)
                {
                entry.Tag = stream.ReadInt16();
                entry.Size = stream.ReadInt32();
                entry.NextOffset = stream.ReadInt32();
                entry.Width = stream.ReadInt16();
                entry.Height = stream.ReadInt16();
                pageCount++;
                if (entry.NextOffset == 0x00000000)
                    break;
                stream.Seek(start + entry.NextOffset, global::Palettes.Compression.A);
                }
            }
        // if we have got end of file then ignore it
        catch( EndOfStreamException )
            {
            ImGearWarning.Raise(ImGearErrorCodes.PAGE_NOT_PRESENT, ResourceStrings.vU());
            }
        finally
            {
            stream.Seek(0L, global::Palettes.Compression.A);
            }
        }

    return pageCount;
    }

//*****************************************************************************
// Number of bytes for one scan-line, aligned to four bytes.
//
// <param name="width">
// width of image's scan-line in pixels
// </param>
//
// <param name="bitCount">
// bit width of one pixel
// </param>
//
// <returns>
// number of bytes in one-line (scanline)
// </returns>
private static int LineSize( int width, int bitCount )
    {
    return ((width * bitCount + 0x0000001F) & ~0x0000001F) >> 3;
    }

//*****************************************************************************
// Fill the format description.
private void InitializeFormatInfo()
    {
    formatId = ImGearFormats.BMP;
    formatName = ResourceStrings.Eo();
    fullFormatName = ResourceStrings.vu();
    defaultExtension = ResourceStrings.vV();
    mimeType = ResourceStrings.vv();
    }

//*****************************************************************************
// Register the control parameters of the format.
private void InitializeParameters()
    {
    parameters.A( new ImGearControlParameter( ResourceStrings.vW(), false ) );
    parameters.A( new ImGearControlParameter(ResourceStrings.EX(), 1) );
    parameters.Add(new ImGearControlParameter(ResourceStrings.vw(), false));
    parameters.Add(new ImGearControlParameter(ResourceStrings.vX(), 0));
    }

//*****************************************************************************
// Creates an object to store attributes specifically used for loading and
// saving a BMP file.
//
// <returns>
// Instance of BitmapOptions
// </returns>
public override LoadParameters CreateLoadState()
    {
    BitmapOptions
        options = new BitmapOptions();

    // TRUE to store rows from the top
    options.IsTopDown = (bool)parameters.GetByName( ResourceStrings.vW() ).Value;

    // header version to write
    options.HeaderVersion = (int)parameters.GetByName(ResourceStrings.EX()).Value;

    // TRUE to use the 16-bit gray mode
    options.UseBitfields = (bool)parameters.GetByName(ResourceStrings.vw()).Value;

    // compression mode
    options.CompressionMode = (int)parameters.GetByName(ResourceStrings.vX()).Value;

    return options;
    }

//*****************************************************************************
// Create image page with attributes defined by Input parameter.
//
// <param name="data">
// Object describes attributes every image page
// </param>
//
// <returns>
// RasterPage object has the same attributes as the data parameter; its DIB
// isn't filled.
// </returns> 
public override ImGearRasterPage CreatePage( ImageDataBase data )
    {
    // dimension of created page
    int
        height = 0;
    int
        width = 0;

    // number of bits in pixels
    short
        bitCount = 0;
    // compression type
    short
        compression = 0;

    int[] depths = null;
    ImGearResolution
        resolution = new ImGearResolution();
    BitmapPage
        page = (BitmapPage)data;

    // Allow defaults for resolution if not in the metadata.  Metadata will
    // override if it is there.
    resolution.Units = ImGearResolutionUnits.METERS;

    ImGearRasterPage
        rasterPage = null;

    switch (page.PageKind)
        {
        case (0):
            // fill resolution information into page attributes
            resolution.XNumerator = resolution.YNumerator = 0;
            resolution.XDenominator = resolution.YDenominator = 1;
            // get image sizes
            width = page.CoreHeader.Width;
            height = page.CoreHeader.Height;
            // get bits per pixel
            bitCount = page.CoreHeader.BitCount;
            break;

        case (1):
            resolution.XNumerator = page.InfoHeader.XPelsPerMeter;
            resolution.YNumerator = page.InfoHeader.YPelsPerMeter;
            // fill resolution information into page attributes
            resolution.XDenominator = resolution.YDenominator = 1;
            // get image sizes
            width = page.InfoHeader.Width;
            height = page.InfoHeader.Height;
            // get bits per pixel
            bitCount = page.InfoHeader.BitCount;
            // RLE-4 is valid for 4 bits, RLE-8 for 8 bits
            if (page.InfoHeader.Compression == 2 && bitCount == 4)
                compression = (short)page.InfoHeader.Compression;
            else if (page.InfoHeader.Compression == 1 && bitCount == 8)
                compression = (short)page.InfoHeader.Compression;
            break;

        case (2):
            resolution.XNumerator = page.Os2Header.XPelsPerMeter;
            resolution.YNumerator = page.Os2Header.YPelsPerMeter;
            resolution.XDenominator = resolution.YDenominator = 1;
            width = page.Os2Header.Width;
            height = page.Os2Header.Height;
            // get bits per pixel
            bitCount = page.Os2Header.BitCount;
            // get compression type
            compression = (short)page.Os2Header.Compression;
            break;
        }

    // For negative height, correct it and set the flag to recognize the same
    // situation on load
    if (height < 0)
        {
        height = -height;
        page.FlipRows = true;
        }

    switch (bitCount)
        {
        case (1):
            depths = new int[1];
            depths[0] = 0x00000001;

            rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
            page.WriteHandler = new PageWriter(this.Load1Bit);
            break;

        case (4):
            depths = new int[1];
            depths[0] = 0x00000004;
            rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
            switch (compression)
                {
                case (CompressionNone):
                    page.WriteHandler = new PageWriter(Load4Bit);
                    break;
                default:
                    page.WriteHandler = new PageWriter(LoadRle4);
                    if (page.FlipRows)
                        {
                        page.FlipRows = false;
                        ImGearWarning.Raise(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.vx());
                        }
                    break;
                }
            break;

        case (8):
            depths = new int[1];
            depths[0] = 0x00000008;
            rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
            switch (compression)
                {
                case (CompressionNone):
                    page.WriteHandler = new PageWriter(Load8Bit);
                    break;
                default:
                    page.WriteHandler = new PageWriter(LoadRle8);
                    if (page.FlipRows)
                        {
                        ImGearWarning.Raise(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.vY());
                        page.FlipRows = false;
                        }
                    break;
                }
            break;

        case (16):
            if (page.IsGray16)
                {
                depths = new int[1];
                depths[0] = 0xC;
                rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), depths, false);
                page.WriteHandler = new PageWriter(LoadGray16);
                }
            else
                {
                depths = new int[3];
                depths[0] = CountMaskBits(page.RedMask);
                depths[1] = CountMaskBits(page.GreenMask);
                depths[2] = CountMaskBits(page.BlueMask);
                rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), depths, false);
                page.WriteHandler = new PageWriter(Load16Bit);
                }
            break;

        case (24):
            depths = new int[3];
            depths[0] = depths[1] = depths[2] = 0x00000008;
            rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), depths, false);
            page.WriteHandler = new PageWriter(Load24Bit);
            break;

        case (32):
            if (compression == CompressionNone || compression == CompressionCodeBitfields)
                {
                depths = new int[3];
                depths[0] = depths[1] = depths[2] = 0x00000008;
                rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), depths, false);
                page.WriteHandler = new PageWriter(Load32Bit);
                }
            else
                {
                if (page.AlphaMask != 0)
                    depths = new int[4];
                else
                    depths = new int[3];
                depths[0] = CountMaskBits(page.RedMask);
                depths[1] = CountMaskBits(page.GreenMask);
                depths[2] = CountMaskBits(page.BlueMask);

                ImGearColorSpaceIDs
                    colorSpace;
                if (page.AlphaMask != 0)
                    {
                    depths[3] = CountMaskBits(page.AlphaMask);
                    if ((depths[0] + depths[1] + depths[2] + depths[3]) > bitCount)
                        depths[3] = 0;
                    colorSpace = ImGearColorSpaceIDs.RGBA;
                    }
                else
                    colorSpace = ImGearColorSpaceIDs.RGB;

                rasterPage = new ImGearRasterPage(width, height, new ImGearColorSpace(colorSpace), depths, false);
                page.WriteHandler = new PageWriter(LoadBitfields32);
                }
            break;
            }

    page.CompressionType =
        compression == CompressionCodeBitfields ? ImGearCompressions.NONE :
        compression == CompressionRle4 ? ImGearCompressions.RLE :
        compression == CompressionRle8 ? ImGearCompressions.RLE :
        compression == CompressionNone ? ImGearCompressions.NONE : ImGearCompressions.UNKNOWN;

    rasterPage.DIB.ImageResolution = resolution;
    rasterPage.Metadata.Child = page.GetMetadata();

    return rasterPage;
    }


//*****************************************************************************
// Read the LUT of a BM file page.
//
// <param name="stream">
// Input object with page data
// </param>
//
// <param name="bitCount">
// Bits per pixel
// </param>
//
// <param name="colorsUsed">
// Number of colors stored in the file; if it's 0 the full number of levels
// is read, otherwise only that many entries are read and the rest is zero
// </param>
//
// <param name="hasReserved">
// True if every entry holds four bytes
// </param>
//
// <returns>
// Array of colors or null if there is no LUT. A two entry LUT holding twice
// the same color is replaced by black and white.
// </returns>
private ImGearRGBQuad[] ReadPalette( BinaryStream stream, int bitCount, int colorsUsed, bool hasReserved )
    {
    int count = PaletteHelper.LevelCount( bitCount );

    int
        missing = 0;

    if (count == 0x00000000)
        {
        if (colorsUsed <= 0x00000000)
            return null;
        else
            count = colorsUsed;
        }
    else
        if ((colorsUsed > 0x00000000) && (colorsUsed < count))
            missing = count - colorsUsed;

    int available = count - missing;

    // the stored entries must be present in the stream before the table is
    // allocated
    long
        entrySize = hasReserved ? 0x4L : 0x3L;
    if (!stream.HasAtLeast((long)available * entrySize))
        throw new EndOfStreamException();

    int
        index;
    ImGearRGBQuad[]
        palette = new ImGearRGBQuad[count];

    if (hasReserved)
        {
        for (index = 0; index < available; index++)
            {
            palette[index].Blue = stream.ReadByte();
            palette[index].Green = stream.ReadByte();
            palette[index].Red = stream.ReadByte();
            palette[index].Reserved = stream.ReadByte();
            }
        }
    else
        {
        for (index = 0; index < available; index++)
            {
            palette[index].Blue  = stream.ReadByte();
            palette[index].Green = stream.ReadByte();
            palette[index].Red = stream.ReadByte();
            palette[index].Reserved = 0x00;
            }
        }
                
    // fill in remaining entries by zeroes
    for (; index < count; index++)
        {
        palette[index].Red = palette[index].Green = palette[index].Blue = palette[index].Reserved = 0x00;
        }

    // fake LUT ?
    if (bitCount == 0x00000001)
        if ((((palette[0x00000000].Red == palette[0x00000001].Red)
            && (palette[0x00000000].Green == palette[0x00000001].Green))
            && (palette[0x00000000].Blue == palette[0x00000001].Blue)))
            {
            palette[0x00000000].Red = palette[0x00000000].Green = palette[0x00000000].Blue = byte.MinValue;
            palette[0x00000001].Red = palette[0x00000001].Green = palette[0x00000001].Blue = 0xFF;
            }

    return palette;
    }

//*****************************************************************************
// Read BITMAPINFOHEADER, bit masks and LUT.
//
// <param name="stream">
// streamer to process
// </param>
//
// <param name="page">
// Page attributes to fill
// </param>
//
// <param name="headerSize">
// Size of the header
// </param>
//
// <param name="palette">
// Return Value - Palette LUT
// </param>
//
// <param name="options">
// Format-specific attributes
// </param>
//
// <param name="readMetadata">
// True to fill the metadata
// </param>
public void ReadInfoHeader( BinaryStream stream, BitmapPage page, int headerSize, out ImGearRGBQuad[] palette, BitmapOptions options, bool readMetadata )
    {
    long 
        start = stream.Position();

    palette = null;
    page.PageKind = 0x00000001;

    page.InfoHeader.HeaderSize = headerSize;
    page.InfoHeader.Width = stream.ReadInt32();
    page.InfoHeader.Height = stream.ReadInt32();

    page.InfoHeader.Planes = stream.ReadInt16();

    page.InfoHeader.BitCount = stream.ReadInt16();
    page.InfoHeader.Compression = stream.ReadInt32();
    page.InfoHeader.SizeImage = stream.ReadInt32();
    page.InfoHeader.XPelsPerMeter = stream.ReadInt32();
    page.InfoHeader.YPelsPerMeter = stream.ReadInt32();
    page.InfoHeader.ClrUsed = stream.ReadInt32();
    page.InfoHeader.ClrImportant = stream.ReadInt32();

    switch (page.InfoHeader.BitCount)
        {
        case (0x00):
            ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.vy());
            break;
        case (0x01):
            break;
        case (0x04):
            break;
        case (0x08):
            break;
        case (0x10):
            break;
        case (0x18):
            break;
        case (0x20):
            break;
        default:
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
               ResourceStrings.vZ(), (int)page.InfoHeader.BitCount );
            break;
            }
            
    // fill metadata
    if (readMetadata)
        {
        page.GetMetadata().Children.Add(
               new ImGearMetadataLeaf(
               ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.SIZE,
               page.InfoHeader.HeaderSize, ImGearNativeDataTypes.UINT32, true )
               );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf( 
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.WIDTH,
            page.InfoHeader.Width, ImGearNativeDataTypes.UINT32, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf( 
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.HEIGHT,
            page.InfoHeader.Height, ImGearNativeDataTypes.UINT32, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf(
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.PLANES,
            page.InfoHeader.Planes, ImGearNativeDataTypes.UINT16, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf(
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.BITCOUNT,
            page.InfoHeader.BitCount, ImGearNativeDataTypes.UINT16, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf(
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.COMPRESSION,
            page.InfoHeader.Compression, ImGearNativeDataTypes.UINT32, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf(
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.XPELSPERMETER,
            page.InfoHeader.XPelsPerMeter, ImGearNativeDataTypes.UINT32, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf( 
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.YPELSPERMETER,
            page.InfoHeader.YPelsPerMeter, ImGearNativeDataTypes.UINT32, true )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf(
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.CLRUSED,
            page.InfoHeader.ClrUsed, ImGearNativeDataTypes.UINT32, false )
            );
        page.GetMetadata().Children.Add(
            new ImGearMetadataLeaf( 
            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.CLRIMPORTANT,
            page.InfoHeader.ClrImportant, ImGearNativeDataTypes.UINT32, false )
            );
        }

    // here we will have passed code only for images with 1..32 bit count per
    // pixel
    switch (page.InfoHeader.BitCount)
        {
        case (0x01):
            if ((page.InfoHeader.Compression != CompressionNone) &&
                (page.InfoHeader.Compression != CompressionRle8) &&
                (page.InfoHeader.Compression != CompressionRle4))
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                   ResourceStrings.vz(), page.InfoHeader.Compression);
            break;
        case (0x18):
            if (page.InfoHeader.Compression != CompressionNone)
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                   ResourceStrings.vz(), page.InfoHeader.Compression);
            break;
        case (0x04):
            if ((page.InfoHeader.Compression != CompressionNone) &&
                (page.InfoHeader.Compression != CompressionRle8) &&
                (page.InfoHeader.Compression != CompressionRle4))
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                   ResourceStrings.vz(), page.InfoHeader.Compression);
            break;
        case (0x08):
            if ((page.InfoHeader.Compression != CompressionNone) &&
                (page.InfoHeader.Compression != CompressionRle8) &&
                (page.InfoHeader.Compression != CompressionRle4))
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                   ResourceStrings.vz(), page.InfoHeader.Compression);
            break;
        case (0x10):
            switch (page.InfoHeader.Compression)
                {
                case (CompressionNone):
                    if ((options.UseBitfields) && ((short)options.CompressionMode == 0x00000001))
                        {
                        page.IsGray16 = true;
                        page.InfoHeader.ClrUsed = 0;
                        page.XPelsPerMeter = stream.ReadInt32();
                        page.YPelsPerMeter = stream.ReadInt32();
                        }
                    else
                        {
                        page.RedMask = Red555Mask;
                        page.GreenMask = Green555Mask;
                        page.BlueMask = Blue555Mask;
                        }
                    break;
                case (CompressionCodeBitfields):
                    page.RedMask = stream.ReadInt32();
                    page.GreenMask = stream.ReadInt32();
                    page.BlueMask = stream.ReadInt32();
                    if (page.RedMask == 0 || page.BlueMask == 0 || page.GreenMask == 0)
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Em());
                    if ((page.RedMask & page.GreenMask) != 0 ||
                        (page.RedMask & page.BlueMask) != 0 ||
                        (page.GreenMask & page.BlueMask) != 0)
                        {
                        page.RedMask = Red565Mask;
                        page.GreenMask = Green565Mask;
                        page.BlueMask = Blue565Mask;
                        }
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                       ResourceStrings.vz(), page.InfoHeader.Compression);
                    break;
                }
            break;
        case (0x20):
            switch (page.InfoHeader.Compression)
                {
                case (CompressionNone):
                    break;
                case (CompressionCodeBitfields):
                    page.RedMask = stream.ReadInt32();
                    page.GreenMask = stream.ReadInt32();
                    page.BlueMask = stream.ReadInt32();
                    if (page.RedMask == 0 || page.BlueMask == 0 || page.GreenMask == 0)
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Em());

                    if ((page.RedMask & page.GreenMask) != 0 ||
                        (page.RedMask & page.BlueMask) != 0 ||
                        (page.GreenMask & page.BlueMask) != 0)
                        {
                        page.RedMask = Red888Mask;
                        page.GreenMask = Green888Mask;
                        page.BlueMask = Blue888Mask;
                        }
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                       ResourceStrings.vz(), page.InfoHeader.Compression);
                    break;
                }

            break;
        }

    // skip the rest of the header if it is longer than what was read
    long
        bytesRead = stream.Position() - start;
    if (bytesRead < (headerSize - 0x00000004))
        stream.Seek(headerSize - bytesRead - 0x00000004, global::Palettes.Compression.a);

    // read image LUT and store into output parameter
    palette = ReadPalette(stream, (int)page.InfoHeader.BitCount, page.InfoHeader.ClrUsed, true);

    }

//*****************************************************************************
// Read file header, image header and LUT of the requested page.
//
// <param name="stream">
// Streamer to process
// </param>
//
// <param name="pageNumber">
// Page index in a bitmap array file
// </param>
//
// <param name="readMetadata">
// True to fill the metadata
// </param>
//
// <param name="options">
// Format-specific attributes
// </param>
//
// <returns>
// page attributes
// </returns>
//
public override ImageDataBase ReadHeader( BinaryStream stream, int pageNumber, bool readMetadata, LoadParameters options )
    {
    MultiPageEntry
        entry = new MultiPageEntry();
    BitmapPage
        page = new BitmapPage();
    BitmapOptions
        bitmapOptions = (BitmapOptions)options;

    ImGearRGBQuad[]
        palette = null;
    page.PageStart = stream.Position();

    stream.ByteOrder(DrawMode.DrawNone);
    page.SetMetadata( new ImGearMetadataTree( ImGearMetadataFormats.BMP, 1 ) );

    // get first value
    page.FileHeader.Type = stream.ReadInt16();

    int
        headerSize;

    if (page.FileHeader.Type == ArraySignature)
        {
        stream.Seek(-0x00000002L, global::Palettes.Compression.a);

        for (int index = 0;
            index <= pageNumber;
            index++)
            {
            entry.Tag = stream.ReadInt16();
            entry.Size = stream.ReadInt32();
            entry.NextOffset = stream.ReadInt32();
            entry.Width = stream.ReadInt16();
            entry.Height = stream.ReadInt16();

            // if the requested page has been reached, then stop
            if (index >= pageNumber)
                break;

            // if current entry is 0 THEN there are no more pages
            if (entry.NextOffset == 0x00000000)
                {
                ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, ResourceStrings.WA(), index, pageNumber);
                }
            else
                // else jump to next bitmap file in the array
                stream.Seek(page.PageStart + entry.NextOffset, global::Palettes.Compression.A);
            }

        // get first chunk
        page.FileHeader.Type = stream.ReadInt16();
        }

    // Read BM file's header
    if (page.FileHeader.Type != BitmapSignature)
        {
        // prepare for reading 4 bytes of header size
        stream.Seek(-0x00000002L, global::Palettes.Compression.a);
        // get size of DIB's header
        headerSize = stream.ReadInt32();
        page.FileHeader.OffBits = 0;

        switch (headerSize)
            {
            case (Win3HeaderSize):
            case (V5HeaderSize):
            case (V4HeaderSize):
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wa(), headerSize);
                break;
            }
        }
    else
        {
        page.FileHeader.Size = stream.ReadInt32();
        page.FileHeader.Reserved1 = stream.ReadInt16();
        page.FileHeader.Reserved2 = stream.ReadInt16();
        page.FileHeader.OffBits = stream.ReadInt32();
        page.FileHeader.OffBits += (Int32)page.PageStart;

        // get DIB's header
        headerSize = stream.ReadInt32();
        }

    // read image LUT and header of Bitmap
    switch (headerSize)
        {
        case (0x0000000C):
            page.PageKind = 0x00000000;
            page.CoreHeader.HeaderSize = headerSize;
            page.CoreHeader.Width = stream.ReadInt16();
            page.CoreHeader.Height = stream.ReadInt16();
            page.CoreHeader.Planes = stream.ReadInt16();
            page.CoreHeader.BitCount = stream.ReadInt16();
            switch (page.CoreHeader.BitCount)
                {
                case (0x1):
                case (0x4):
                case (0x8):
                case (0x18):
                    if (readMetadata)
                        {
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.SIZE,
                            page.CoreHeader.HeaderSize, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.WIDTH,
                            page.CoreHeader.Width, ImGearNativeDataTypes.UINT16, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.HEIGHT,
                            page.CoreHeader.Height, ImGearNativeDataTypes.UINT16, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.PLANES,
                            page.CoreHeader.Planes, ImGearNativeDataTypes.UINT16, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.BITCOUNT,
                            page.CoreHeader.BitCount, ImGearNativeDataTypes.UINT16, true )
                            );
                        }
                    palette = ReadPalette(stream, (int)page.CoreHeader.BitCount, 0, false);
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                       ResourceStrings.vZ(), (int)page.CoreHeader.BitCount);
                    break;
                }
            break;

        case (Win3HeaderSize):    // read BITMAPINFOHEADER struct of Bitmap
        case (V5HeaderSize):
        case (V4HeaderSize):
            ReadInfoHeader(stream, page, headerSize, out palette, bitmapOptions, readMetadata);
            break;

        case (Os2V2HeaderSize):    // read OS/2 2.x header of Bitmap
            page.PageKind = 0x00000002;
            page.Os2Header.HeaderSize = headerSize;
            page.Os2Header.Width = stream.ReadInt32();
            page.Os2Header.Height = stream.ReadInt32();

            page.Os2Header.Planes = stream.ReadInt16();
            page.Os2Header.BitCount = stream.ReadInt16();
            page.Os2Header.Compression = stream.ReadInt32();
            page.Os2Header.ImageSize = stream.ReadInt32();
            page.Os2Header.XPelsPerMeter = stream.ReadInt32();
            page.Os2Header.YPelsPerMeter = stream.ReadInt32();
            page.Os2Header.ClrUsed = stream.ReadInt32();
            page.Os2Header.ClrImportant = stream.ReadInt32();

            page.Os2Header.Units = stream.ReadInt16();
            page.Os2Header.Reserved = stream.ReadInt16();
            page.Os2Header.Recording = stream.ReadInt16();
            page.Os2Header.Rendering = stream.ReadInt16();
            page.Os2Header.Size1 = stream.ReadInt32();

            page.Os2Header.Size2 = stream.ReadInt32();
            page.Os2Header.ColorEncoding = stream.ReadInt32();
            page.Os2Header.Identifier = stream.ReadInt32();

            switch (page.Os2Header.BitCount)
                {
                case (0x1):
                case (0x4):
                case (0x8):
                case (0x18):
                    if (readMetadata)
                        {
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.SIZE,
                            page.Os2Header.HeaderSize, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.WIDTH,
                            page.Os2Header.Width, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.HEIGHT,
                            page.Os2Header.Height, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.PLANES,
                            page.Os2Header.Planes, ImGearNativeDataTypes.UINT16, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.BITCOUNT,
                            page.Os2Header.BitCount, ImGearNativeDataTypes.UINT16, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.COMPRESSION,
                            page.Os2Header.Compression, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.XPELSPERMETER,
                            page.Os2Header.XPelsPerMeter, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.YPELSPERMETER,
                            page.Os2Header.YPelsPerMeter, ImGearNativeDataTypes.UINT32, true )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.CLRUSED,
                            page.Os2Header.ClrUsed, ImGearNativeDataTypes.UINT32, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.CLRIMPORTANT,
                            page.Os2Header.ClrImportant, ImGearNativeDataTypes.UINT32, false )
                            );

                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.UNITS,
                            page.Os2Header.Units, ImGearNativeDataTypes.UINT16, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.RECORDING,
                            page.Os2Header.Recording, ImGearNativeDataTypes.UINT16, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.RENDERING,
                            page.Os2Header.Rendering, ImGearNativeDataTypes.UINT16, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.SIZE1,
                            page.Os2Header.Size1, ImGearNativeDataTypes.UINT32, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.SIZE2,
                            page.Os2Header.Size2, ImGearNativeDataTypes.UINT32, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.COLORENCODING,
                            page.Os2Header.ColorEncoding, ImGearNativeDataTypes.UINT32, false )
                            );
                        page.GetMetadata().Children.Add(
                            new ImGearMetadataLeaf(
                            ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.IDENTIFIER,
                            page.Os2Header.Identifier, ImGearNativeDataTypes.UINT32, false )
                            );
                        }

                    // images of more than 8 bits have no LUT
                    if (page.Os2Header.BitCount <= 8)
                        palette = ReadPalette(stream, (int)page.Os2Header.BitCount, page.Os2Header.ClrUsed, true);
                    if (page.Os2Header.BitCount == 1)
                        if (((palette[0].Red == palette[1].Red)
                            && (palette[0].Green == palette[1].Green))
                            && (palette[0].Blue == palette[1].Blue))
                            {
                            palette[0].Red = palette[0].Green = palette[0].Blue = 0x00;
                            palette[1].Red = palette[1].Green = palette[1].Blue = 0xFF;
                            }
                    break;

                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITCOUNT_FOR_FORMAT,
                       ResourceStrings.vZ(), (int)page.Os2Header.BitCount);
                    break;
                }
            switch (page.InfoHeader.BitCount)
                {
                case (0x00):
                case (0x01):
                case (0x04):
                case (0x08):
                case (0x18):
                    if (page.InfoHeader.Compression != CompressionNone)
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                           ResourceStrings.vz(), page.InfoHeader.Compression);
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
                       ResourceStrings.vz(), page.InfoHeader.Compression);
                    break;
                }
            break;
        default:
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT,
               ResourceStrings.Wa(), headerSize);
            break;
        }

    // fill metadata
    if (readMetadata)
        page.GetMetadata().Children.Add(
                    new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (Int32)ImGearBMPTagIDs.TYPE,
                    page.PageKind, ImGearNativeDataTypes.UINT32, false )
                    );

    // fill created LUT into page structure
    page.SetPalette( palette );

    return page;
    }

//*****************************************************************************
// Read the pixel data of the page from the stream.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="data">
// Page attributes as provided by the format object
// </param>
public override void ApplyHeader( ImGearRasterPage page, BinaryStream stream, ImageDataBase data )
   {
   BitmapPage
       bitmapPage = (BitmapPage) data;

   if (bitmapPage.FileHeader.OffBits != 0x00000000)
      stream.Seek((long) bitmapPage.FileHeader.OffBits, global::Palettes.Compression.A);

   // call function that depends on bit count and compression type
   bitmapPage.WriteHandler( page, stream, bitmapPage );
   }

//*****************************************************************************
// Read a 1-bit page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load1Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    DibBitmap
        dib = (DibBitmap)page.DIB;

    int
        lineSize = LineSize( dib.Width, 0x00000001 );
    byte[]
        line = new byte[ lineSize ];
    int[]
        pixels = BitPacker.b( dib.Width );
    try
        {
        for (int row = 0; row < dib.Height; row++)
            {
            stream.ReadFully( line, 0x00000000, lineSize );
            BitPacker.A( line, 0x00000000, pixels, dib.Width );

            // bitmaps can be stored upside down, too, so that pixels order
            // starts from the top
            if (bitmapPage.FlipRows)
                dib.cuv[row] = BitPacker.b( pixels );
            else
                dib.cuv[dib.Height - row - 1] = BitPacker.b( pixels );
            }
        }
    catch( EndOfStreamException )
       {
       ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.WB());
       }
    finally
       {
       stream.Seek(0L, global::Palettes.Compression.A);
       }
    }

//*****************************************************************************
// Read an uncompressed 4-bit page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load4Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
   {
   AlignedDib
       dib = (AlignedDib)page.DIB;

   int
       lineSize = LineSize(dib.Width, 0x00000004);
   byte[]
       line = new byte[lineSize];

   ImGearArrayRef
       raster;

   for (int row = 0; row < dib.Height; row++)
       {
       if (bitmapPage.FlipRows)
           raster = dib.GetRaster(row);
       else
           raster = dib.GetRaster(dib.Height - row - 1);

       stream.ReadFully(line, 0x00000000, lineSize);
       BitPacker.b( line, 0x00000000, (byte[])raster.Content, raster.Offset, dib.Width );
       }
   }

//*****************************************************************************
// Read an uncompressed 8-bit page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load8Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    int
        lineSize = LineSize( dib.Width, 0x00000008 );
    ImGearArrayRef
        raster;
    if (bitmapPage.FlipRows)
        {
        for (int row = 0; row < dib.Height; row++)
            {
            raster = dib.GetRaster(row);
            stream.ReadFully((byte[])raster.Content, raster.Offset, lineSize);
            }
        }
    else
        {
        for (int row = 0; row < dib.Height; row++)
            {
            raster = dib.GetRaster(dib.Height - row - 1);
            stream.ReadFully((byte[])raster.Content, raster.Offset, lineSize);
            }
        }
    }

//*****************************************************************************
// Read an uncompressed 24-bit page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load24Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    int
        lineSize = LineSize( dib.Width, 0x00000018 );

    try
        {
        for (int row = 0; row < dib.Height; row++)
            {
            ImGearArrayRef
                raster;
            if (bitmapPage.FlipRows)
                {
                raster = dib.GetRaster( row );
                }
            else
                {
                raster = dib.GetRaster( dib.Height - row - 1 );
                }

            stream.ReadFully( (byte[])raster.Content, raster.Offset, lineSize );
            BitPacker.A( (byte[])raster.Content, raster.Offset, dib.Width );
            }
        }
    catch( EndOfStreamException )
        {
        ImGearWarning.Raise( ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.WB() );
        }
    finally
        {
        stream.Seek( 0L, global::Palettes.Compression.A );
        }
    }

//*****************************************************************************
// Read an uncompressed 32-bit page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load32Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    int
        lineSize = LineSize( dib.Width, 0x00000020 );
    byte[]
        line = new byte[lineSize];

    ImGearArrayRef
        raster;
    for (int row = 0; row < dib.Height; row++)
        {
        if (bitmapPage.FlipRows)
            {
            raster = dib.GetRaster(row);
            }
        else
            {
            raster = dib.GetRaster( dib.Height - row - 1 );
            }
        stream.ReadFully(line, 0x00000000, lineSize);
        BitPacker.A(line, (byte[])raster.Content, raster.Offset, dib.Width);
        }
    }

//*****************************************************************************
// Read a 16-bit gray page; not supported.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void LoadGray16( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    ImGearException.ThrowError(
        ImGearErrorCodes.NOT_IMPLEMENTED_YET, ResourceStrings.Wb()
        );
    }

//*****************************************************************************
// Read a 16-bit page with bit masks.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void Load16Bit( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    // padding bytes at the end of a line
    int
        padding = LineSize( dib.Width, 0x10 ) - (dib.Width * 0x2);
    short[]
        words = new short[dib.Width];

    ImGearArrayRef
        raster;
    for (int row = 0; row < dib.Height; row++)
        {
        if (bitmapPage.FlipRows)
            {
            raster = dib.GetRaster(row);
            }
        else
            {
            raster = dib.GetRaster(dib.Height - row - 1);
            }

        for (int index = 0; index < dib.Width; index++)
            {
            words[index] = stream.ReadInt16();
            }
        if (padding > 0x00000000)
            stream.Seek((long)padding, global::Palettes.Compression.a);
        BitPacker.A(words, raster.Content, raster.Offset, dib.Width,
            bitmapPage.RedMask, bitmapPage.GreenMask, bitmapPage.BlueMask);
        }
    }

//*****************************************************************************
// Read a 32-bit page with bit masks.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void LoadBitfields32( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    // padding bytes at the end of a line
    int
        padding = LineSize( dib.Width, 0x20 ) - (dib.Width * 0x4);
    int[]
        values = new int[dib.Width];

    ImGearArrayRef
        raster;
    for (int row = 0; row < dib.Height; row++)
        {
        if (bitmapPage.FlipRows)
            {
            raster = dib.GetRaster( row );
            }
        else
            {
            raster = dib.GetRaster( dib.Height - row - 1 );
            }
        for (int index = 0; index < dib.Width; index++)
            {
            values[index] = stream.ReadInt32();
            }
        if (padding > 0x00000000)
            stream.Seek( (long)padding, global::Palettes.Compression.a );
        BitPacker.A( values, raster.Content, raster.Offset, dib.Width,
            bitmapPage.RedMask, bitmapPage.GreenMask, bitmapPage.BlueMask, bitmapPage.AlphaMask );
        }
    }

//*****************************************************************************
// Read an RLE-4 compressed page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void LoadRle4( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;
    NibbleRunDecoder
        decoder = new NibbleRunDecoder();

    int
        lineSize = LineSize( dib.Width, 0x00000008 );
    byte[]
        line = new byte[lineSize];

    try
        {
        ImGearArrayRef
            raster;
        for (int row = 0; row < dib.Height; row++)
            {
            if (bitmapPage.FlipRows)
                {
                raster = dib.GetRaster(row);
                }
            else
                {
                raster = dib.GetRaster(
                    dib.Height - row - 1
                    );
                }
            decoder.Decode(stream, line, 0x00000000, lineSize);
            BitPacker.b( line, 0x00000000, (byte[])raster.Content, raster.Offset, lineSize );
            }
        }
    catch( EndOfStreamException )
        {
        ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.WB());
        }
    finally
        {
        stream.Seek(0L, global::Palettes.Compression.A);
        }
    }

//*****************************************************************************
// Read an RLE-8 compressed page.
//
// <param name="page">
// The page to fill
// </param>
//
// <param name="stream">
// Streamer to read from
// </param>
//
// <param name="bitmapPage">
// Page attributes as provided by the format object
// </param>
private void LoadRle8( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage )
    {
    AlignedDib
        dib = (AlignedDib)page.DIB;

    // calculated size of a line
    int
        lineSize = LineSize(dib.Width, 8);

    ImGearArrayRef
        raster;
    ByteRunDecoder
        decoder = new ByteRunDecoder();
    try
        {
        for (int row = 0; row < dib.Height; row++)
            {
            if (bitmapPage.FlipRows)
                {
                raster = dib.GetRaster( row );
                }
            else
                {
                raster = dib.GetRaster( 
                    dib.Height - row - 1
                    );
                }
            decoder.Decode(stream, (byte[])raster.Content, raster.Offset, lineSize);
            }
        }
    catch (EndOfStreamException)
        {
        ImGearWarning.Raise(ImGearErrorCodes.CANT_READ_PIXELS, ResourceStrings.WB());
        }
    finally
        {
        stream.Seek(0L, global::Palettes.Compression.A);
        }
    }

//*****************************************************************************
// Get the number of bits of a color mask.
//
// <param name="mask">
// Mask value
// </param>
//
// <returns>
// Number of bits from the lowest to the highest set bit
// </returns>
//
private int CountMaskBits( int mask )
    {
    if (mask == 0x00000000) return 0x00000000;
    while ((mask & 0x00000001) == 0x00000000)
       mask = (mask >> 1) & int.MaxValue;

    int
        count = 0x00000000;
    while (true)
       {
       if (mask == 0x00000000) return count;
       count++;
       mask = (mask >> 1) & int.MaxValue;
       }
    }

// read the rest of the file header; the signature has been read already
private BitmapFileHeader ReadFileHeader( BinaryStream stream )
    {
    BitmapFileHeader header = new BitmapFileHeader();
    
    header.Type = BitmapSignature;

    header.Size = stream.ReadInt32();
    header.Reserved1 = stream.ReadInt16();
    header.Reserved2 = stream.ReadInt16();
    // position of the bitmap data
    header.OffBits = stream.ReadInt32();

    return header;
    }

// write the file header
private void WriteFileHeader(BinaryStream stream, BitmapFileHeader header)
    {
    stream.WriteInt16(header.Type);

    stream.WriteInt32(header.Size);
    stream.WriteInt16(header.Reserved1);
    stream.WriteInt16(header.Reserved2);

    // position of the bitmap data
    stream.WriteInt32(header.OffBits);
    }

//*****************************************************************************
// Read BITMAPINFOHEADER from the stream.
//
// <param name="stream">
// Stream to read from.
// </param>
public static BitmapInfoHeader ReadDibHeader( BinaryStream stream )
    {
    BitmapInfoHeader header = new BitmapInfoHeader();
    header.HeaderSize = stream.ReadInt32();
    header.Width = stream.ReadInt32();
    header.Height = stream.ReadInt32();
    header.Planes = stream.ReadInt16();
    header.BitCount = stream.ReadInt16();
    header.Compression = stream.ReadInt32();
    header.SizeImage = stream.ReadInt32();
    header.XPelsPerMeter = stream.ReadInt32();
    header.YPelsPerMeter = stream.ReadInt32();
    header.ClrUsed = stream.ReadInt32();
    header.ClrImportant = stream.ReadInt32();

    // Check if the header size is valid.
    if ((header.HeaderSize != Win3HeaderSize) &&
        (header.HeaderSize != V4HeaderSize) &&
        (header.HeaderSize != V5HeaderSize))
        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wc());

    return header;
    }

//*****************************************************************************
// <param name="stream">
// File to save
// </param>
//
// <param name="header">
// Info holder.
// </param>
public static void WriteDibHeader( BinaryStream stream, BitmapInfoHeader header )
    {
    stream.WriteInt32(header.HeaderSize);
    stream.WriteInt32(header.Width);
    stream.WriteInt32(header.Height);

    stream.WriteInt16(header.Planes);
    stream.WriteInt16(header.BitCount);

    stream.WriteInt32(header.Compression);
    stream.WriteInt32(header.SizeImage);
    stream.WriteInt32(header.XPelsPerMeter);
    stream.WriteInt32(header.YPelsPerMeter);
    stream.WriteInt32(header.ClrUsed);
    stream.WriteInt32(header.ClrImportant);
    }

//*****************************************************************************
// Reads the color table (or bit masks) following the header.
//
// <param name="stream">
// file to read from
// </param>
//
// <param name="header">
// Header of the image
// </param>
private static byte[] ReadColorTable( BinaryStream stream, BitmapInfoHeader header )
    {
    int
        count;

    // Determines size of LUT to read.  Assumes file has no LUT unless proven
    // otherwise.
    switch (header.BitCount)
        {
        case 0x00:
            count = 0x0;
            break;
        case 0x01:
            count = 0x2;
            break;
        case 0x04:
            count = 0x10;
            break;
        case 0x08:
            count = 0x100;
            break;
        case 0x10:
        case 0x20:
            if (header.Compression == 0x03)
                {
                count = 0x3;
                break;
                }
            count = 0x0;
            break;
        case 0x18:
            count = 0x0;
            break;
        default:
            count = 0x0;
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.WD());
            break;
        }

    if (count > 0x00000000)
        {
        // If the number of used colors is given, then use that.
        if (header.ClrUsed > 0)
            {
            // for 16 and 32 bits the three masks are always read.
            if ((header.BitCount != 0x00000010) && (header.BitCount != 0x00000020))
                count = Math.Min(count, header.ClrUsed);
            }
        }
    return stream.ReadBytes( count * 0x00000004 );
    }

//*****************************************************************************
// Get the size of the image data in bytes.
//
// <param name="header">
// Info header element
// </param>
private static uint GetImageByteCount( BitmapInfoHeader header )
    {
    uint
        size;

    if ( header.SizeImage > 0 )
        {
        // Get the actual size from the file.
        size = (uint) header.SizeImage;
        }
    else if (header.Compression == 0x00000000 || header.Compression == 0x00000003)
        {
        // if there's no stored size, calculate it.
        size = (uint) ( LineSize( header.Width, (int) header.BitCount )
            * Math.Abs( header.Height ) );
        }
    else
        {
        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.Wd());
        size = 0;
        }
    return size;
    }

//*****************************************************************************
// Take the important colors from the metadata for images of up to 8 bits.
//
// <param name="header">
// Info struct
// </param>
//
// <param name="metadata">
// The metadata from the image.
// </param>
public static BitmapInfoHeader ApplyImportantColors( BitmapInfoHeader header, ImGearMetadataTree metadata )
    {
    if (metadata != null)
        {
        ImGearMetadataLeaf
            leaf = metadata.Children.A(ImGearBMPTagIDs.CLRIMPORTANT) as ImGearMetadataLeaf;
        if (leaf != null && leaf.Data != null)
            {
            if (leaf.Data is uint || leaf.Data is int)
                {
                uint
                    important = (uint)(
                    leaf.Data is uint ? (int)(uint)leaf.Data : (int)leaf.Data
                    );

                // Only set the value for palette images
                if (header.BitCount < 9)
                    {
                    // Do not save a higher clrImportant than the bit depth would allow.
                    int
                        maxColors = 1 << header.BitCount;
                    if (important <= maxColors)
                        header.ClrImportant = (int) important;
                    else
                        ImGearWarning.Raise(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.WE());
                    }
                }
            }
        }

    return header;
    }


// Copy the image header, color table and data updating the header from the
// metadata
public static void WriteMetadata( BinaryStream source, BinaryStream target,
    ImGearMetadataHead metadata )
    {
    // store current position
    long
        start = source.Position();

    BitmapInfoHeader
        header = ReadDibHeader(source);
    header = ApplyImportantColors(header, metadata.Child as ImGearMetadataTree);
    WriteDibHeader(target, header);

    // copy the rest of a longer header
    int
        remaining = header.HeaderSize - (int)(source.Position() - start);
    if (remaining > 0)
        target.WriteBytes(source.ReadBytes(remaining));

    byte[]
        data = ReadColorTable(source, header);
    if (data.Length != 0)
        target.WriteBytes(data);

    data = source.ReadBytes((int)GetImageByteCount(header));
    target.WriteBytes(data);
    }

// Copy a single bitmap file updating the header from the metadata
private void CopyBitmapMetadata( BinaryStream source, BinaryStream target,
    ImGearMetadataHead metadata, int pageNumber )
    {
    BitmapFileHeader
        fileHeader = ReadFileHeader(source);
    WriteFileHeader(target, fileHeader);
    WriteMetadata(source, target, metadata);
    }

// Copy a bitmap array (signature read) entry by entry as it is, with the page's
// bitmap header updated from the metadata; the headers keep their sizes, so the
// offsets linking the entries stay valid.
private void CopyArrayMetadata( BinaryStream source, BinaryStream target,
    ImGearMetadataHead metadata, int pageNumber )
    {
    Int64
        start = source.Position() - 2,
        targetStart = target.Position();
    source.Seek(start, global::Palettes.Compression.A);
    target.WriteBytes(source.ReadBytes((int)(source.Length() - start)));
    Int64
        end = target.Position(),
        entry = start;
    for (int page = 0; page < pageNumber; page++)
        {
        // the array header: tag, size, offset of the next entry, width, height
        source.Seek(entry + 6, global::Palettes.Compression.A);
        int
            next = source.ReadInt32();
        if (next == 0)
            ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT);
        entry = start + next;
        }
    // the bitmap file header follows the 14-byte array header
    source.Seek(entry + 16, global::Palettes.Compression.A);
    target.Seek(targetStart + (entry - start) + 14, global::Palettes.Compression.A);
    CopyBitmapMetadata(source, target, metadata, pageNumber);
    target.Seek(end, global::Palettes.Compression.A);
    }

//*****************************************************************************
// Copy the file updating it from the metadata.
public override void CopyPageMetadata( BinaryStream source, BinaryStream target,
    ImGearMetadataHead metadata, int pageNumber )
    {
    if (metadata.Child == null)
        ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT, ResourceStrings.We());
    if (metadata.Child.Format != ImGearMetadataFormats.BMP || !(metadata.Child is ImGearMetadataTree))
        ImGearException.ThrowError(ImGearErrorCodes.WRONG_METADATA_FORMAT);

    source.ByteOrder(DrawMode.DrawNone);
    target.ByteOrder(DrawMode.DrawNone);
    short
        signature = source.ReadInt16();
    if (signature == ArraySignature)
        {
        CopyArrayMetadata(source, target, metadata, pageNumber);
        return;
        }
    if (signature == BitmapSignature)
        {
        CopyBitmapMetadata(source, target, metadata, pageNumber);
        return;
        }
    ImGearException.ThrowError(ImGearErrorCodes.CANT_DETECT_FORMAT);
    }

//*****************************************************************************
// Save the page into a BMP file.
public override void SavePage( ImGearRasterPage page, BinaryStream stream, int pageNumber,
    ImGearCompressions compression, ImGearSavingModes savingMode,
    ImGearSaveOptions saveOptions, LoadParameters options )
    {
    BitmapOptions
        bitmapOptions = (BitmapOptions)options;
    if (compression == ImGearCompressions.UNKNOWN)
        compression = ImGearCompressions.NONE;
    if (savingMode != ImGearSavingModes.OVERWRITE)
        savingMode = ImGearSavingModes.OVERWRITE;

    using (ConversionContext context = CreateWriter(page, options, compression, saveOptions))
        {
        if (context == null)
            ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.BL(), 1, (int)compression);

        long
            sizePosition, imageSizePosition;
        WriteHeaders(page, stream, bitmapOptions, context, out sizePosition, out imageSizePosition);
        WriteRasterData(page, stream, bitmapOptions, context);

        // fill in the file size
        int
            end = (int)stream.Position();
        int
            fileSize = (int)(end - (sizePosition - ImGearNativeDataTypeHelper.GetValueSize(ImGearNativeDataTypes.INT16)));
        stream.Seek(sizePosition, global::Palettes.Compression.A);
        stream.WriteInt32(fileSize);

        // fill in the image size
        if (imageSizePosition != 0L)
            {
            ImGearRGBQuad[]
                palette = context.Profile.Palette;
            int
                imageSize = end - FileHeaderSize - Win3HeaderSize - (palette == null ? 0 : palette.Length * 4);
            stream.Seek(imageSizePosition, global::Palettes.Compression.A);
            stream.WriteInt32(imageSize);
            }
        stream.Seek((long)end, global::Palettes.Compression.A);
        }
    }

//*****************************************************************************
// Writes the LUT to the file.
//
// <param name="palette">
// Color table for the image
// </param>
//
// <param name="stream">
// file to save in
// </param>
//
// <param name="hasReserved">
// True to write four bytes per entry
// </param>
private void WritePalette( ImGearRGBQuad[] palette, BinaryStream stream, bool hasReserved )
    {
    if (palette == null)
        return;

    if (hasReserved)
        {
        for (int index = 0; index < palette.Length; index++)
            {
            stream.WriteByte(palette[index].Blue);
            stream.WriteByte(palette[index].Green);
            stream.WriteByte(palette[index].Red);
            stream.WriteByte(palette[index].Reserved);
            }
        return;
        }
    for (int index = 0; index < palette.Length; index++)
        {
        stream.WriteByte(palette[index].Blue);
        stream.WriteByte(palette[index].Green);
        stream.WriteByte(palette[index].Red);
        }
    }

    public MetadataFields GetMetadataFields( ImGearRasterPage page, ImGearMetadataFormats format, int tag )
        {
        return GetMetadataFields( page.Metadata, format, tag );
        }

    private MetadataFields GetMetadataFields( ImGearMetadataHead metadata, ImGearMetadataFormats format, int tag )
        {
        var
            fields = new MetadataFields();
        var
            child = metadata.Child;
        if (child != null && child is ImGearMetadataTree)
            {
            var
                tree = (ImGearMetadataTree)child;
            if (tree.Format == format && tree.Tag == tag)
                {
                foreach (var node in tree.Children)
                    {
                    if (node is ImGearMetadataLeaf)
                        {
                        var
                            leaf = (ImGearMetadataLeaf)node;
                        if (leaf.Format != ImGearMetadataFormats.BMP)
                            break;
                        if (!(leaf.Data is Int32))
                            break;
                        switch ((ImGearBMPTagIDs)leaf.Tag)
                            {
                            case (ImGearBMPTagIDs.CLRUSED):
                                fields.ClrUsed = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.CLRIMPORTANT):
                                fields.ClrImportant = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.RECORDING):
                                fields.Recording = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.RENDERING):
                                fields.Rendering = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.SIZE1):
                                fields.Size1 = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.SIZE2):
                                fields.Size2 = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.COLORENCODING):
                                fields.ColorEncoding = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.IDENTIFIER):
                                fields.Identifier = leaf.Data;
                                break;
                            case (ImGearBMPTagIDs.UNITS):
                                fields.Units = leaf.Data;
                                break;
                            }
                        }
                    }
                }
            }
        return fields;
        }

    public void WriteInfoHeader( BinaryStream stream, BitmapOptions options, MetadataFields fields, BitmapPage header,
        SaveContext saveContext, ImGearRasterPage page, ConversionContext context, ImGearRGBQuad[] palette, out long imageSizePosition )
        {
        var
            resolution = (ImGearResolution)page.DIB.ImageResolution;
        resolution.ConvertUnits( ImGearResolutionUnits.METERS );

        header.InfoHeader.HeaderSize = Win3HeaderSize;          // header size
        header.InfoHeader.Width = page.DIB.Width;               // width of raster (pixels)
        header.InfoHeader.Height = page.DIB.Height;             // height of raster (pixels)
        header.InfoHeader.Planes = 1;                           // number of planes: always 1
        header.InfoHeader.BitCount = (short) SumDepths(context.Depths);   // bits per pixel
        if (header.InfoHeader.BitCount < 0x00000010 && header.InfoHeader.BitCount >= 0x00000009)
            header.InfoHeader.BitCount = 0x00000010;
        header.InfoHeader.Compression = saveContext.ChannelLayout;
        header.InfoHeader.SizeImage = 0;
        header.InfoHeader.XPelsPerMeter = resolution.Units == ImGearResolutionUnits.NONE ? 0 : 
            (Int32) ((double) resolution.XNumerator / (double) resolution.XDenominator + 0.5);
        header.InfoHeader.YPelsPerMeter = resolution.Units == ImGearResolutionUnits.NONE ? 0 : 
            (Int32) ((double) resolution.YNumerator / (double) resolution.YDenominator + 0.5);
        header.InfoHeader.ClrUsed = fields.ClrUsed == null ? 0 : (Int32) fields.ClrUsed;
        header.InfoHeader.ClrImportant = fields.ClrImportant == null ? 0 : (Int32) fields.ClrImportant;
        if (options.IsTopDown)
            header.InfoHeader.Height = -header.InfoHeader.Height;

        // Writing header values
        stream.WriteInt32( header.InfoHeader.HeaderSize );

        stream.WriteInt32( header.InfoHeader.Width );
        stream.WriteInt32( header.InfoHeader.Height );
        stream.WriteInt16( header.InfoHeader.Planes );
        stream.WriteInt16( header.InfoHeader.BitCount );

        stream.WriteInt32( header.InfoHeader.Compression );

        // save current position since the image size is written when the
        // data has been written
        imageSizePosition = stream.Position();
        stream.WriteInt32( header.InfoHeader.SizeImage );
        stream.WriteInt32( header.InfoHeader.XPelsPerMeter );
        stream.WriteInt32( header.InfoHeader.YPelsPerMeter );
        stream.WriteInt32( header.InfoHeader.ClrUsed );
        stream.WriteInt32( header.InfoHeader.ClrImportant );

        // write LUT to file
        this.WritePalette( palette, stream, true );
        }

//*****************************************************************************
// Writes the file header and the image header with the LUT
//
// <param name="page">
// Image page
// </param>
//
// <param name="stream">
// The image file
// </param>
//
// <param name="options">
// Format-specific attributes
// </param>
//
// <param name="context">
// Conversion of the page for saving
// </param>
private void WriteHeaders( ImGearRasterPage page, BinaryStream stream,
    BitmapOptions options, ConversionContext context,
    out long sizePosition, out long imageSizePosition
    )
    {
    sizePosition = imageSizePosition = 0;
    // Get Metadata
    MetadataFields
        fields = GetMetadataFields( page, ImGearMetadataFormats.BMP, 1 );

    ImGearRGBQuad[]
        palette = context.Profile.Palette;

    SaveContext
        saveContext = (SaveContext)context.Tag;

    stream.ByteOrder(DrawMode.DrawNone);

    BitmapPage
        header = new BitmapPage();

    // Write File Header
    header.FileHeader.Type = BitmapSignature;

    header.FileHeader.Size = 0;
    header.FileHeader.Reserved1 = 0;
    header.FileHeader.Reserved2 = 0;
    Int32
        paletteSize = palette == null ? 0 : palette.Length * (options.HeaderVersion == 0 ? 3 : 4);
    header.FileHeader.OffBits = FileHeaderSize + paletteSize;
    switch (options.HeaderVersion)
        {
        case (0):
            header.FileHeader.OffBits += CoreHeaderSize;
            break;
        case (1):
            header.FileHeader.OffBits += Win3HeaderSize;
            break;
        case (2):
            header.FileHeader.OffBits += Os2V2HeaderSize;
            break;
        default:
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.WF(), options.HeaderVersion);
            break;
        }

    stream.WriteInt16(header.FileHeader.Type);
    // save current position since the file size is written when the data
    // has been written
    sizePosition = stream.Position();
    stream.WriteInt32(header.FileHeader.Size);
    stream.WriteInt16(header.FileHeader.Reserved1);
    stream.WriteInt16(header.FileHeader.Reserved2);
    stream.WriteInt32(header.FileHeader.OffBits);

    ImGearResolution
        resolution = (ImGearResolution) page.DIB.ImageResolution;
    resolution.ConvertUnits( ImGearResolutionUnits.METERS );

    switch (options.HeaderVersion)
        {
        case (0):
            header.CoreHeader.HeaderSize = CoreHeaderSize;
            header.CoreHeader.Width = (short)page.DIB.Width;
            header.CoreHeader.Height = (short)page.DIB.Height;
            header.CoreHeader.Planes = 1;
            header.CoreHeader.BitCount = (short)SumDepths(context.Depths);
            if (header.CoreHeader.BitCount < 16 && header.CoreHeader.BitCount >= 9)
                header.CoreHeader.BitCount = 16;

            stream.WriteInt32(header.CoreHeader.HeaderSize);
            stream.WriteInt16(header.CoreHeader.Width);
            stream.WriteInt16(header.CoreHeader.Height);
            stream.WriteInt16(header.CoreHeader.Planes);
            stream.WriteInt16(header.CoreHeader.BitCount);

            // Write LUT
            WritePalette(palette, stream, false);
            break;
        case (1):
            WriteInfoHeader(stream, options, fields, header, saveContext, page, context, palette, out imageSizePosition);
            break;

        case (2):
            header.Os2Header.HeaderSize = Os2V2HeaderSize;
            header.Os2Header.Width = page.DIB.Width;
            header.Os2Header.Height = page.DIB.Height;
            header.Os2Header.Planes = 1;
            header.Os2Header.BitCount = (short)SumDepths(context.Depths);
            if (header.Os2Header.BitCount < 16 && header.Os2Header.BitCount >= 9)
                header.Os2Header.BitCount = 16;
            header.Os2Header.Compression = saveContext.ChannelLayout;

            header.Os2Header.ImageSize = 0;
            header.Os2Header.XPelsPerMeter = (Int32) ( (double) resolution.XNumerator / (double) resolution.XDenominator + 0.5 );
            header.Os2Header.YPelsPerMeter = (Int32) ( (double) resolution.YNumerator / (double) resolution.YDenominator + 0.5 );
            header.Os2Header.ClrUsed = fields.ClrUsed == null ? 0 : (Int32) fields.ClrUsed;
            header.Os2Header.ClrImportant = fields.ClrImportant == null ? 0 : (Int32) fields.ClrImportant;
            header.Os2Header.Units = fields.Units == null ? (short) 0 : (short) (Int32) fields.Units;
            header.Os2Header.Reserved = 0;
            header.Os2Header.Recording = fields.Recording == null ? (short) 0 : (short) (Int32) fields.Recording;
            header.Os2Header.Rendering = fields.Rendering == null ? (short) 0 : (short) (Int32) fields.Rendering;
            header.Os2Header.Size1 = fields.Size1 == null ? 0 : (Int32) fields.Size1;
            header.Os2Header.Size2 = fields.Size2 == null ? 0 : (Int32) fields.Size2;
            header.Os2Header.ColorEncoding = fields.ColorEncoding == null ? 0 : (Int32) fields.ColorEncoding;
            header.Os2Header.Identifier = fields.Identifier == null ? 0 : (Int32) fields.Identifier;

            // image size of uncompressed data
            if (saveContext.ChannelLayout == 0x00000000)
                header.Os2Header.ImageSize = page.DIB.Height * LineSize(page.DIB.Width, (int)header.Os2Header.BitCount);

            if (options.IsTopDown)
                header.Os2Header.Height = -header.Os2Header.Height;

            stream.WriteInt32( header.Os2Header.HeaderSize );
            stream.WriteInt32( header.Os2Header.Width );
            stream.WriteInt32( header.Os2Header.Height );
            stream.WriteInt16( header.Os2Header.Planes );
            stream.WriteInt16( header.Os2Header.BitCount );
            stream.WriteInt32( header.Os2Header.Compression );
            stream.WriteInt32( header.Os2Header.ImageSize );
            stream.WriteInt32( header.Os2Header.XPelsPerMeter );
            stream.WriteInt32( header.Os2Header.YPelsPerMeter );
            stream.WriteInt32( header.Os2Header.ClrUsed );
            stream.WriteInt32( header.Os2Header.ClrImportant );

            stream.WriteInt16( header.Os2Header.Units );
            stream.WriteInt16( header.Os2Header.Reserved );
            stream.WriteInt16( header.Os2Header.Recording );
            stream.WriteInt16( header.Os2Header.Rendering );
            stream.WriteInt32( header.Os2Header.Size1 );
            stream.WriteInt32( header.Os2Header.Size2 );
            stream.WriteInt32( header.Os2Header.ColorEncoding );
            stream.WriteInt32( header.Os2Header.Identifier );

            WritePalette(palette, stream, true);
            break;

        default:
            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.WF(), options.HeaderVersion);
            break;
        }
    }

//*****************************************************************************
// Saves the actual bitmap data to the file
//
// <param name="page">
// Image page
// </param>
//
// <param name="stream">
// Save bitmap data here
// </param>
//
// <param name="options">
// Format-specific attributes
// </param>
//
// <param name="context">
// Conversion of the page for saving
// </param>
public void WriteRasterData( ImGearRasterPage page, BinaryStream stream, BitmapOptions options,
    ConversionContext context )
    {
    SaveContext
        saveContext = (SaveContext)context.Tag;

    int
        lineSize = LineSize(page.DIB.Width, SumDepths(context.Depths));
    RowCodecBase
        rowCodec = new RowCodecBase(options.IsTopDown, page.DIB.Height, lineSize);

    int
        row;
    // bitmaps can be saved upside down, too, so that pixels order starts from
    // the top
    if (options.IsTopDown)
       {
       for (row = 0; row < page.DIB.Height; row++)
           // call appropriate delegate
           saveContext.RowHandler(page, stream, context, row, rowCodec);
       }
    else
       {
       row = page.DIB.Height;
       while (row-- != 0)
           {
           saveContext.RowHandler(page, stream, context, row, rowCodec);
           }
       }
    }

//*****************************************************************************
// Writes a 1-bit row
private void WriteMonoRow( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    BitPacker.A( (int[])raster.Content, rowCodec.Buffer, raster.Offset, rowCodec.Height );
    stream.WriteBytes( rowCodec.Buffer );
    }

//*****************************************************************************
// Writes a 4-bit row
private void WriteNibbleRow( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    BitPacker.C(
        (byte[])raster.Content, raster.Offset, rowCodec.Buffer, rowCodec.Height, page.DIB.Width
        );
    stream.WriteBytes( rowCodec.Buffer );
    }

//*****************************************************************************
// Writes an 8-bit row
private void WriteByteRow( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    stream.Write( (byte[])raster.Content, raster.Offset, rowCodec.Height );
    }

//*****************************************************************************
// Sum of the channel depths
private int SumDepths( int[] depths )
    {
    int
        sum = 0x00000000;
    for (int index = 0x00000000; index < depths.Length; index++)
        sum += depths[index];
    return sum;
    }

//*****************************************************************************
// Writes a 24-bit row; the channel order is reversed when saving.
private void WriteRgbRow( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    Array.Copy( (byte[])raster.Content, raster.Offset, rowCodec.Buffer, 0, rowCodec.Height );
    BitPacker.A( rowCodec.Buffer, 0x00000000, page.DIB.Width );
    stream.Write( rowCodec.Buffer, 0x00000000, rowCodec.Height );
    }

//*****************************************************************************
// Writes a 16-bit row
private void WriteRgb16Row( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    }

//*****************************************************************************
// Writes a 32-bit row
private void WriteRgb32Row( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    }

//*****************************************************************************
// Writes an RLE-4 compressed row
private void WriteRle4Row( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    var
        encoder = new PairRowEncoder( rowCodec.Width );
    encoder.EncodeRows3(stream, (byte[])raster.Content, raster.Offset, page.DIB.Width, row);
    }

//*****************************************************************************
// Writes an RLE-8 compressed row
private void WriteRle8Row( ImGearRasterPage page, BinaryStream stream,
    ConversionContext context, int row, RowCodecBase rowCodec )
    {
    ImGearArrayRef
        raster = context.Layout( page.DIB, row, context );
    var
        encoder = new SingleRunEncoder( rowCodec.Width );
    encoder.EncodeRows2(stream, (byte[])raster.Content, raster.Offset, LineSize(page.DIB.Width, 8), row);
    }

//*****************************************************************************
// Get RGBA mask structure.
//
// <param name="depths">
// Channel depths.
// </param>
//
// <param name="bitCount">
// Bits per pixel.
// </param>
//
// <returns>
// Array[4] of zero masks.
// </returns>
private int[] GetChannelMasks( int[] depths, int bitCount )
    {
    int[]
        masks = new int[] { 0, 0, 0, 0 };
    return masks;
    }

//*****************************************************************************
// Create the conversion of the page used for saving.
//
// <param name="page">
// The page to save
// </param>
//
// <param name="options">
// Format-specific attributes.
// </param>
//
// <param name="compression">
// Requested compression.
// </param>
//
// <param name="saveOptions">
// Customize output options.
// </param>
//
// <returns>
// The conversion or null if the page can't be saved with these settings.
// </returns>
public override ConversionContext CreateWriter(
   ImGearRasterPage page, LoadParameters options,
   ImGearCompressions compression, ImGearSaveOptions saveOptions, bool convert )
   {
   var
       bitmapOptions = (BitmapOptions) options;

   bool
       unsupported = false;
   if (compression != ImGearCompressions.NONE)
        {
        if (compression != ImGearCompressions.RLE)
           return null;
        else
           {
           if (bitmapOptions.HeaderVersion != 1)
              unsupported = true;
           }
        }

   // set of formats added as candidates besides the indexed ones
   int
       formats = 0;

   if ((bitmapOptions.HeaderVersion == 0x00000000) || (bitmapOptions.HeaderVersion == 0x00000002))
        {
        if ((bitmapOptions.IsTopDown) && (bitmapOptions.HeaderVersion == 0x00000000))
            unsupported = true;
        formats = 1;
        }
   else
        {
        bitmapOptions.HeaderVersion = 0x00000001;
        if (compression == ImGearCompressions.RLE)
            {
            if (bitmapOptions.IsTopDown)
                unsupported = true;
            }
        else
            formats = 3;
        }

   if (unsupported)
        return null;

   ArrayList
       candidates = new ArrayList();

   if ((formats & 1) != 0)
       {
       candidates.Add( new ChannelSpec( ImGearColorSpaceIDs.I, 1, 0, new SaveContext( SaveFormatKind.Mono1 ) ) );
       candidates.Add( new ChannelSpec( ImGearColorSpaceIDs.RGB, 8, 0, new SaveContext( SaveFormatKind.Rgb24 ) ) );
       }
   candidates.Add( new ChannelSpec( ImGearColorSpaceIDs.I, 4, 0, new SaveContext( SaveFormatKind.Indexed4 ) ) );
   candidates.Add( new ChannelSpec( ImGearColorSpaceIDs.I, 8, 0, new SaveContext( SaveFormatKind.Indexed8 ) ) );

   var
       context = ConversionMatcher.PrepareSave( page, candidates, saveOptions, convert );

   if (context == null)
        return null;

   var
       saveContext = (SaveContext) context.Tag;

   switch (saveContext.SaveFormat)
       {
        case (SaveFormatKind.Mono1):
            saveContext.ChannelLayout = 0;
            saveContext.RowHandler = new RowWriter(WriteMonoRow);
            break;
        case (SaveFormatKind.Indexed4):
            if (compression == ImGearCompressions.RLE)
                {
                saveContext.ChannelLayout = 2;
                saveContext.RowHandler = new RowWriter(WriteRle4Row);
                }
            else
                {
                saveContext.ChannelLayout = 0;
                saveContext.RowHandler = new RowWriter(WriteNibbleRow);
                }
            break;
        case (SaveFormatKind.Indexed8):
            if (compression == ImGearCompressions.RLE)
                {
                saveContext.ChannelLayout = 1;
                saveContext.RowHandler = new RowWriter(WriteRle8Row);
                }
            else
                {
                saveContext.ChannelLayout = 0;
                saveContext.RowHandler = new RowWriter(WriteByteRow);
                }
            break;
        case (SaveFormatKind.Rgb24):
            saveContext.ChannelLayout = 0;
            saveContext.RowHandler = new RowWriter(WriteRgbRow);
            break;
        case (SaveFormatKind.Rgb16):
            int[]
                masks = GetChannelMasks( context.Depths, 0x00000010 );
            saveContext.RedMask = masks[0];
            saveContext.GreenMask = masks[1];
            saveContext.BlueMask = masks[2];

            saveContext.RowHandler = new RowWriter(WriteRgb16Row);
            if ((saveContext.RedMask == Red555Mask)
                && (saveContext.GreenMask == Green555Mask)
                && (saveContext.BlueMask == Blue555Mask))
                saveContext.ChannelLayout = 0;
            else
                saveContext.ChannelLayout = 3;
            break;

        case (SaveFormatKind.Rgb32):
            masks = this.GetChannelMasks( context.Depths, 0x00000020 );
            saveContext.RedMask = masks[0x00000000];
            saveContext.GreenMask = masks[0x00000001];
            saveContext.BlueMask = masks[0x00000002];
            if (masks.Length == 0x00000004)
                {
                saveContext.AlphaMask = masks[0x00000003];
                }

            saveContext.RowHandler = new RowWriter(this.WriteRgb32Row);
            saveContext.ChannelLayout = 3;
            break;
        default:
            ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.Wf() );
            break;
        }

   return context;
   }

//*****************************************************************************
// Describes attributes of one page of a BMP file.
public class BitmapPage : ImageDataBase
    {
    public BitmapFileHeader FileHeader;
    public int PageKind;
    public BitmapCoreHeader CoreHeader;
    public BitmapInfoHeader InfoHeader;
    public Os2InfoHeader Os2Header;
    public Int64 PageStart;
    public int RedMask;
    public int GreenMask;
    public int BlueMask;
    public int AlphaMask;
    public int XPelsPerMeter;
    public int YPelsPerMeter;

    public PageWriter WriteHandler;
    public bool FlipRows;
    public bool IsGray16;
    public ImGearCompressions CompressionType;

    public override ImGearCompressions Compression
       {
       get
           {
           return CompressionType;
           }
       }
    }

//*****************************************************************************
// Options of the BMP format.
public class BitmapOptions : LoadParameters
    {
    public bool IsTopDown;
    public int HeaderVersion;
    public bool UseBitfields;
    public int CompressionMode;
    }

//*****************************************************************************
// Values read from the metadata for saving.
public class MetadataFields
    {
    public object ClrUsed;
    public object ClrImportant;
    public object Recording;
    public object Rendering;
    public object Size1;
    public object Size2;
    public object ColorEncoding;
    public object Identifier;
    public object Units;
    }

//*****************************************************************************
// Helper storage for the format chosen for saving.
public class SaveContext
    {
    public SaveFormatKind SaveFormat;

    public RowWriter RowHandler;
    public int ChannelLayout;
    public int RedMask;
    public int GreenMask;
    public int BlueMask;
    public int AlphaMask;

    public SaveContext( SaveFormatKind saveFormat )
      {
      SaveFormat = saveFormat;
      }
    }

//*****************************************************************************
// Entry of a bitmap array file.
private struct MultiPageEntry
    {
    public short Tag;
    public Int32 Size;
    public Int32 NextOffset;
    public short Width;
    public short Height;
    }

//*****************************************************************************
// storage of BITMAPCOREHEADER
public struct BitmapCoreHeader
    {
    public Int32 HeaderSize;      // structure size
    public short Width;
    public short Height;
    public short Planes;      // always = 1
    public short BitCount;
    }

//*****************************************************************************
// storage of the OS/2 2.x bitmap header
public struct Os2InfoHeader
    {
    public Int32
        HeaderSize;	// size of these data in bytes
    public Int32
        Width;	// width,  pix
    public Int32
        Height;	// height, pix
    public short
        Planes;	// number of planes ALWAYS = 1
    public short
        BitCount;	// bitcount
    public Int32
        Compression;	// compression type
    public Int32
        ImageSize;	// image size
    public Int32
        XPelsPerMeter;	// horizontal resolution
    public Int32
        YPelsPerMeter;	// vertical resolution
    public Int32
        ClrUsed;	// used LUT entries
    public Int32
        ClrImportant;	// important LUT entries

    public short Units;
    public short Reserved;
    public short Recording;
    public short Rendering;
    public Int32 Size1;
    public Int32 Size2;
    public Int32 ColorEncoding;
    public Int32 Identifier;
    }

//*****************************************************************************
// Formats used for saving.
public enum SaveFormatKind
    {
    Mono1 = 0x1,
    Indexed4 = 0x2,
    Indexed8 = 0x3,
    Rgb24 = 0x4,
    Rgb16 = 0x5,
    Rgb32 = 0x6
    }

// storage of BITMAPFILEHEADER
public struct BitmapFileHeader
    {
    public short Type;      // must be "BM"
    public Int32 Size;   // file size
    public short Reserved1;  // not used
    public short Reserved2;  // not used
    public Int32 OffBits; // offset to raster data in file
    }

//*****************************************************************************
// storage of BITMAPINFOHEADER
public struct BitmapInfoHeader
    {
    public Int32 HeaderSize;      // structure size
    public Int32 Width;		// raster width, pixels
    public Int32 Height;		// raster height, pixels
    public short Planes;		// always = 1
    public short BitCount;		// bit count per pixel
    public Int32 Compression;			// compression type
    public Int32 SizeImage;			// bitmap size in bytes
    public Int32 XPelsPerMeter;			// horizontal resolution, pixels/meter
    public Int32 YPelsPerMeter;			// vertical resolution, pixels/meter
    public Int32 ClrUsed;			// used colors, 0 - default
    public Int32 ClrImportant;			// important colors, 0 - all colors are important
    }

//*****************************************************************************
// Helper delegate to read the pixel data of a page.
public delegate void PageWriter( ImGearRasterPage page, BinaryStream stream, BitmapPage bitmapPage );

//*****************************************************************************
// Helper delegate to save one row of a page.
public delegate void RowWriter( ImGearRasterPage page, BinaryStream stream, 
   ConversionContext context, int row, RowCodecBase rowCodec );
}
}

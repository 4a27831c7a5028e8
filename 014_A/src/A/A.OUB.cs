/*
 * Reads, writes and copies bitmap images: single files, files with no file header, and chained
 * array files holding several pages. Detection (JP) and page counting (WO) look only at the
 * leading signature or header size. Loading takes three steps on one shared IUB: RP parses the
 * headers and palette, UP builds the raster page and picks a row reader delegate, and TP seeks to
 * the pixel data and runs that delegate. Saving runs GQ to choose a conversion and a row writer,
 * then EQ writes the headers with placeholder sizes, writes the rows through WQ and patches the
 * sizes. IP copies a file while changing only the header's colors-important field.
 */
using System;
using System.IO;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;
using ByteOrder = A.ABB;

namespace A
{

/// <summary>
/// Format handler for bitmap files. It keeps no per-image state between calls, because each image's
/// state travels in the IUB, JUB and NUB objects passed between its methods.
/// </summary>
internal class OUB : LY
{
    private const short BitmapFileSignature = 19778;
    private const short ArraySignature = 16706;
    private const short FileHeaderSize = 14;
    private const short CoreHeaderSize = 12;
    public const short BI = 40;
    private const int InfoHeaderSize = 40;
    /// <summary>
    /// The 40-byte header size with its bytes reversed (0x28000000). JP accepts it so that a
    /// header-size field stored in the other byte order is still detected.
    /// </summary>
    private const int InfoHeaderSizeSwapped = 671088640;
    private const short Os2HeaderSize = 64;
    private const short V4HeaderSizeShort = 108;
    private const int V4HeaderSize = 108;
    private const int V4HeaderSizeSwapped = 1811939328;
    private const short V5HeaderSizeShort = 124;
    private const int V5HeaderSize = 124;
    private const int V5HeaderSizeSwapped = 2080374784;
    /// <summary>
    /// The 5-5-5 masks (0x7C00, 0x03E0, 0x001F) are the defaults for 16-bit data with no
    /// compression. The 5-6-5 masks below replace bitfields whose masks overlap.
    /// </summary>
    private const int Red555Mask = 31744;
    private const int Green555Mask = 992;
    private const int Blue555Mask = 31;
    private const int Red565Mask = 63488;
    private const int Green565Mask = 2016;
    private const int Blue565Mask = 31;
    private const int Red888Mask = 16711680;
    private const int Green888Mask = 65280;
    private const int Blue888Mask = 255;
    private const short HeaderTypeCore = 0;
    private const short HeaderTypeInfo = 1;
    private const short HeaderTypeOs2 = 2;
    private const short CompressionRgb = 0;
    private const short CompressionRle8 = 1;
    private const short CompressionRle4 = 2;
    private const short CompressionBitfields = 3;

    /// <summary>
    /// Format info has to be set up before the control parameters, which PP later reads back by
    /// name when it builds the options.
    /// </summary>
    public OUB()
    {
        InitializeFormatInfo();
        InitializeControlParameters();
    }

    /// <summary>
    /// Kind of output row chosen in GQ. A is 1-bit indexed, B is 4-bit, C is 8-bit, D is 24-bit
    /// RGB, and E and F are the masked 16-bit and 32-bit layouts.
    /// </summary>
    public enum MUB
    {
        A = 1,
        B = 2,
        C = 3,
        D = 4,
        E = 5,
        F = 6
    }

    /// <summary>
    /// Row reader chosen by UP and run by TP. It fills every row of the page from the stream, at
    /// the position that TP has already set.
    /// </summary>
    public delegate void HUB(ImGearRasterPage page, VDB stream, OUB.IUB hdr);

    /// <summary>
    /// Row writer chosen by GQ and called once per row by WQ, with the row index and the TUB shared
    /// by all rows.
    /// </summary>
    public delegate void LUB(ImGearRasterPage page, VDB stream, XY convInfo, int rastNum, TUB BMPEncoder);

    /// <summary>
    /// Decoding state shared by RP, UP and TP. It holds the parsed headers, the stream start, the
    /// channel masks, the orientation flag and the chosen reader.
    /// </summary>
    public class IUB : IY
    {
        /// <summary>
        /// File header: the signature, the size fields and the data offset. After RP runs, the data
        /// offset is absolute in the stream, and 0 means there is no file header.
        /// </summary>
        public OUB.DUB OH;
        /// <summary>
        /// Header kind: 0 is the 12-byte core header in PH, 1 is the 40/108/124-byte header in QH,
        /// and 2 is the 64-byte header in RH. UP switches on this value.
        /// </summary>
        public int YD;
        public OUB.EUB PH;
        public OUB.FUB QH;
        public OUB.GUB RH;
        /// <summary>
        /// Stream position where this image starts. The array-file offsets are measured from here,
        /// and so is the data offset.
        /// </summary>
        public long SH;
        /// <summary>
        /// TH, UH, VH and WH are the channel bit masks used by the masked 16-bit and 32-bit readers
        /// and by GetMaskBitCount.
        /// </summary>
        public int TH;
        public int UH;
        public int VH;
        public int WH;
        /// <summary>
        /// XH and YH hold the two extra ints that ABB reads only when the 12-bit gray mode is on.
        /// </summary>
        public int XH;
        public int YH;
        public HUB VD;
        /// <summary>
        /// True when the stored height was negative, meaning rows run top to bottom. The readers
        /// then fill row i directly and do not mirror it.
        /// </summary>
        public bool ZH;
        /// <summary>
        /// Set by ABB for 16-bit data with no compression when options P and Q request the 12-bit
        /// gray mode.
        /// </summary>
        public bool AI;
        public ImGearCompressions RG;

        /// <summary>
        /// Compression reported to callers, set at the end of UP from the header's compression
        /// code.
        /// </summary>
        public override ImGearCompressions ZK
        {
            get
            {
                return this.RG;
            }
        }
    }

    /// <summary>
    /// Options built by PP from the control parameters. EQ, GQ, WQ and the header writers read
    /// them, and ABB reads them when loading.
    /// </summary>
    public class JUB : BY
    {
        /// <summary>
        /// When true, the writer negates the stored height and WQ emits rows from top to bottom.
        /// </summary>
        public bool N;
        /// <summary>
        /// Header kind to write: 0 is the 12-byte core header, 1 is the 40-byte header and 2 is the
        /// 64-byte header. GQ forces any other value to 1.
        /// </summary>
        public int O = 0;
        /// <summary>
        /// P together with Q == 1 turns on the 12-bit gray mode in ABB for uncompressed 16-bit
        /// input.
        /// </summary>
        public bool P;
        public int Q;
    }

    /// <summary>
    /// Values of metadata tags 108 through 116 collected by ReadHeaderTags. A field stays null when
    /// its tag is absent.
    /// </summary>
    public class KUB
    {
        public object A;
        public object B;
        public object C;
        public object D;
        public object E;
        public object F;
        public object G;
        public object H;
        public object I;
    }

    /// <summary>
    /// Write-side conversion record that rides in XY.G from GQ to WQ and the header writers.
    /// </summary>
    public class NUB
    {
        public MUB A;
        /// <summary>
        /// Row writer delegate, called once per row by WQ.
        /// </summary>
        public LUB B;
        /// <summary>
        /// Compression code written into the header: 0 for none, 1 for RLE 8-bit, 2 for RLE 4-bit
        /// and 3 for bitfields, as GQ assigns them.
        /// </summary>
        public int C = 0;
        /// <summary>
        /// D, E, F and G are the channel masks kept for the masked 16-bit and 32-bit kinds.
        /// </summary>
        public int D;
        public int E;
        public int F;
        public int G;

        public NUB(MUB A)
        {
            this.A = A;
        }
    }

    /// <summary>
    /// The 14-byte entry that starts each page of an array file. NextOffset is measured from the
    /// image start, and 0 marks the last page.
    /// </summary>
    private struct ArrayFileHeader
    {
        public short Type;
        public int Size;
        public int NextOffset;
        public short ScreenWidth;
        public short ScreenHeight;
    }

    /// <summary>
    /// File header: A is the signature, B is the file size, C and D are two shorts, and E is the
    /// pixel data offset.
    /// </summary>
    public struct DUB
    {
        public short A;
        public int B;
        public short C;
        public short D;
        public int E;
    }

    /// <summary>
    /// Core header: A is the header size, then width, height, planes and bit count, all stored as
    /// shorts.
    /// </summary>
    public struct EUB
    {
        public int A;
        public short B;
        public short C;
        public short D;
        public short E;
    }

    public struct FUB
    {
        public int A;
        public int B;
        public int C;
        public short D;
        public short E;
        public int F;
        public int G;
        public int H;
        public int I;
        public int J;
        public int K;
    }

    /// <summary>
    /// The 64-byte header kind. Its first eleven fields mirror FUB, and fields L through S are
    /// extra values that are written out as metadata tags 110 through 116.
    /// </summary>
    public struct GUB
    {
        public int A;
        public int B;
        public int C;
        public short D;
        public short E;
        public int F;
        public int G;
        public int H;
        public int I;
        public int J;
        public int K;
        public short L;
        public short M;
        public short N;
        public short O;
        public int P;
        public int Q;
        public int R;
        public int S;
    }

    /// <summary>
    /// Detects the format from the first four bytes. It accepts either of the two file signatures,
    /// or a bare header whose first int is 40 in either byte order.
    /// </summary>
    public override bool JP(VDB A)
    {
        // Fewer than four bytes available means no match, because the header-size test needs a
        // full int.
        if (!A.KB(4L))
        {
            return false;
        }
        // Byte order has to be set before the first multi-byte read, so that the signature and the
        // size compare against fixed values.
        A.BC = ByteOrder.B;
        short signature = A.DC();
        if (signature == 19778 || signature == 16706)
        {
            return true;
        }
        // Steps back over the two bytes just read, so the int is read from the very start of the
        // data.
        A.OB(-2L, RDB.B);
        int headerSize = A.FC();
        if (headerSize == 40 || headerSize == 671088640)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Counts pages. A plain file reports 1 page, while an array file is walked along its
    /// NextOffset chain and counted one entry at a time.
    /// </summary>
    public override int WO(VDB A, BY B)
    {
        ArrayFileHeader arrayHeader;
        int pageCount = 1;
        long start = A.GB;
        A.BC = ByteOrder.B;
        arrayHeader = new ArrayFileHeader();
        arrayHeader.Type = A.DC();
        // 16706 is the array signature (ArraySignature). Any other first value leaves the count at
        // 1.
        if (arrayHeader.Type == 16706)
        {
            A.OB(-2L, RDB.B);
            try
            {
                pageCount = 0;
                // Each pass reads one whole 14-byte entry before counting it, so an entry cut
                // short by the end of the stream is never counted.
                while (true)
                {
                    arrayHeader.Type = A.DC();
                    arrayHeader.Size = A.FC();
                    arrayHeader.NextOffset = A.FC();
                    arrayHeader.ScreenWidth = A.DC();
                    arrayHeader.ScreenHeight = A.DC();
                    pageCount++;
                    if (arrayHeader.NextOffset == 0)
                    {
                        break;
                    }
                    // The next entry sits at start + NextOffset, an absolute seek. For example,
                    // with start 0 and NextOffset 500, reading resumes at byte 500.
                    A.OB(start + (long)arrayHeader.NextOffset, RDB.A);
                }
            }
            catch (EndOfStreamException)
            {
                // A truncated chain gives a warning instead of an error, and the method returns
                // the pages counted so far.
                ImGearWarning.D(ImGearErrorCodes.PAGE_INVALID, GFC.B(1));
            }
            finally
            {
                // Rewinds to position 0 after counting, whether or not it succeeded.
                A.OB(0L, RDB.A);
            }
        }
        return pageCount;
    }

    /// <summary>
    /// Row length in bytes, padded to a multiple of 4. For example, width 10 at 24 bits gives 240 +
    /// 31 = 271, masked down to 256 bits, which is 32 bytes for 30 bytes of pixels.
    /// </summary>
    private static int GetStride(int width, int bitsPerPixel)
    {
        return (width * bitsPerPixel + 31 & -32) >> 3;
    }

    /// <summary>
    /// Fills the base-class format descriptors: the format id and three text entries taken from the
    /// GFC string table.
    /// </summary>
    private void InitializeFormatInfo()
    {
        this.A = ImGearFormats.BMP;
        base.B = GFC.B(84);
        base.C = GFC.B(91);
        base.D = GFC.B(140); 
        base.F = GFC.B(163); 
    }

    /// <summary>
    /// Registers four control parameters with defaults false, 1, false and 0. PP reads them back by
    /// the same names into JUB.N, O, P and Q, in that order.
    /// </summary>
    private void InitializeControlParameters()
    {
        G.B(new ImGearControlParameter(GFC.B(182), false));
        G.B(new ImGearControlParameter(GFC.B(203), 1));
        G.B(new ImGearControlParameter(GFC.B(212), false));
        G.B(new ImGearControlParameter(GFC.B(255), 0));
    }

    /// <summary>
    /// Takes a snapshot of the current control parameter values. Later changes to the parameters do
    /// not affect a JUB that has already been built.
    /// </summary>
    public override BY PP()
    {
        return new JUB()
        {
            N = (bool)G.GetByName(GFC.B(182)).Value,
            O = (int)G.GetByName(GFC.B(203)).Value,
            P = (bool)G.GetByName(GFC.B(212)).Value,
            Q = (int)G.GetByName(GFC.B(255)).Value
        };
    }

    /// <summary>
    /// Builds an empty raster page from the header that RP parsed. It chooses the color space and
    /// channel depths, stores the matching reader in header.VD and sets header.RG. It must run
    /// before TP.
    /// </summary>
    public override ImGearRasterPage UP(IY A)
    {
        int height = 0;
        int width = 0;
        short bitCount = 0;
        short compression = 0;
        int[] channelDepths = null;
        ImGearResolution resolution = default(ImGearResolution);
        IUB header = (IUB)A;
        resolution.Units = ImGearResolutionUnits.METERS;
        ImGearRasterPage result = null;
        // Core headers hold no resolution, so case 0 reports 0/1. The other two kinds copy the X
        // and Y resolution, with units set to meters above.
        switch (header.YD)
        {
            case 0:
                resolution.YNumerator = (resolution.XNumerator = 0);
                resolution.YDenominator = (resolution.XDenominator = 1);
                width = header.PH.B;
                height = header.PH.C;
                bitCount = header.PH.E;
                break;
            case 1:
                resolution.XNumerator = (int)header.QH.H;
                resolution.YNumerator = (int)header.QH.I;
                resolution.YDenominator = (resolution.XDenominator = 1);
                width = header.QH.B;
                height = header.QH.C;
                bitCount = header.QH.E;
                // For header kind 1, compression is kept only when it matches the depth (RLE4 with
                // 4 bits, RLE8 with 8 bits). Otherwise it stays 0, which also covers bitfields and
                // sends 16-bit data to the masked reader.
                if ((header.QH.F == 2 && bitCount == 4) || (header.QH.F == 1 && bitCount == 8))
                {
                    compression = (short)header.QH.F;
                }
                break;
            // The 64-byte header passes its compression through unchanged.
            case 2:
                resolution.XNumerator = (int)header.RH.H;
                resolution.YNumerator = (int)header.RH.I;
                resolution.YDenominator = (resolution.XDenominator = 1);
                width = header.RH.B;
                height = header.RH.C;
                bitCount = header.RH.E;
                compression = (short)header.RH.F;
                break;
        }
        // A negative height marks rows stored top to bottom. For example, -100 becomes a page 100
        // rows high, with ZH set to true.
        if (height < 0)
        {
            height = -height;
            header.ZH = true;
        }
        switch (bitCount)
        {
            case 1:
                channelDepths = new int[1];
                channelDepths[0] = 1;
                result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, false);
                header.VD = new HUB(this.Read1Bit);
                break;
            case 4:
                channelDepths = new int[1];
                channelDepths[0] = 4;
                result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, false);
                if (compression == 0)
                {
                    header.VD = new HUB(this.Read4Bit);
                }
                else
                {
                    header.VD = new HUB(this.ReadRle4);
                    // RLE data is always read bottom to top. A top-down RLE image therefore gives
                    // a warning and has ZH cleared, so its rows come out mirrored vertically.
                    if (header.ZH)
                    {
                        header.ZH = false;
                        ImGearWarning.D(ImGearErrorCodes.FEATURE_NOT_SUPPORTED, GFC.B(290));
                    }
                }
                break;
            case 8:
                channelDepths = new int[1];
                channelDepths[0] = 8;
                result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, false);
                if (compression == 0)
                {
                    header.VD = new HUB(this.Read8Bit);
                }
                else
                {
                    header.VD = new HUB(this.ReadRle8);
                    if (header.ZH)
                    {
                        ImGearWarning.D(ImGearErrorCodes.FEATURE_NOT_SUPPORTED, GFC.B(363));
                        header.ZH = false;
                    }
                }
                break;
            case 16:
                // In gray mode the page gets one 12-bit gray channel. Otherwise each RGB channel
                // depth comes from the width of its mask, so a 5-6-5 layout gives depths of 5, 6
                // and 5.
                if (header.AI)
                {
                    channelDepths = new int[1];
                    channelDepths[0] = 12;
                    result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.Gy), channelDepths, false);
                    header.VD = new HUB(this.Read12BitGray);
                }
                else
                {
                    channelDepths = new int[3];
                    channelDepths[0] = this.GetMaskBitCount(header.TH);
                    channelDepths[1] = this.GetMaskBitCount(header.UH);
                    channelDepths[2] = this.GetMaskBitCount(header.VH);
                    result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), channelDepths, false);
                    header.VD = new HUB(this.ReadMasked16Bit);
                }
                break;
            case 24:
                channelDepths = new int[3];
                channelDepths[0] = channelDepths[1] = channelDepths[2] = 8;
                result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), channelDepths, false);
                header.VD = new HUB(this.Read24Bit);
                break;
            case 32:
                // Uncompressed data and bitfields at 32 bits both go to the 8-8-8 RGB reader.
                if (compression == 0 || compression == 3)
                {
                    channelDepths = new int[3];
                    channelDepths[0] = channelDepths[1] = channelDepths[2] = 8;
                    result = new ImGearRasterPage(width, height, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), channelDepths, false);
                    header.VD = new HUB(this.Read32Bit);
                }
                else
                {
                    if (header.WH != 0)
                    {
                        channelDepths = new int[4];
                    }
                    else
                    {
                        channelDepths = new int[3];
                    }
                    channelDepths[0] = this.GetMaskBitCount(header.TH);
                    channelDepths[1] = this.GetMaskBitCount(header.UH);
                    channelDepths[2] = this.GetMaskBitCount(header.VH);
                    ImGearColorSpaceIDs id;
                    if (header.WH != 0)
                    {
                        channelDepths[3] = this.GetMaskBitCount(header.WH);
                        if (channelDepths[0] + channelDepths[1] + channelDepths[2] + channelDepths[3] > bitCount)
                        {
                            channelDepths[3] = 0;
                        }
                        id = ImGearColorSpaceIDs.RGBA;
                    }
                    else
                    {
                        id = ImGearColorSpaceIDs.RGB;
                    }
                    result = new ImGearRasterPage(width, height, new ImGearColorSpace(id), channelDepths, false);
                    header.VD = new HUB(this.ReadMasked32Bit);
                }
                break;
        }
        // Maps the header codes to the reported compression: 0 and 3 become NONE, 1 and 2 become
        // RLE, and anything else becomes UNKNOWN.
        header.RG = (compression == 0 || compression == 3) ? ImGearCompressions.NONE : ((compression == 1 || compression == 2) ? ImGearCompressions.RLE : ImGearCompressions.UNKNOWN);
        result.DIB.ImageResolution = resolution;
        // Attaches the metadata tree that RP collected, so a later save or copy can find its tags.
        result.Metadata.Child = header.AL;
        return result;
    }

    /// <summary>
    /// Reads palette entries, 4 bytes each when hasReserved is true and 3 bytes otherwise. When
    /// colorsUsed is below the helper's size, only that many entries are read and the rest stay
    /// zeroed.
    /// </summary>
    private ImGearRGBQuad[] ReadPalette(VDB stream, int bitCount, int colorsUsed, bool hasReserved)
    {
        int paletteSize = PaletteTools.C(bitCount);
        int missingEntries = 0;
        // When the helper gives 0, the palette is sized from colorsUsed alone. A colorsUsed of
        // zero or less then means there is no palette, and the method returns null.
        if (paletteSize == 0)
        {
            if (colorsUsed <= 0)
            {
                return null;
            }
            // Checks that enough bytes remain for colorsUsed entries. For example, 20 entries with
            // reserved bytes need 80 bytes, and too few throws FORMAT_INVALID.
            if (!stream.KB((long)colorsUsed * (hasReserved ? 4L : 3L)))
            {
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID);
            }
            paletteSize = colorsUsed;
        }
        else if (colorsUsed > 0 && colorsUsed < paletteSize)
        {
            // For example, a helper size of 16 with colorsUsed 10 reads 10 entries and leaves 6
            // zeroed.
            missingEntries = paletteSize - colorsUsed;
        }
        int entriesToRead = paletteSize - missingEntries;
        ImGearRGBQuad[] palette = new ImGearRGBQuad[paletteSize];
        if (hasReserved)
        {
            for (int i = 0; i < entriesToRead; i++)
            {
                palette[i].Blue = stream.LB();
                palette[i].Green = stream.LB();
                palette[i].Red = stream.LB();
                palette[i].Reserved = stream.LB();
            }
        }
        else
        {
            for (int j = 0; j < entriesToRead; j++)
            {
                palette[j].Blue = stream.LB();
                palette[j].Green = stream.LB();
                palette[j].Red = stream.LB();
                palette[j].Reserved = 0;
            }
        }
        // A 1-bit palette whose two entries match would show a blank image, so it is replaced with
        // black and white.
        if (bitCount == 1 && palette[0].Red == palette[1].Red && palette[0].Green == palette[1].Green && palette[0].Blue == palette[1].Blue)
        {
            palette[0].Red = palette[0].Green = palette[0].Blue = 0;
            palette[1].Red = palette[1].Green = palette[1].Blue = byte.MaxValue;
        }
        return palette;
    }

    /// <summary>
    /// Parses the rest of a 40, 108 or 124-byte header whose size field has already been read. It
    /// checks the depth and compression pair, reads any masks, skips unread header bytes and then
    /// reads the palette. C is the header size and F controls whether metadata is recorded.
    /// </summary>
    public void ABB(VDB A, IUB B, int C, out ImGearRGBQuad[] D, JUB E, bool F)
    {
        // The start is taken after the size field, which is why the skip below compares the bytes
        // read against C - 4.
        long start = A.GB;
        D = null;
        B.YD = 1;
        B.QH.A = C;
        B.QH.B = A.FC();
        B.QH.C = A.FC();
        B.QH.D = A.DC();
        B.QH.E = A.DC();
        B.QH.F = A.FC();
        B.QH.G = A.FC();
        B.QH.H = A.FC();
        B.QH.I = A.FC();
        B.QH.J = A.FC();
        B.QH.K = A.FC();
        // Depth 0 throws NOT_IMPLEMENTED, and any depth other than 1, 4, 8, 16, 24 or 32 throws
        // FORMAT_INVALID.
        switch (B.QH.E)
        {
            case 0:
                ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, GFC.B(434));
                break;
            case 1:
            case 4:
            case 8:
            case 16:
            case 24:
            case 32:
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(543), (int)B.QH.E);
                break;
        }
        // Records the header fields as metadata tags 100 to 109 (skipping the image data size).
        // Tags 108 and 109 are colors used and colors important, and ReadHeaderTags later reads
        // them for saving.
        if (F)
        {
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 100, B.QH.A, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 101, B.QH.B, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 102, B.QH.C, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 103, B.QH.D, ImGearNativeDataTypes.INT16, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 104, B.QH.E, ImGearNativeDataTypes.INT16, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 105, B.QH.F, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 106, B.QH.H, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 107, B.QH.I, ImGearNativeDataTypes.INT32, true));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 108, B.QH.J, ImGearNativeDataTypes.INT32, false));
            B.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 109, B.QH.K, ImGearNativeDataTypes.INT32, false));
        }
        // Checks compression against depth: 0 to 2 for indexed depths, only 0 for 24 bits, and 0
        // or 3 for 16 and 32 bits.
        switch (B.QH.E)
        {
            case 1:
            case 4:
            case 8:
                if (B.QH.F != 0 && B.QH.F != 1 && B.QH.F != 2)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), B.QH.F);
                }
                break;
            case 24:
                if (B.QH.F != 0)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), B.QH.F);
                }
                break;
            case 16:
                switch (B.QH.F)
                {
                    case 0:
                        // Gray mode sets colors used to 0, so no palette is read, and consumes two
                        // more ints from the stream.
                        if (E.P && (short)E.Q == 1)
                        {
                            B.AI = true;
                            B.QH.J = 0;
                            B.XH = A.FC();
                            B.YH = A.FC();
                        }
                        else
                        {
                            B.TH = 31744;
                            B.UH = 992;
                            B.VH = 31;
                        }
                        break;
                    case 3:
                        B.TH = A.FC();
                        B.UH = A.FC();
                        B.VH = A.FC();
                        // A zero mask is rejected because GetMaskBitCount would give a 0-bit
                        // channel.
                        if (B.TH == 0 || B.VH == 0 || B.UH == 0)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(635));
                        }
                        // Overlapping masks are replaced with the 5-6-5 defaults rather than
                        // rejected.
                        if ((B.TH & B.UH) != 0 || (B.TH & B.VH) != 0 || (B.UH & B.VH) != 0)
                        {
                            B.TH = 63488;
                            B.UH = 2016;
                            B.VH = 31;
                        }
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), B.QH.F);
                        break;
                }
                break;
            case 32:
                if (B.QH.F != 0)
                {
                    if (B.QH.F == 3)
                    {
                        B.TH = A.FC();
                        B.UH = A.FC();
                        B.VH = A.FC();
                        if (B.TH == 0 || B.VH == 0 || B.UH == 0)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(635));
                        }
                        // Overlapping 32-bit masks fall back to 8-8-8 (0xFF0000, 0x00FF00,
                        // 0x0000FF).
                        if ((B.TH & B.UH) != 0 || (B.TH & B.VH) != 0 || (B.UH & B.VH) != 0)
                        {
                            B.TH = 16711680;
                            B.UH = 65280;
                            B.VH = 255;
                        }
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), B.QH.F);
                    }
                }
                break;
        }
        // Skips any header bytes left unread. For a 124-byte header with no masks, 36 bytes are
        // read against 120 remaining, so 84 are skipped. With masks, 48 are read, so 72 are
        // skipped. A 40-byte header with masks has read past 36, so nothing is skipped.
        long bytesRead = A.GB - start;
        if (bytesRead < (long)(C - 4))
        {
            A.OB((long)(C - 4) - bytesRead, RDB.B);
        }
        // The palette follows the header as 4-byte entries. Colors used (QH.J) limits how many
        // entries are read.
        D = this.ReadPalette(A, (int)B.QH.E, B.QH.J, true);
    }

    /// <summary>
    /// Parses the headers of page B into a new IUB, following the array chain when there is one.
    /// With C true it also builds metadata tags. TP later depends on the absolute data offset and
    /// the palette stored here.
    /// </summary>
    public override IY RP(VDB A, int B, bool C, BY D)
    {
        IUB header = new IUB();
        JUB options = (JUB)D;
        ImGearRGBQuad[] palette = null;
        header.SH = A.GB;
        A.BC = ByteOrder.B;
        header.AL = new ImGearMetadataTree(ImGearMetadataFormats.BMP, 1);
        header.OH.A = A.DC();
        // For an array file, reads B + 1 entries so the stream ends up just past the entry for
        // page B, where that page's own signature follows.
        if (header.OH.A == 16706)
        {
            A.OB(-2L, RDB.B);
            for (int i = 0; i <= B; i++)
            {
                ArrayFileHeader arrayHeader;
                arrayHeader.Type = A.DC();
                arrayHeader.Size = A.FC();
                arrayHeader.NextOffset = A.FC();
                arrayHeader.ScreenWidth = A.DC();
                arrayHeader.ScreenHeight = A.DC();
                // A chain that ends before page B is reached throws PAGE_INVALID. For example,
                // asking for page 3 when the second entry's NextOffset is 0 fails.
                if (i < B)
                {
                    if (arrayHeader.NextOffset == 0)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.PAGE_INVALID, GFC.B(686), i, B);
                    }
                    else
                    {
                        A.OB(header.SH + (long)arrayHeader.NextOffset, RDB.A);
                    }
                }
            }
            // Reads the signature of the page's embedded file, so the checks below treat it like a
            // plain file.
            header.OH.A = A.DC();
        }
        int headerSize;
        // With no file signature the data is read as a bare header. Only sizes 40, 108 and 124 are
        // accepted there.
        if (header.OH.A != 19778)
        {
            A.OB(-2L, RDB.B);
            headerSize = A.FC();
            // A data offset of 0 tells TP not to seek, so pixels are read straight after the
            // palette.
            header.OH.E = 0;
            if (headerSize != 40 && headerSize != 124 && headerSize != 108)
            {
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(769), headerSize);
            }
        }
        else
        {
            header.OH.B = A.FC();
            header.OH.C = A.DC();
            header.OH.D = A.DC();
            header.OH.E = A.FC();
            // Turns the stored offset into an absolute stream position by adding the image start.
            // This matters for pages inside array files.
            header.OH.E += (int)header.SH;
            headerSize = A.FC();
        }
        switch (headerSize)
        {
            // Core headers allow only 1, 4, 8 or 24 bits, and their palettes use 3-byte entries
            // with no colors-used count.
            case 12:
                header.YD = 0;
                header.PH.A = headerSize;
                header.PH.B = A.DC();
                header.PH.C = A.DC();
                header.PH.D = A.DC();
                header.PH.E = A.DC();
                switch (header.PH.E)
                {
                    case 1:
                    case 4:
                    case 8:
                    case 24:
                        if (C)
                        {
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 100, header.PH.A, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 101, header.PH.B, ImGearNativeDataTypes.INT16, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 102, header.PH.C, ImGearNativeDataTypes.INT16, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 103, header.PH.D, ImGearNativeDataTypes.INT16, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 104, header.PH.E, ImGearNativeDataTypes.INT16, true));
                        }
                        palette = this.ReadPalette(A, (int)header.PH.E, 0, false);
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(543), (int)header.PH.E);
                        break;
                }
                break;
            case 40:
            case 108:
            case 124:
                // All three sizes share one parser, and ABB skips whatever part of the 108 or
                // 124-byte layout it does not read.
                this.ABB(A, header, headerSize, out palette, options, C);
                break;
            // The 64-byte header allows only 1, 4, 8 or 24 bits. A palette is read only at 8 bits
            // or fewer, limited by the colors-used field RH.J.
            case 64:
                header.YD = 2;
                header.RH.A = headerSize;
                header.RH.B = A.FC();
                header.RH.C = A.FC();
                header.RH.D = A.DC();
                header.RH.E = A.DC();
                header.RH.F = A.FC();
                header.RH.G = A.FC();
                header.RH.H = A.FC();
                header.RH.I = A.FC();
                header.RH.J = A.FC();
                header.RH.K = A.FC();
                header.RH.L = A.DC();
                header.RH.M = A.DC();
                header.RH.N = A.DC();
                header.RH.O = A.DC();
                header.RH.P = A.FC();
                header.RH.Q = A.FC();
                header.RH.R = A.FC();
                header.RH.S = A.FC();
                switch (header.RH.E)
                {
                    case 1:
                    case 4:
                    case 8:
                    case 24:
                        if (C)
                        {
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 100, header.RH.A, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 101, header.RH.B, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 102, header.RH.C, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 103, header.RH.D, ImGearNativeDataTypes.INT16, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 104, header.RH.E, ImGearNativeDataTypes.INT16, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 105, header.RH.F, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 106, header.RH.H, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 107, header.RH.I, ImGearNativeDataTypes.INT32, true));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 108, header.RH.J, ImGearNativeDataTypes.INT32, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 109, header.RH.K, ImGearNativeDataTypes.INT32, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 110, header.RH.L, ImGearNativeDataTypes.INT16, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 111, header.RH.N, ImGearNativeDataTypes.INT16, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 112, header.RH.O, ImGearNativeDataTypes.INT16, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 113, header.RH.P, ImGearNativeDataTypes.INT32, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 114, header.RH.Q, ImGearNativeDataTypes.INT32, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 115, header.RH.R, ImGearNativeDataTypes.INT32, false));
                            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 116, header.RH.S, ImGearNativeDataTypes.INT32, false));
                        }
                        if (header.RH.E <= 8)
                        {
                            palette = this.ReadPalette(A, (int)header.RH.E, header.RH.J, true);
                        }
                        if (header.RH.E == 1 && palette[0].Red == palette[1].Red && palette[0].Green == palette[1].Green && palette[0].Blue == palette[1].Blue)
                        {
                            palette[0].Red = palette[0].Green = palette[0].Blue = 0;
                            palette[1].Red = palette[1].Green = palette[1].Blue = byte.MaxValue;
                        }
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITS_PER_PIXEL, GFC.B(543), (int)header.RH.E);
                        break;
                }
                switch (header.QH.E)
                {
                    case 0:
                    case 1:
                    case 4:
                    case 8:
                    case 24:
                        if (header.QH.F != 0)
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), header.QH.F);
                        }
                        break;
                    default:
                        ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(586), header.QH.F);
                        break;
                }
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(769), headerSize);
                break;
        }
        // Tag 117 records the header kind (0, 1 or 2), so readers of the metadata can tell which
        // tags are present.
        if (C)
        {
            header.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 117, header.YD, ImGearNativeDataTypes.INT32, false));
        }
        // Stores the palette for callers of the base class. It stays null for depths that have no
        // palette.
        header.CL = palette;
        return header;
    }

    /// <summary>
    /// Seeks to the pixel data when RP found a data offset, then runs the reader that UP stored.
    /// Calling this before UP leaves header.VD unset.
    /// </summary>
    public override void TP(ImGearRasterPage A, VDB B, IY C)
    {
        IUB header = (IUB)C;
        if (header.OH.E != 0)
        {
            B.OB((long)header.OH.E, RDB.A);
        }
        // The reader advances the stream itself. Several readers finish by seeking back to
        // position 0.
        header.VD(A, B, header);
    }

    /// <summary>
    /// Reads 1-bit rows padded to 4 bytes. Each row is unpacked by GDB.R into one int per pixel and
    /// stored as a new row array in dib.D.
    /// </summary>
    private void Read1Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        KBB dib = (KBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 1);
        byte[] buffer = new byte[stride];
        int[] row = GDB.O(dib.Width);
        try
        {
            // Rows stored bottom to top fill the page from its last row upward. For example, with
            // height 4, stream row 0 goes to page row 3.
            for (int i = 0; i < dib.Height; i++)
            {
                stream.MB(buffer, 0, stride);
                GDB.R(buffer, 0, row, dib.Width);
                if (hdr.ZH)
                {
                    dib.D[i] = GDB.P(row);
                }
                else
                {
                    dib.D[dib.Height - i - 1] = GDB.P(row);
                }
            }
        }
        catch (EndOfStreamException)
        {
            // A short stream keeps the rows read so far and reports a warning instead of failing.
            ImGearWarning.D(ImGearErrorCodes.READ_INCOMPLETE, GFC.B(804));
        }
        finally
        {
            // Resets the stream to position 0 in every case, so callers cannot rely on the
            // position after reading.
            stream.OB(0L, RDB.A);
        }
    }

    /// <summary>
    /// Reads padded 4-bit rows into a scratch buffer and has GDB.EB convert each one into the page
    /// raster, width pixels per row. It has no end-of-stream handling, so a short stream throws.
    /// </summary>
    private void Read4Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 4);
        byte[] buffer = new byte[stride];
        for (int i = 0; i < dib.Height; i++)
        {
            ImGearArrayRef raster;
            if (hdr.ZH)
            {
                raster = dib.GetRaster(i);
            }
            else
            {
                raster = dib.GetRaster(dib.Height - i - 1);
            }
            // Stride includes the row padding, so the reader lands at the start of the next stored
            // row.
            stream.MB(buffer, 0, stride);
            GDB.EB(buffer, 0, (byte[])raster.Content, raster.Offset, dib.Width);
        }
    }

    /// <summary>
    /// Reads 8-bit rows straight into the page rasters, stride bytes at a time including padding.
    /// Only the loop direction differs between the two orientations.
    /// </summary>
    private void Read8Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 8);
        if (hdr.ZH)
        {
            for (int i = 0; i < dib.Height; i++)
            {
                ImGearArrayRef raster = dib.GetRaster(i);
                stream.MB((byte[])raster.Content, raster.Offset, stride);
            }
            return;
        }
        for (int j = 0; j < dib.Height; j++)
        {
            ImGearArrayRef raster2 = dib.GetRaster(dib.Height - j - 1);
            stream.MB((byte[])raster2.Content, raster2.Offset, stride);
        }
    }

    /// <summary>
    /// Reads 24-bit rows straight into the raster, then runs GDB.X over them. WriteRow24Bit runs
    /// the same pass before writing.
    /// </summary>
    private void Read24Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 24);
        try
        {
            for (int i = 0; i < dib.Height; i++)
            {
                ImGearArrayRef raster;
                if (hdr.ZH)
                {
                    raster = dib.GetRaster(i);
                }
                else
                {
                    raster = dib.GetRaster(dib.Height - i - 1);
                }
                // Reads the full padded stride into the raster. For width 10 that is 32 bytes for
                // 30 bytes of pixels.
                stream.MB((byte[])raster.Content, raster.Offset, stride);
                GDB.X((byte[])raster.Content, raster.Offset, dib.Width);
            }
        }
        catch (EndOfStreamException)
        {
            ImGearWarning.D(ImGearErrorCodes.READ_INCOMPLETE, GFC.B(804));
        }
        finally
        {
            stream.OB(0L, RDB.A);
        }
    }

    /// <summary>
    /// Reads each padded 32-bit row into a scratch buffer and has GDB.Y convert it into the raster.
    /// Short streams are not caught here.
    /// </summary>
    private void Read32Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 32);
        byte[] buffer = new byte[stride];
        for (int i = 0; i < dib.Height; i++)
        {
            ImGearArrayRef raster;
            if (hdr.ZH)
            {
                raster = dib.GetRaster(i);
            }
            else
            {
                raster = dib.GetRaster(dib.Height - i - 1);
            }
            stream.MB(buffer, 0, stride);
            GDB.Y(buffer, (byte[])raster.Content, raster.Offset, dib.Width);
        }
    }

    private void Read12BitGray(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED, GFC.B(869));
    }

    /// <summary>
    /// Reads 16-bit pixels one at a time and unpacks them into the raster with the channel masks
    /// TH, UH and VH.
    /// </summary>
    private void ReadMasked16Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        // Padding after each row. For width 3 the stride is 8 bytes for 6 bytes of pixels, so 2
        // bytes are skipped.
        int padding = OUB.GetStride(dib.Width, 16) - dib.Width * 2;
        short[] pixels = new short[dib.Width];
        for (int i = 0; i < dib.Height; i++)
        {
            ImGearArrayRef raster;
            if (hdr.ZH)
            {
                raster = dib.GetRaster(i);
            }
            else
            {
                raster = dib.GetRaster(dib.Height - i - 1);
            }
            for (int j = 0; j < dib.Width; j++)
            {
                pixels[j] = stream.DC();
            }
            if (padding > 0)
            {
                stream.OB((long)padding, RDB.B);
            }
            GDB.GB(pixels, raster.Content, raster.Offset, dib.Width, hdr.TH, hdr.UH, hdr.VH);
        }
    }

    /// <summary>
    /// Same scheme as the 16-bit reader, with 32-bit pixels and four masks.
    /// </summary>
    private void ReadMasked32Bit(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        // A 32-bit row is always a multiple of 4 bytes, so the padding here is always 0.
        int padding = OUB.GetStride(dib.Width, 32) - dib.Width * 4;
        int[] pixels = new int[dib.Width];
        for (int i = 0; i < dib.Height; i++)
        {
            ImGearArrayRef raster;
            if (hdr.ZH)
            {
                raster = dib.GetRaster(i);
            }
            else
            {
                raster = dib.GetRaster(dib.Height - i - 1);
            }
            for (int j = 0; j < dib.Width; j++)
            {
                pixels[j] = stream.FC();
            }
            if (padding > 0)
            {
                stream.OB((long)padding, RDB.B);
            }
            GDB.HB(pixels, raster.Content, raster.Offset, dib.Width, hdr.TH, hdr.UH, hdr.VH, hdr.WH);
        }
    }

    /// <summary>
    /// Decodes RLE4 with one SUB decoder kept for the whole image, so its state carries over from
    /// row to row. Each row is decoded into a buffer of the 8-bit stride and then converted with
    /// GDB.EB.
    /// </summary>
    private void ReadRle4(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        SUB decoder = new SUB();
        int stride = OUB.GetStride(dib.Width, 8);
        byte[] buffer = new byte[stride];
        try
        {
            for (int i = 0; i < dib.Height; i++)
            {
                ImGearArrayRef raster;
                if (hdr.ZH)
                {
                    raster = dib.GetRaster(i);
                }
                else
                {
                    raster = dib.GetRaster(dib.Height - i - 1);
                }
                // The buffer is the 8-bit stride long, not the 4-bit one. The GDB.EB call passes
                // that stride as its count.
                decoder.DB(stream, buffer, 0, stride);
                GDB.EB(buffer, 0, (byte[])raster.Content, raster.Offset, stride);
            }
        }
        catch (EndOfStreamException)
        {
            ImGearWarning.D(ImGearErrorCodes.READ_INCOMPLETE, GFC.B(804));
        }
        finally
        {
            stream.OB(0L, RDB.A);
        }
    }

    /// <summary>
    /// Decodes RLE8 straight into each raster with one RUB decoder kept for the whole image.
    /// </summary>
    private void ReadRle8(ImGearRasterPage page, VDB stream, IUB hdr)
    {
        LBB dib = (LBB)page.DIB;
        int stride = OUB.GetStride(dib.Width, 8);
        RUB decoder = new RUB();
        try
        {
            for (int i = 0; i < dib.Height; i++)
            {
                ImGearArrayRef raster;
                if (hdr.ZH)
                {
                    raster = dib.GetRaster(i);
                }
                else
                {
                    raster = dib.GetRaster(dib.Height - i - 1);
                }
                decoder.DB(stream, (byte[])raster.Content, raster.Offset, stride);
            }
        }
        catch (EndOfStreamException)
        {
            ImGearWarning.D(ImGearErrorCodes.READ_INCOMPLETE, GFC.B(804));
        }
        finally
        {
            stream.OB(0L, RDB.A);
        }
    }

    /// <summary>
    /// Finds the channel width from a mask: it shifts out trailing zero bits, then counts shifts
    /// until the mask is empty. For example, 0x07E0 gives 6.
    /// </summary>
    private int GetMaskBitCount(int mask)
    {
        if (mask != 0)
        {
            // Clearing the sign bit after each shift keeps a mask with the top bit set from
            // looping forever on an arithmetic shift.
            while ((mask & 1) == 0)
            {
                mask = (mask >> 1 & 2147483647);
            }
            // This counts up to the highest set bit, so a mask with gaps such as binary 101 counts
            // as 3.
            int bitCount = 0;
            while (mask != 0)
            {
                bitCount++;
                mask = (mask >> 1 & 2147483647);
            }
            return bitCount;
        }
        return 0;
    }

    private void CopyArrayFile(VDB source, VDB target, ImGearMetadataHead metadata, int pageIndex)
    {
        throw new NotImplementedException(GFC.B(964));
    }

    /// <summary>
    /// Reads the rest of a file header whose signature IP has already consumed, filling in the
    /// known signature value.
    /// </summary>
    private DUB ReadFileHeader(VDB stream)
    {
        return new DUB
        {
            A = 19778,
            B = stream.FC(),
            C = stream.DC(),
            D = stream.DC(),
            E = stream.FC()
        };
    }

    /// <summary>
    /// Writes the five fields in file order. Copying through ReadFileHeader and then this method
    /// leaves the header unchanged.
    /// </summary>
    private void WriteFileHeader(VDB stream, DUB header)
    {
        stream.IB(header.A);
        stream.IB(header.B);
        stream.IB(header.C);
        stream.IB(header.D);
        stream.IB(header.E);
    }

    /// <summary>
    /// Reads the 40 fixed bytes of a 40, 108 or 124-byte header, starting at its size field. Any
    /// other size throws FORMAT_INVALID after all fields have been read.
    /// </summary>
    public static FUB PBB(VDB A)
    {
        FUB result;
        result.A = A.FC();
        result.B = A.FC();
        result.C = A.FC();
        result.D = A.DC();
        result.E = A.DC();
        result.F = A.FC();
        result.G = A.FC();
        result.H = A.FC();
        result.I = A.FC();
        result.J = A.FC();
        result.K = A.FC();
        if (result.A != 40 && result.A != 108 && result.A != 124)
        {
            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(1077));
        }
        return result;
    }

    /// <summary>
    /// Writes the same 40 bytes that PBB reads, in the same order.
    /// </summary>
    public static void QBB(VDB A, FUB B)
    {
        A.IB(B.A);
        A.IB(B.B);
        A.IB(B.C);
        A.IB(B.D);
        A.IB(B.E);
        A.IB(B.F);
        A.IB(B.G);
        A.IB(B.H);
        A.IB(B.I);
        A.IB(B.J);
        A.IB(B.K);
    }

    /// <summary>
    /// Reads the raw bytes between the header and the pixels. That is the palette for indexed
    /// depths, or three 4-byte masks for bitfields at 16 and 32 bits.
    /// </summary>
    private static byte[] ReadPaletteBytes(VDB stream, FUB header)
    {
        int colorCount;
        switch (header.E)
        {
            case 0:
                colorCount = 0;
                break;
            case 1:
                colorCount = 2;
                break;
            case 4:
                colorCount = 16;
                break;
            case 8:
                colorCount = 256;
                break;
            case 16:
            case 32:
                // Bitfields count as 3 four-byte entries, 12 bytes holding the three masks.
                colorCount = (header.F == 3) ? 3 : 0;
                break;
            case 24:
                colorCount = 0;
                break;
            default:
                colorCount = 0;
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(1164));
                break;
        }
        // Indexed palettes are limited to colors used. For example, 8 bits with 20 colors used
        // reads 80 bytes instead of 1024.
        if (colorCount > 0 && header.J > 0 && header.E != 16 && header.E != 32)
        {
            colorCount = Math.Min(colorCount, header.J);
        }
        // A count of 0 reads nothing, and IP then writes nothing for this part.
        return stream.LC(colorCount * 4);
    }

    /// <summary>
    /// Size of the pixel data to copy. It uses the stored image size when that is positive, and
    /// otherwise computes it for uncompressed or bitfield data.
    /// </summary>
    private static uint GetImageDataSize(FUB header)
    {
        uint result;
        if (header.G > 0)
        {
            result = (uint)header.G;
        }
        else if (header.F == 0 || header.F == 3)
        {
            // Uses the absolute height, so top-down images size the same. For example, width 10 at
            // 24 bits and height -5 gives 32 × 5 = 160 bytes.
            result = (uint)(OUB.GetStride(header.B, (int)header.E) * Math.Abs(header.C));
        }
        else
        {
            // RLE data with no stored size cannot be measured, so it throws.
            ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(1213));
            result = 0u;
        }
        return result;
    }

    /// <summary>
    /// Replaces the colors-important field with the metadata tag when the tag holds an int or uint
    /// and fits the depth. Depths of 9 bits or more keep the header value.
    /// </summary>
    public static FUB TBB(FUB A, ImGearMetadataTree B)
    {
        if (B != null)
        {
            ImGearMetadataLeaf leaf = B.Children.L(ImGearBMPTagIDs.ColorsImportant);
            if (leaf != null && leaf.Data != null && (leaf.Data is uint || leaf.Data is int))
            {
                uint colorsImportant = (leaf.Data is uint) ? (uint)leaf.Data : (uint)(int)leaf.Data;
                // For example, at 8 bits the maximum is 256, so a tag of 300 gives a warning and
                // the header keeps its own value.
                if (A.E < 9)
                {
                    int maxColors = 1 << A.E;
                    if ((long)colorsImportant <= (long)maxColors)
                    {
                        A.K = (int)colorsImportant;
                    }
                    else
                    {
                        ImGearWarning.D(ImGearErrorCodes.METADATA_INVALID, GFC.B(1284));
                    }
                }
            }
        }
        return A;
    }

    /// <summary>
    /// Copies one image from a stream positioned at its header size field. Only colors important
    /// may change; everything else is copied byte for byte, in order: header, extra header bytes,
    /// palette or masks, pixels.
    /// </summary>
    public static void UBB(VDB A, VDB B, ImGearMetadataHead C)
    {
        long start = A.GB;
        FUB infoHeader = OUB.PBB(A);
        infoHeader = OUB.TBB(infoHeader, C.Child as ImGearMetadataTree);
        OUB.QBB(B, infoHeader);
        // PBB read 40 bytes from start, so a 108-byte header still has 68 bytes to copy as they
        // are.
        int remaining = infoHeader.A - (int)(A.GB - start);
        if (remaining > 0)
        {
            B.IB(A.LC(remaining));
        }
        byte[] data = OUB.ReadPaletteBytes(A, infoHeader);
        if (data.Length != 0)
        {
            B.IB(data);
        }
        // Copies exactly the computed data size. Anything after it in the source is left unread.
        data = A.LC((int)OUB.GetImageDataSize(infoHeader));
        B.IB(data);
    }

    /// <summary>
    /// Copies a file that has a file header. It relies on IP having consumed the signature already.
    /// </summary>
    private void CopyBitmapFile(VDB source, VDB target, ImGearMetadataHead metadata, int pageIndex)
    {
        DUB fileHeader = ReadFileHeader(source);
        WriteFileHeader(target, fileHeader);
        OUB.UBB(source, target, metadata);
    }

    /// <summary>
    /// Copies page D from A to B, with the header updated from metadata C. C must hold a BMP
    /// metadata tree. Files that start with neither signature throw FORMAT_NOT_DETECTED.
    /// </summary>
    public override void IP(VDB A, VDB B, ImGearMetadataHead C, int D)
    {
        if (C.Child == null)
        {
            ImGearException.ThrowError(ImGearErrorCodes.METADATA_INVALID, GFC.B(1375));
        }
        if (C.Child.Format != ImGearMetadataFormats.BMP || !(C.Child is ImGearMetadataTree))
        {
            ImGearException.ThrowError(ImGearErrorCodes.METADATA_INVALID);
        }
        A.BC = ByteOrder.B;
        B.BC = ByteOrder.B;
        // The signature read here is not rewound, which is why ReadFileHeader fills it in instead
        // of reading it.
        short signature = A.DC();
        if (signature != 16706)
        {
            if (signature == 19778)
            {
                this.CopyBitmapFile(A, B, C, D);
                return;
            }
        }
        else
        {
            this.CopyArrayFile(A, B, C, D);
            return;
        }
        ImGearException.ThrowError(ImGearErrorCodes.FORMAT_NOT_DETECTED);
    }

    /// <summary>
    /// Saves one page. Headers are written with placeholder sizes, the rows follow, and then the
    /// file size field is patched, along with the image size field when the 40-byte header was
    /// used.
    /// </summary>
    public override void EQ(ImGearRasterPage A, VDB B, int C, ImGearCompressions D, ImGearSavingModes E, ImGearSaveOptions F, BY G)
    {
        JUB options = (JUB)G;
        // Unknown compression falls back to none, and every saving mode is treated as overwrite.
        if (D == ImGearCompressions.UNKNOWN)
        {
            D = ImGearCompressions.NONE;
        }
        if (E != ImGearSavingModes.OVERWRITE)
        {
            E = ImGearSavingModes.OVERWRITE;
        }
        // A null conversion means GQ found no supported layout for this compression and these
        // options, so it throws CONVERSION_NOT_AVAILABLE.
        using (XY conversion = base.GQ(A, G, D, F))
        {
            if (conversion == null)
            {
                ImGearException.ThrowError(ImGearErrorCodes.CONVERSION_NOT_AVAILABLE, GFC.B(1434), 1, (int)D);
            }
            long fileSizePosition;
            long imageSizePosition;
            this.WriteHeaders(A, B, options, conversion, out fileSizePosition, out imageSizePosition);
            this.WQ(A, B, options, conversion);
            int fileEnd = (int)B.GB;
            // The file size is counted from the signature, which starts 2 bytes before
            // fileSizePosition. For example, with the signature at 0, fileSizePosition is 2, so an
            // end at 1078 gives 1078.
            int fileSize = (int)((long)fileEnd - (fileSizePosition - ImGearNativeDataTypeHelper.GetValueSize(ImGearNativeDataTypes.UINT16)));
            B.OB(fileSizePosition, RDB.A);
            B.IB(fileSize);
            // Only XBB sets imageSizePosition, so the image size is patched only for the 40-byte
            // header.
            if (imageSizePosition != 0L)
            {
                ImGearRGBQuad[] palette = conversion.B.B;
                // For example, an 8-bit image with a 256-entry palette that ends at 2102 gives
                // 2102 - 14 - 40 - 1024 = 1024 bytes of pixels. This assumes the file began at
                // stream position 0.
                int imageSize = fileEnd - 14 - 40 - ((palette != null) ? (palette.Length * 4) : 0);
                B.OB(imageSizePosition, RDB.A);
                B.IB(imageSize);
            }
            // Leaves the stream at the end of the file, not at the patched field.
            B.OB((long)fileEnd, RDB.A);
        }
    }

    /// <summary>
    /// Writes palette entries in blue, green, red order, adding the reserved byte when withReserved
    /// is true. A null palette writes nothing.
    /// </summary>
    private void WritePalette(ImGearRGBQuad[] palette, VDB stream, bool withReserved)
    {
        if (palette != null)
        {
            if (withReserved)
            {
                for (int i = 0; i < palette.Length; i++)
                {
                    stream.IB(palette[i].Blue);
                    stream.IB(palette[i].Green);
                    stream.IB(palette[i].Red);
                    stream.IB(palette[i].Reserved);
                }
                return;
            }
            // 3-byte entries are used only for the core header, to match the 3-byte entries that
            // RP reads there.
            for (int j = 0; j < palette.Length; j++)
            {
                stream.IB(palette[j].Blue);
                stream.IB(palette[j].Green);
                stream.IB(palette[j].Red);
            }
        }
    }

    /// <summary>
    /// Gathers the write-side tag values from the page's metadata, given a tree format and tag.
    /// </summary>
    public KUB XU(ImGearRasterPage A, ImGearMetadataFormats B, int C)
    {
        return this.ReadHeaderTags(A.Metadata, B, C);
    }

    /// <summary>
    /// Returns an empty KUB unless the metadata child is a tree whose format and tag both match.
    /// </summary>
    private KUB ReadHeaderTags(ImGearMetadataHead metadata, ImGearMetadataFormats format, int tag)
    {
        KUB tags = new KUB();
        ImGearMetadataNode child = metadata.Child;
        if (child != null)
        {
            if (child is ImGearMetadataTree)
            {
                ImGearMetadataTree tree = (ImGearMetadataTree)child;
                // Only tag 1 is asked for, and RP creates its trees with that tag.
                if (tree.Format == format && tree.Tag == tag)
                {
                    foreach (object item in tree.Children)
                    {
                        ImGearMetadataNode node = (ImGearMetadataNode)item;
                        if (node is ImGearMetadataLeaf)
                        {
                            ImGearMetadataLeaf leaf = (ImGearMetadataLeaf)node;
                            // The first leaf that is not in BMP format, or whose data is not an
                            // int, ends the whole scan, not just that leaf.
                            if (leaf.Format != ImGearMetadataFormats.BMP)
                            {
                                break;
                            }
                            if (!(leaf.Data is int))
                            {
                                break;
                            }
                            // Tags 108 and 109 feed colors used and colors important. Tags 110
                            // through 116 feed the extra fields of the 64-byte header.
                            switch (leaf.Tag)
                            {
                                case 108:
                                    tags.A = leaf.Data;
                                    break;
                                case 109:
                                    tags.B = leaf.Data;
                                    break;
                                case 110:
                                    tags.I = leaf.Data;
                                    break;
                                case 111:
                                    tags.C = leaf.Data;
                                    break;
                                case 112:
                                    tags.D = leaf.Data;
                                    break;
                                case 113:
                                    tags.E = leaf.Data;
                                    break;
                                case 114:
                                    tags.F = leaf.Data;
                                    break;
                                case 115:
                                    tags.G = leaf.Data;
                                    break;
                                case 116:
                                    tags.H = leaf.Data;
                                    break;
                            }
                        }
                    }
                }
            }
        }
        return tags;
    }

    public void XBB(VDB A, JUB B, KUB C, IUB D, NUB E, ImGearRasterPage F, XY G, ImGearRGBQuad[] H, out long I)
    {
        ImGearResolution imageResolution = (ImGearResolution)F.DIB.ImageResolution;
        // Resolution is converted to meters, which is the unit UP reports for loaded images.
        imageResolution.ConvertUnits(ImGearResolutionUnits.METERS);
        D.QH.A = 40;
        D.QH.B = F.DIB.Width;
        D.QH.C = F.DIB.Height;
        D.QH.D = 1;
        D.QH.E = (short)GetBitDepth(G.C);
        // Depths from 9 to 15 are stored as 16.
        if (D.QH.E < 16 && D.QH.E >= 9)
        {
            D.QH.E = 16;
        }
        // The compression code comes from GQ's choice: 0, 1 or 2.
        D.QH.F = E.C;
        D.QH.G = 0;
        // Rounds to the nearest whole value, so 2834.6 becomes 2835. A resolution with no absolute
        // units is written as 0.
        D.QH.H = ((imageResolution.Units == ImGearResolutionUnits.NO_ABS) ? 0 : ((int)((double)imageResolution.XNumerator / (double)imageResolution.XDenominator + 0.5)));
        D.QH.I = ((imageResolution.Units == ImGearResolutionUnits.NO_ABS) ? 0 : ((int)((double)imageResolution.YNumerator / (double)imageResolution.YDenominator + 0.5)));
        // Missing tags are written as 0.
        D.QH.J = ((C.A == null) ? 0 : ((int)C.A));
        D.QH.K = ((C.B == null) ? 0 : ((int)C.B));
        // Negating the height marks the file as top-down, which matches WQ writing rows in
        // top-down order when N is true.
        if (B.N)
        {
            D.QH.C = -D.QH.C;
        }
        A.IB(D.QH.A);
        A.IB(D.QH.B);
        A.IB(D.QH.C);
        A.IB(D.QH.D);
        A.IB(D.QH.E);
        A.IB(D.QH.F);
        // The image size field sits here, written as 0 now and patched by EQ.
        I = A.GB;
        A.IB(D.QH.G);
        A.IB(D.QH.H);
        A.IB(D.QH.I);
        A.IB(D.QH.J);
        A.IB(D.QH.K);
        this.WritePalette(H, A, true);
    }

    /// <summary>
    /// Writes the file header and the header kind chosen by options.O. The file size is left as 0
    /// for EQ to patch, and fileSizePosition is set right after the signature.
    /// </summary>
    private void WriteHeaders(ImGearRasterPage page, VDB stream, JUB options, XY conversion, out long fileSizePosition, out long imageSizePosition)
    {
        fileSizePosition = (imageSizePosition = 0L);
        // The tags come from the page's metadata tree, so a page that was loaded keeps its colors
        // used and extra header fields.
        KUB tags = this.XU(page, ImGearMetadataFormats.BMP, 1);
        ImGearRGBQuad[] palette = conversion.B.B;
        NUB converter = (NUB)conversion.G;
        stream.BC = ByteOrder.B;
        IUB header = new IUB();
        header.OH.A = 19778;
        header.OH.B = 0;
        header.OH.C = 0;
        header.OH.D = 0;
        // Palette bytes are 3 per entry for the core header and 4 for the others.
        int paletteSize = (palette == null) ? 0 : (palette.Length * ((options.O == 0) ? 3 : 4));
        // Data offset is 14 + header size + palette. For example, a 40-byte header with 256 colors
        // gives 14 + 40 + 1024 = 1078.
        header.OH.E = 14 + paletteSize;
        switch (options.O)
        {
            case 0:
                header.OH.E += 12;
                break;
            case 1:
                header.OH.E += 40;
                break;
            case 2:
                header.OH.E += 64;
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(1572), options.O);
                break;
        }
        stream.IB(header.OH.A);
        // The file size field comes right after the 2-byte signature. EQ subtracts 2 from this
        // position to find the file start.
        fileSizePosition = stream.GB;
        stream.IB(header.OH.B);
        stream.IB(header.OH.C);
        stream.IB(header.OH.D);
        stream.IB(header.OH.E);
        ImGearResolution imageResolution = (ImGearResolution)page.DIB.ImageResolution;
        imageResolution.ConvertUnits(ImGearResolutionUnits.METERS);
        switch (options.O)
        {
            case 0:
                header.PH.A = 12;
                // The core header stores width and height as shorts, so they are cast down here.
                header.PH.B = (short)page.DIB.Width;
                header.PH.C = (short)page.DIB.Height;
                header.PH.D = 1;
                header.PH.E = (short)GetBitDepth(conversion.C);
                // Depths from 9 to 15 are stored as 16, as in XBB.
                if (header.PH.E < 16 && header.PH.E >= 9)
                {
                    header.PH.E = 16;
                }
                stream.IB(header.PH.A);
                stream.IB(header.PH.B);
                stream.IB(header.PH.C);
                stream.IB(header.PH.D);
                stream.IB(header.PH.E);
                this.WritePalette(palette, stream, false);
                return;
            case 1:
                // XBB writes the 40-byte header and reports where its image size field is, for EQ
                // to patch later.
                this.XBB(stream, options, tags, header, converter, page, conversion, palette, out imageSizePosition);
                return;
            case 2:
                header.RH.A = 64;
                header.RH.B = page.DIB.Width;
                header.RH.C = page.DIB.Height;
                header.RH.D = 1;
                header.RH.E = (short)GetBitDepth(conversion.C);
                if (header.RH.E < 16 && header.RH.E >= 9)
                {
                    header.RH.E = 16;
                }
                header.RH.F = converter.C;
                header.RH.G = 0;
                header.RH.H = (int)((double)imageResolution.XNumerator / (double)imageResolution.XDenominator + 0.5);
                header.RH.I = (int)((double)imageResolution.YNumerator / (double)imageResolution.YDenominator + 0.5);
                header.RH.J = ((tags.A == null) ? 0 : ((int)tags.A));
                header.RH.K = ((tags.B == null) ? 0 : ((int)tags.B));
                header.RH.L = ((tags.I == null) ? (short)0 : ((short)(int)tags.I));
                header.RH.M = 0;
                header.RH.N = ((tags.C == null) ? (short)0 : ((short)(int)tags.C));
                header.RH.O = ((tags.D == null) ? (short)0 : ((short)(int)tags.D));
                header.RH.P = ((tags.E == null) ? 0 : ((int)tags.E));
                header.RH.Q = ((tags.F == null) ? 0 : ((int)tags.F));
                header.RH.R = ((tags.G == null) ? 0 : ((int)tags.G));
                header.RH.S = ((tags.H == null) ? 0 : ((int)tags.H));
                // The image size is computed only for uncompressed output. RLE output writes 0
                // here, and EQ does not patch this field.
                if (converter.C == 0)
                {
                    header.RH.G = page.DIB.Height * OUB.GetStride(page.DIB.Width, (int)header.RH.E);
                }
                // The height is negated for top-down output, as in XBB.
                if (options.N)
                {
                    header.RH.C = -header.RH.C;
                }
                stream.IB(header.RH.A);
                stream.IB(header.RH.B);
                stream.IB(header.RH.C);
                stream.IB(header.RH.D);
                stream.IB(header.RH.E);
                stream.IB(header.RH.F);
                stream.IB(header.RH.G);
                stream.IB(header.RH.H);
                stream.IB(header.RH.I);
                stream.IB(header.RH.J);
                stream.IB(header.RH.K);
                stream.IB(header.RH.L);
                stream.IB(header.RH.M);
                stream.IB(header.RH.N);
                stream.IB(header.RH.O);
                stream.IB(header.RH.P);
                stream.IB(header.RH.Q);
                stream.IB(header.RH.R);
                stream.IB(header.RH.S);
                // The 64-byte header is followed by a palette of 4-byte entries.
                this.WritePalette(palette, stream, true);
                return;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.FORMAT_INVALID, GFC.B(1572), options.O);
                return;
        }
    }

    /// <summary>
    /// Writes every row through the converter's row writer. One TUB shared by all rows holds the
    /// row buffer.
    /// </summary>
    public void WQ(ImGearRasterPage A, VDB B, JUB C, XY D)
    {
        NUB converter = (NUB)D.G;
        // Stride comes from the summed channel depths. For example, an 8-bit page 10 wide gives 12
        // bytes.
        int stride = OUB.GetStride(A.DIB.Width, this.GetBitDepth(D.C));
        TUB encoder = new TUB(C.N, A.DIB.Height, stride);
        // Top-down output writes row 0 first. Otherwise rows go from the last one to the first,
        // which is the order the readers expect when ZH is false.
        if (C.N)
        {
            for (int i = 0; i < A.DIB.Height; i++)
            {
                converter.B(A, B, D, i, encoder);
            }
        }
        else
        {
            int row = A.DIB.Height;
            while (row > 0)
            {
                converter.B(A, B, D, --row, encoder);
            }
        }
    }

    /// <summary>
    /// Packs one converted row into the encoder's buffer with GDB.S and writes the whole buffer.
    /// </summary>
    private void WriteRow1Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        GDB.S((int[])raster.Content, encoder.N, raster.Offset, encoder.M);
        stream.IB(encoder.N);
    }

    /// <summary>
    /// Packs a converted row of 4-bit pixels into the encoder's buffer, then writes the whole
    /// buffer.
    /// </summary>
    private void WriteRow4Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        GDB.FB((byte[])raster.Content, raster.Offset, encoder.N, encoder.M, page.DIB.Width);
        stream.IB(encoder.N);
    }

    /// <summary>
    /// Writes encoder.M bytes straight from the converted raster, with no copy.
    /// </summary>
    private void WriteRow8Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        stream.IB((byte[])raster.Content, raster.Offset, encoder.M);
    }

    /// <summary>
    /// Sums the channel depths, so {8, 8, 8} gives 24 bits per pixel.
    /// </summary>
    private int GetBitDepth(int[] channelDepths)
    {
        int result = 0;
        for (int i = 0; i < channelDepths.Length; i++)
        {
            result += channelDepths[i];
        }
        return result;
    }

    /// <summary>
    /// Copies the row into the encoder's buffer before applying GDB.X, which leaves the page raster
    /// untouched.
    /// </summary>
    private void WriteRow24Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        Array.Copy((byte[])raster.Content, raster.Offset, encoder.N, 0, encoder.M);
        GDB.X(encoder.N, 0, page.DIB.Width);
        stream.IB(encoder.N, 0, encoder.M);
    }

    private void WriteRow16Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
    }

    private void WriteRow32Bit(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
    }

    /// <summary>
    /// Creates a UUB from encoder.W for each row and passes it the width in pixels and the row
    /// index.
    /// </summary>
    private void WriteRowRle4(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        UUB rleEncoder = new UUB(encoder.W);
        rleEncoder.Y(stream, (byte[])raster.Content, raster.Offset, page.DIB.Width, rowIndex);
    }

    /// <summary>
    /// Same pattern as RLE4, except the 8-bit encoder is given the padded 8-bit stride.
    /// </summary>
    private void WriteRowRle8(ImGearRasterPage page, VDB stream, XY conversion, int rowIndex, TUB encoder)
    {
        ImGearArrayRef raster = conversion.K(page.DIB, rowIndex, conversion);
        VUB rleEncoder = new VUB(encoder.W);
        rleEncoder.Y(stream, (byte[])raster.Content, raster.Offset, OUB.GetStride(page.DIB.Width, 8), rowIndex);
    }

    private int[] GetChannelMasks(int[] channelDepths, int bitCount)
    {
        int[] masks = new int[4];
        masks[0] = masks[1] = masks[2] = masks[3] = 0;
        return masks;
    }

    /// <summary>
    /// Picks the output layout for the given compression and header options, then wires a row
    /// writer and compression code into the converter. It returns null when no layout is supported.
    /// </summary>
    public override XY GQ(ImGearRasterPage A, BY B, ImGearCompressions C, ImGearSaveOptions D, bool E)
    {
        JUB options = (JUB)B;
        bool unsupported = false;
        // Only NONE and RLE can be saved, and RLE only with the 40-byte header.
        if (C != ImGearCompressions.NONE)
        {
            if (C == ImGearCompressions.RLE)
            {
                if (options.O != 1)
                {
                    unsupported = true;
                }
            }
            else
            {
                return null;
            }
        }
        int depthFlags = 0;
        // The core and 64-byte headers allow 1-bit and 24-bit candidates. A core header written
        // top-down is refused, because its height field is also narrowed to a short.
        switch (options.O)
        {
            case 0:
            case 2:
                if (options.N && options.O == 0)
                {
                    unsupported = true;
                }
                depthFlags = 1;
                break;
            // Any other header kind becomes the 40-byte header. RLE written top-down is refused,
            // and RLE leaves depthFlags at 0, so only the 4-bit and 8-bit candidates remain.
            default:
                options.O = 1;
                if (C != ImGearCompressions.RLE)
                {
                    depthFlags = 3;
                }
                else if (options.N)
                {
                    unsupported = true;
                }
                break;
        }
        if (unsupported)
        {
            return null;
        }
        ArrayList candidates = new ArrayList();
        // When bit 1 is set, 1-bit and 24-bit RGB are offered alongside the 4-bit and 8-bit
        // indexed candidates that are always offered.
        if ((depthFlags & 1) != 0)
        {
            candidates.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, new NUB(MUB.A)));
            candidates.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, new NUB(MUB.D)));
        }
        candidates.Add(new EZ(ImGearColorSpaceIDs.I, 4, 0, new NUB(MUB.B)));
        candidates.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, new NUB(MUB.C)));
        // GZ.U picks one candidate for this page. The NUB chosen travels in conversion.G.
        XY conversion = GZ.U(A, candidates, D, E);
        if (conversion == null)
        {
            return null;
        }
        NUB converter = (NUB)conversion.G;
        int[] masks;
        // Each kind gets its writer and compression code. For example, 8-bit with RLE uses code 1
        // and WriteRowRle8, while 4-bit with RLE uses code 2.
        switch (converter.A)
        {
            case MUB.A:
                converter.C = 0;
                converter.B = new LUB(this.WriteRow1Bit);
                break;
            case MUB.B:
                if (C == ImGearCompressions.RLE)
                {
                    converter.C = 2;
                    converter.B = new LUB(this.WriteRowRle4);
                }
                else
                {
                    converter.C = 0;
                    converter.B = new LUB(this.WriteRow4Bit);
                }
                break;
            case MUB.C:
                if (C == ImGearCompressions.RLE)
                {
                    converter.C = 1;
                    converter.B = new LUB(this.WriteRowRle8);
                }
                else
                {
                    converter.C = 0;
                    converter.B = new LUB(this.WriteRow8Bit);
                }
                break;
            case MUB.D:
                converter.C = 0;
                converter.B = new LUB(this.WriteRow24Bit);
                break;
            case MUB.E:
                masks = this.GetChannelMasks(conversion.C, 16);
                converter.D = masks[0];
                converter.E = masks[1];
                converter.F = masks[2];
                converter.B = new LUB(this.WriteRow16Bit);
                if (converter.D == 31744 && converter.E == 992 && converter.F == 31)
                {
                    converter.C = 0;
                }
                else
                {
                    converter.C = 3;
                }
                break;
            case MUB.F:
                masks = this.GetChannelMasks(conversion.C, 32);
                converter.D = masks[0];
                converter.E = masks[1];
                converter.F = masks[2];
                if (masks.Length == 4)
                {
                    converter.G = masks[3];
                }
                converter.B = new LUB(this.WriteRow32Bit);
                converter.C = 3;
                break;
            default:
                ImGearException.ThrowError(ImGearErrorCodes.CONVERSION_NOT_AVAILABLE, GFC.B(1607));
                break;
        }
        return conversion;
    }
}
}

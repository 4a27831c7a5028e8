/*
 * Reads and writes PCX raster images through the overrides of LY. Loading starts with JP checking
 * the first three header bytes. RP then parses the header into a PcxInfo, records FileEnd, builds
 * the palette and rejects impossible sizes. UP and TP take that PcxInfo to allocate the page and
 * decode rows by bit count, and each row reader keeps one RunState so an RLE run can continue into
 * the next row. Saving in EQ writes the header through DumpHead, compresses each row with
 * CompressRLE and, for a 256-entry palette, appends a marker byte and color table after the rows.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    // This class implements saving and loading PCX images.
    internal class PcxFormat : LY
    {

        /// <summary>
        /// JP accepts a stream only when its first byte equals this value, and DumpHead writes it
        /// as the first header byte.
        /// </summary>
        private const int PCX_CODE1 = 10;                           // Code for PCX
        private const int PCX_CODE2 = 0;
        private const int UNCOMPR_16 = 2;
        private const int UNCOMPR_MONO = 3;
        private const int UNCOMPR_16_16 = 5;
        private const int UNCOMPR_8_8_1 = 1;
        private const int MAJOR_NUMBER = 1;
        private const int CONTINUE_PACK = 2;

        private const byte CONTROL_BYTE_FLAG = 128;
        /// <summary>
        /// 48 bytes hold the 16 RGB triples of the header colormap; both the header reader and the
        /// header writer use this length.
        /// </summary>
        private const byte PALETTE_METADATA_SIZE = 48;
        /// <summary>
        /// 54 zero bytes close the header so that it spans the standard 128 PCX bytes: 4 single
        /// bytes, 6 words, 48 colormap bytes, 2 single bytes, 4 words, then this filler.
        /// </summary>
        private const byte PCX_FILLER_SIZE = 54;
        /// <summary>
        /// Tag of the Generic metadata tree that CreateMetadata builds; ReadSaveInfo compares
        /// against the same value.
        /// </summary>
        private const byte PALETTE_METADATA_TAG = 12;

        /// <summary>
        /// 256 palette entries of three bytes each. ReadPalette counts this many bytes back from
        /// the end of the file, and EQ writes the same count after the marker byte.
        /// </summary>
        private const int PCX_MAPPING_TABLE_SIZE = 768;

        public PcxFormat()
            : base() 						// Calling constructor of LY
        {
            // Init runs after the LY constructor has finished, so the values it sets replace any
            // that constructor assigned.
            Init();
        }

        //PcxFormat::GetLoadOptionsObject
        // Return new options object for PCX format.
        public override BY PP()
        {
            // A fresh ELB on every call; ELB adds nothing to BY, so PCX carries no format-specific
            // options.
            return new ELB();
        }

        //PcxFormat::DefaultCompression
        // Method returns default compression for PCX format
        public override int WO(VDB stream, BY options)
        {
            // Returns the constant 1, whatever the stream and options hold.
            return 1;
        }

        //PcxFormat::WriteInternal
        public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool flag)
        {
            // Lists the pixel layouts the writer can emit: indexed at 1, 4 and 8 bits, and RGB at
            // 8 bits per channel. These match the bit sums 1, 4, 8 and 24 that DumpHead and
            // DumpRasterLines handle. The index returned by Add is not used.
            ArrayList bppList = new ArrayList();
            int supportedBit;
            supportedBit = bppList.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));
            supportedBit = bppList.Add(new EZ(ImGearColorSpaceIDs.I, 4, 0, null));
            supportedBit = bppList.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, null));
            supportedBit = bppList.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));

            // page, the layout list, saveOptions and flag are handed to GZ.U, and its result is
            // returned unchanged.
            return GZ.U(page, bppList, saveOptions, flag);
        }

        /// <summary>
        /// Holds no data; ReadSaveInfo only creates and returns it.
        /// </summary>
        private class PcxSaveInfo
        {
            public PcxSaveInfo()
            {
                // Constructor for PcxSaveInfo
            }
        }

        private PcxSaveInfo ReadSaveInfo(ImGearRasterPage page)
        {
            // Walks the page metadata looking for the Generic tree with tag 12 that CreateMetadata
            // attaches on load, stopping at the first leaf whose format is not Generic. Null
            // metadata gives a null root, so nothing is walked, and the returned PcxSaveInfo
            // carries no fields in either case.
            PcxSaveInfo saveInfo = new PcxSaveInfo();
            ImGearMetadataNode rootNode = (null == page.Metadata ? null : page.Metadata.Child);
            if ((rootNode != null) && (rootNode is ImGearMetadataTree))
            {
                ImGearMetadataTree tree = ((ImGearMetadataTree)rootNode);
                if ((tree.Format == ImGearMetadataFormats.Generic) && (tree.Tag == 12))
                {
                    foreach (ImGearMetadataNode childNode in tree.Children)
                    {
                        if (childNode is ImGearMetadataLeaf)
                        {
                            ImGearMetadataLeaf leaf = ((ImGearMetadataLeaf)childNode);
                            if (leaf.Format != ImGearMetadataFormats.Generic)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            return saveInfo;
        }

        private int SumBits(int[] bits)
        {
            // Adds the bits of every channel, so an RGB layout of {8, 8, 8} gives 24 and a single
            // indexed channel of 4 gives 4. An empty array gives 0, which matches no case in
            // DumpHead or DumpRasterLines.
            int sum = 0;

            for (int i = 0; i < bits.Length; i++)
            {
                sum += bits[i];
            }

            return sum;
        }



        //PcxFormat::DumpHead
        private void DumpHead(ImGearRasterPage page, VDB stream, ELB options, XY saveData, ref ImGearRGBQuad[] palette)
        {
            // Fills a PcxHeader from the page and hands its fields to stream.IB in PCX header
            // order. bitCount decides bits per pixel, planes and the even-padded line length. Only
            // a palette of at most 16 entries is copied into the header colormap; a 256-entry
            // palette goes into the trailer that EQ appends.
            PcxSaveInfo saveInfo = ReadSaveInfo(page);
            int bitCount = SumBits(saveData.C);
            stream.BC = 0;
            PcxFormat.PcxInfo info = new PcxFormat.PcxInfo();
            int width = page.DIB.Width;

            // ---------------------------------------------------------------
            // Headers of PCX file
            // ---------------------------------------------------------------
            info.Header.Manufacturer = PCX_CODE1;
            // Version 5 is the version ReadPalette requires before it looks for a 256-entry table
            // at the end of the file.
            info.Header.Version = 5;

            switch (bitCount)
            {
                case 1:
                    info.Header.BitsPerPixel = 1;
                    // Eight pixels per byte, rounded up, then padded to an even byte count: width
                    // 13 gives 20/8 = 2 bytes, already even, while width 17 gives 3, padded to 4.
                    info.Header.BytesPerLine = (ushort)((width + 7) / 8 + ((width + 7) / 8) % 2);
                    info.Header.Planes = 1;
                    break;
                case 4:
                    info.Header.BitsPerPixel = 4;
                    // Two pixels per byte, rounded up, then padded to even: width 5 gives 3 bytes,
                    // padded to 4.
                    info.Header.BytesPerLine = (ushort)((width + 1) / 2 + ((width + 1) / 2) % 2);
                    info.Header.Planes = 1;
                    break;
                case 8:
                    info.Header.BitsPerPixel = 8;
                    // One byte per pixel, padded to even: width 7 gives 8.
                    info.Header.BytesPerLine = (ushort)(width + width % 2);
                    info.Header.Planes = 1;
                    break;
                case 24:
                    // 24-bit RGB is stored as three 8-bit planes, one per channel, each
                    // BytesPerLine bytes long.
                    info.Header.BitsPerPixel = 8;
                    info.Header.BytesPerLine = (ushort)(width + width % 2);
                    info.Header.Planes = 3;
                    break;
                default:
                    // Any other bit sum leaves these fields at their zero defaults, and
                    // DumpRasterLines writes no rows for it.
                    break;
            }

            // Encoding 1 marks RLE data; every row that DumpRasterLines writes goes through
            // CompressRLE, so the value is fixed.
            info.Header.Encoding = 1;
            info.Header.Reserved = 0;
            info.Header.PaletteInfo = 1;
            info.Header.HScreenSize = 0;
            info.Header.VScreenSize = 0;
            byte[] colormap = new byte[PALETTE_METADATA_SIZE];

            for (int k = 0; k < colormap.Length; k++)
            {
                colormap[k] = 0;
            }

            // Palettes of up to 16 entries fill the first 3*n colormap bytes and the rest stay
            // zero. A 2-entry palette fills 6 bytes, which ReadPalette reads back for 1-bit
            // images.
            if (null != palette && palette.Length <= (ushort)16)
            {
                for (int index = 0; index < palette.Length; index++)
                {
                    colormap[3 * index + 0] = palette[index].Red;
                    colormap[3 * index + 1] = palette[index].Green;
                    colormap[3 * index + 2] = palette[index].Blue;
                }
            }

            info.Header.Colormap = colormap;
            stream.IB(info.Header.Manufacturer);
            stream.IB(info.Header.Version);
            stream.IB(info.Header.Encoding);
            stream.IB(info.Header.BitsPerPixel);
            info.Header.XMin = 0;
            info.Header.YMin = 0;
            // Coordinates are inclusive, so XMax is the width minus 1; the loader rebuilds the
            // width as XMax - XMin + 1.
            info.Header.XMax = page.DIB.Width - 1;
            info.Header.YMax = page.DIB.Height - 1;
            stream.IB((ushort)info.Header.XMin);
            stream.IB((ushort)info.Header.YMin);
            stream.IB((ushort)info.Header.XMax);
            stream.IB((ushort)info.Header.YMax);
            ImGearResolution resolution = ((ImGearResolution)(page.DIB.ImageResolution));
            // The resolution is converted to inches and only the numerators are written as DPI.
            // Denominators are not stored, and the ushort casts keep only the low 16 bits.
            resolution.ConvertUnits(ImGearResolutionUnits.INCHES);
            info.Header.HorizontalDpi = resolution.XNumerator;
            info.Header.VerticalDpi = resolution.YNumerator;
            stream.IB((ushort)(info.Header.HorizontalDpi));
            stream.IB((ushort)(info.Header.VerticalDpi));
            stream.IB(colormap);
            stream.IB(info.Header.Reserved);
            stream.IB((byte)(info.Header.Planes));
            stream.IB((ushort)(info.Header.BytesPerLine));
            stream.IB((ushort)(info.Header.PaletteInfo));
            info.Header.HScreenSize = 0;
            info.Header.VScreenSize = 0;
            stream.IB((ushort)(info.Header.HScreenSize));
            stream.IB((ushort)(info.Header.VScreenSize));
            // 54 zero bytes pad the header to 128 bytes, matching the filler the loader skips
            // before raster data.
            byte[] filler = new byte[PCX_FILLER_SIZE];

            for (int k = 0; k < filler.Length; k++)
            {
                filler[k] = 0;
            }

            stream.IB(filler);
        }

        //PcxFormat::CompressRLE
        private void CompressRLE(VDB stream, byte[] data, int offset, int count)
        {
            // Encodes data[offset .. offset+count) with PCX run-length rules. A run of 2 to 63
            // equal bytes becomes a count byte 0xC0|n followed by the value, because only 6 bits
            // hold the count; for example, 5,5,5 becomes C3 05. A single byte with its top two
            // bits set would be read back as a count byte, so it is written as a run of one: 200
            // (0xC8) becomes C1 C8, while 63 is written as it is.
            byte[] pair = new byte[2];
            int start = 0;

            while (start < count)
            {
                int end = start + 1;

                // Extends the run while bytes repeat, stopping at count or once the run reaches 63
                // bytes.
                while ((end < count) && (data[offset + end] == data[offset + start]) && (end - start < 63))
                {
                    end++;
                }

                if (end - start > 1)
                {
                    pair[0] = (byte)((byte)(end - start) | 0xC0);
                    pair[1] = data[offset + start];
                    stream.IB(pair);
                }
                else
                    if ((data[offset + start] & 0xC0) != 0)
                {
                    pair[0] = 0xc1;
                    pair[1] = data[offset + start];
                    stream.IB(pair);
                }
                else
                {
                    stream.IB(data[offset + start]);
                }

                start = end;
            }
        }

        //PcxFormat::WriteRGB
        private void WriteRgb(ImGearRasterPage page, VDB stream, XY saveData)
        {
            // Splits each row of interleaved RGB triples into three planes, each padded to an even
            // length. Width 5 gives planeSize 6, so red fills bytes 0-4, green 6-10 and blue 12-16
            // of an 18-byte line. The padding bytes are never written, so they stay zero.
            int planeSize = page.DIB.Width + page.DIB.Width % 2;
            int lineSize = planeSize * 3;
            byte[] line = new byte[lineSize];

            for (int row = 0; row < page.DIB.Height; row++)
            {
                // saveData.K supplies the source row, whose Content is read as bytes starting at
                // Offset.
                ImGearArrayRef raster = saveData.K(page.DIB, row, saveData);
                byte[] pixels = (byte[])raster.Content;

                for (int x = 0; x < page.DIB.Width; x++)
                {
                    line[x] = pixels[raster.Offset + 3 * x];
                    line[planeSize + x] = pixels[raster.Offset + 3 * x + 1];
                    line[planeSize + planeSize + x] = pixels[raster.Offset + 3 * x + 2];
                }

                // Each row is compressed in its own call, so the runs written here never span two
                // rows.
                CompressRLE(stream, line, 0, lineSize);
            }
        }

        
        //PcxFormat::Write8
        private void Write8Bit(ImGearRasterPage page, VDB stream, XY saveData)
        {
            // Uses the padded row length from the 8-bit case of DumpHead: width 7 compresses 8
            // bytes starting at raster.Offset, directly from the source row.
            int lineSize = page.DIB.Width + page.DIB.Width % 2;

            for (int row = 0; row < page.DIB.Height; row++)
            {
                ImGearArrayRef raster = saveData.K(page.DIB, row, saveData);
                CompressRLE(stream, (byte[])(raster.Content), raster.Offset, lineSize);
            }
        }

        //PcxFormat::Write16
        private void Write4Bit(ImGearRasterPage page, VDB stream, XY saveData)
        {
            // Uses the padded length from the 4-bit case of DumpHead; line, lineSize and the pixel
            // width are handed to GDB.FB before the row is compressed.
            int lineSize = (page.DIB.Width + 1) / 2 + ((page.DIB.Width + 1) / 2) % 2;
            byte[] line = new byte[lineSize];

            for (int row = 0; row < page.DIB.Height; row++)
            {
                ImGearArrayRef raster = saveData.K(page.DIB, row, saveData);

                GDB.FB((byte[])(raster.Content), raster.Offset, line, lineSize, page.DIB.Width);

                CompressRLE(stream, line, 0, lineSize);
            }
        }

        //PcxFormat::Write4
        private void Write1Bit(ImGearRasterPage page, VDB stream, XY saveData)
        {
            // Uses the padded length from the 1-bit case of DumpHead, e.g. 4 bytes for width 17.
            int lineSize = (page.DIB.Width + 7) / 8 + ((page.DIB.Width + 7) / 8) % 2;
            byte[] line = new byte[lineSize];
            int row;

            for (row = 0; row < page.DIB.Height; row++)
            {
                ImGearArrayRef raster = saveData.K(page.DIB, row, saveData);

                GDB.S((int[])(raster.Content), line, raster.Offset, lineSize);

                CompressRLE(stream, line, raster.Offset, lineSize);
            }
        }

        //PcxFormat::DumpRasterLineE
        private void DumpRasterLines(ImGearRasterPage page, VDB stream, ELB options, XY saveData)
        {
            // Chooses the row writer from the same bit sum DumpHead used, so the rows agree with
            // the header; any other sum writes no rows.
            int bitCount = SumBits(saveData.C);
            switch (bitCount)
            {
                case 1:
                    Write1Bit(page, stream, saveData);
                    break;
                case 4:
                    Write4Bit(page, stream, saveData);
                    break;
                case 8:
                    Write8Bit(page, stream, saveData);
                    break;
                case 24:
                    WriteRgb(page, stream, saveData);
                    break;
                default:
                    break;
            }
        }

        //PcxFormat::SavingPass
        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
        {
            // Saving runs in the order header, RLE rows, then the optional 256-color trailer. The
            // trailer has to come last because ReadPalette finds it by counting 768 bytes back
            // from the end of the file.
            ELB pcxOptions = (ELB)options;

            // The using block disposes saveData after the last write, both on normal exit and when
            // an exception is thrown.
            using (XY saveData = base.GQ(page, pcxOptions, compression, saveOptions))
            {

                // When base.GQ yields null, ImGearException.ThrowError is called with the PCX
                // format and the requested compression.
                if (null == saveData)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidImageFormatForCompression, MOB.B(31), (int)ImGearFormats.PCX, (int)compression);
                }

                ImGearRGBQuad[] palette = saveData.B.B;

                // palette is passed by ref, but DumpHead does not replace it, so the same array is
                // checked below.
                this.DumpHead(page, stream, pcxOptions, saveData, ref palette);

                this.DumpRasterLines(page, stream, pcxOptions, saveData);

                // Only a palette of exactly 256 entries produces the trailer: marker byte 12
                // followed by 768 RGB bytes, which ReadPalette reads back for version 5 files.
                if (null != palette && 256 == palette.Length)
                {
                    stream.IB((byte)12);
                    for (int index = 0; index < 256; index++)
                    {
                        stream.IB(palette[index].Red);
                        stream.IB(palette[index].Green);
                        stream.IB(palette[index].Blue);
                    }
                }
            }
        }

        // Builds the palette of the loaded image
        private ImGearRGBQuad[] ReadPalette(PcxInfo info, VDB stream)
        {
            // Builds the palette from the header bit count. 1 bit uses the first two colormap
            // triples, and other counts below 8 use a 16-entry table. Counts from 8 to 23 in
            // version 5 files use the 768-byte table at the end of the file. Every other case
            // returns null. defaultColormap holds the 16 triples used for version 3 headers.
            byte[] defaultColormap = {
                                      0, 0, 0, 0, 0, 128, 0, 128, 0, 0, 128, 128,
                                      128, 0, 0, 128, 0, 128, 128, 128, 0, 128, 128, 128,
                                      192, 192, 192, 0, 0, 255, 0, 255, 0, 0, 255, 255,
                                      255, 0, 0, 255, 0, 255, 255, 255, 0, 255, 255, 255
                                     };
            ImGearRGBQuad[] palette = null;
            int bitCount = info.Header.BitsPerPixel * info.Header.Planes;

            if (bitCount == 1)
            {
                palette = new ImGearRGBQuad[2];
                palette[0].Red = info.Header.Colormap[0];
                palette[0].Green = info.Header.Colormap[1];
                palette[0].Blue = info.Header.Colormap[2];
                palette[1].Red = info.Header.Colormap[3];
                palette[1].Green = info.Header.Colormap[4];
                palette[1].Blue = info.Header.Colormap[5];

                // Only an explicit white-then-black header pair is kept; any other pair becomes
                // black for index 0 and white for index 1.
                bool whiteOnBlack = palette[0].Red == 255 && palette[0].Green == 255 && palette[0].Blue == 255
                    && palette[1].Red == 0 && palette[1].Green == 0 && palette[1].Blue == 0;

                if (!whiteOnBlack)
                {
                    palette[0].Red = palette[0].Green = palette[0].Blue = 0;
                    palette[1].Red = palette[1].Green = palette[1].Blue = 255;
                }
            }
            else if (bitCount < 8)
            {
                palette = new ImGearRGBQuad[16];
                // Version 3 headers take the built-in table; every other version reads the 48
                // header colormap bytes.
                byte[] source = (info.Header.Version != 3) ? info.Header.Colormap : defaultColormap;

                for (int index = 0; index < 16; index++)
                {
                    palette[index].Red = source[3 * index];
                    palette[index].Green = source[3 * index + 1];
                    palette[index].Blue = source[3 * index + 2];
                }
            }
            else if (info.Header.Version == 5 && bitCount < 24)
            {
                palette = new ImGearRGBQuad[256];
                // The stream.GB value saved here is passed back to stream.OB with RDB.Begin once
                // the table is handled, so RP continues from where it called ReadPalette.
                long position = stream.GB;
                stream.OB(-PCX_MAPPING_TABLE_SIZE, RDB.End);

                // A stream.GB value under 128 after the OB call means a table 768 bytes from the
                // end would overlap the 128-byte header, so entry i becomes gray level (i, i, i).
                // Otherwise, 256 RGB triples are taken with stream.LB.
                if (stream.GB < 128)
                {
                    for (int index = 0; index < 256; index++)
                    {
                        palette[index].Red = palette[index].Green = palette[index].Blue = (byte)index;
                    }
                }
                else
                {
                    for (int index = 0; index < 256; index++)
                    {
                        palette[index].Red = stream.LB();
                        palette[index].Green = stream.LB();
                        palette[index].Blue = stream.LB();
                    }
                }

                stream.OB(position, RDB.Begin);
            }

            return palette;
        }

        /// <summary>
        /// Mirrors each header field as a leaf of a Generic tree tagged 12, single-byte fields as
        /// Raw8 and word fields as Raw16, under the PcdTags values noted beside each read in RP. UP
        /// later sets page.Metadata.Child to info.AL.
        /// </summary>
        private void CreateMetadata(PcxInfo info)
        {
            info.AL = new ImGearMetadataTree(ImGearMetadataFormats.Generic, PALETTE_METADATA_TAG);
            ImGearMetadataLeaf leaf;

            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdMajorVersionTag, info.Header.Manufacturer, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdMinorVersionTag, info.Header.Version, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrRotationTag, info.Header.Encoding, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrFlipTag, info.Header.BitsPerPixel, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);

            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrStartingColTag, info.Header.XMin, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrStartingRowTag, info.Header.YMin, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrEndingColTag, info.Header.XMax, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrEndingRowTag, info.Header.YMax, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrPixelsPerIn256Tag, info.Header.HorizontalDpi, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrPixelsPerIn256Tag + 1, info.Header.VerticalDpi, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrMappingTableTag, info.Header.Colormap, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrGlobalModeTag, info.Header.Reserved, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrBitsPerPixelTag, info.Header.Planes, ImGearNativeDataTypes.Raw8, true);
            info.AL.Children.Add(leaf);

            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrBytesPerRowTag, info.Header.BytesPerLine, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrBytesPerPlaneTag, info.Header.PaletteInfo, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrBytesPerPlaneTag, info.Header.PaletteInfo, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrInterleavedTag, info.Header.HScreenSize, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);

            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrInterleavedTag + 1, info.Header.VScreenSize, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
            leaf = new ImGearMetadataLeaf(ImGearMetadataFormats.Generic, (int)PcdTags.PcdIrrFiller1Tag, info.Header.Filler, ImGearNativeDataTypes.Raw16, true);
            info.AL.Children.Add(leaf);
        }

        // PcxFormat::LoadHead
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options)
        {
            // Reads the header fields in file order into a PcxInfo, mirrors them as metadata when
            // asked, and builds the palette. It then rejects headers whose size or line length
            // cannot describe the image. UP and TP later cast and use the returned PcxInfo.
            PcxFormat.PcxInfo info = new PcxInfo();
            // Store start offset from module start 
            long start = stream.GB;
            // ---------------------------------------------------------------
            // Headers of PCX file
            // ---------------------------------------------------------------
            info.FileEnd = stream.OB(0, RDB.End);
            // FileEnd, set just above from stream.OB with RDB.End, bounds every UncompressRLE
            // call; this call goes back to the saved start before the fields are read.
            long position = stream.OB(start, RDB.Begin);
            // Metadata tags
            info.Header.Manufacturer = stream.LB();          // PcdMajorVersionTag
            info.Header.Version = stream.LB();          // PcdMinorVersionTag
            info.Header.Encoding = stream.LB();          // PcdIrrRotationTag
            info.Header.BitsPerPixel = stream.LB();          // PcdIrrFlipTag
            info.Header.XMin = stream.DC();         // PcdIrrStartingCol
            info.Header.YMin = stream.DC();         // PcdIrrStartingRow
            info.Header.XMax = stream.DC();         // PcdIrrEndingCol
            info.Header.YMax = stream.DC();         // PcdIrrEndingRow
            info.Header.HorizontalDpi = stream.DC();         // PcdIrrPixelsPerIn256Tag
            info.Header.VerticalDpi = stream.DC();         // PcdIrrPixelsPerIn256Tag + 1
            byte[] colormap = new byte[PALETTE_METADATA_SIZE];
            colormap = stream.LC(PALETTE_METADATA_SIZE); // PcdIrrMappingTableTag
            info.Header.Colormap = colormap;
            info.Header.Reserved = stream.LB();         // PcdIrrGlobalModeTag
            info.Header.Planes = stream.LB();         // PcdIrrBitsPerPixelTag
            info.Header.BytesPerLine = stream.DC();         // PcdIrrBytesPerRowTag
            info.Header.PaletteInfo = stream.DC();         // PcdIrrBytesPerPlaneTag
            info.Header.HScreenSize = stream.DC();         // PcdIrrInterleavedTag
            info.Header.VScreenSize = stream.DC();         // PcdIrrInterleavedTag + 1
            byte[] filler = new byte[PCX_FILLER_SIZE];
            filler = stream.LC(PCX_FILLER_SIZE);
            info.Header.Filler = filler;

            if (loadMetadata)
            {
                this.CreateMetadata(info);
            }

            // ReadPalette runs before the checks below and restores the stream, so raster decoding
            // starts right after the header fields.
            info.CL = ReadPalette(info, stream);

            // A zero bit count, or a zero width or height such as XMax 99 with XMin 100, is
            // treated as corrupt before any pixels are read.
            if (info.Header.BitsPerPixel * info.Header.Planes == 0 || info.Header.XMax - info.Header.XMin + 1 == 0 || info.Header.YMax - info.Header.YMin + 1 == 0)
                ImGearException.ThrowError(ImGearErrorCodes.SystemCorrupted);

            int headerWidth = info.Header.XMax - info.Header.XMin + 1;
            int headerBitCount = info.Header.BitsPerPixel * info.Header.Planes;
            // For 8 and 24 bits, each plane row must hold at least one byte per pixel, so width 10
            // with BytesPerLine 8 is rejected. For 4 planes of 1 bit, each plane row needs
            // (width+7)/8 bytes, e.g. 2 for width 13.
            if ((headerBitCount == 8 || headerBitCount == 24) && info.Header.BytesPerLine < headerWidth)
                ImGearException.ThrowError(ImGearErrorCodes.SystemCorrupted);
            if (headerBitCount == 4 && info.Header.BitsPerPixel == 1 && info.Header.BytesPerLine < (headerWidth + 7) / 8)
                ImGearException.ThrowError(ImGearErrorCodes.SystemCorrupted);

            return info;
        }

        //PcxFormat::UncompressRLE
        private void UncompressRLE(VDB stream, byte[] buffer, int count, ref RunState run, long end)
        {
            // Fills buffer[0..count) from the RLE stream. A run longer than the space left is cut,
            // and its leftover length and value go into run so that the next call, which handles
            // the next row, starts with them. Example: count 4 with two bytes filled, then a run
            // of 5, writes two bytes here and sets run.Remaining to 2 + 5 - 4 = 3. Reading stops
            // once stream.GB reaches end.
            int filled = 0;
            // A run carried over from the previous row is written first; it may fill the whole
            // buffer and carry its remainder further.
            if (run.Remaining > 0)
            {
                if (run.Remaining > count)
                {
                    filled = count;
                    RAB.O(buffer, 0, filled, run.Value);
                    run.Remaining -= count;
                }
                else
                {
                    filled = run.Remaining;
                    RAB.O(buffer, 0, filled, run.Value);
                    run.Remaining = 0;
                }
            }
            while (filled < count)
            {
                if (end <= stream.GB)
                    break;
                byte code = stream.LB();
                // A byte above 192 is a count byte whose low six bits give the run length; any
                // other byte is stored as one pixel byte.
                if ((int)code > 192)
                {
                    code = (byte)((int)code & 0x3F);
                    // A count byte with no value byte before end ends the row.
                    if (end <= stream.GB)
                        break;
                    byte value = stream.LB();
                    if (filled + (int)code > count)
                    {
                        run.Value = value;
                        run.Remaining = filled + (int)code - count;
                        code = (byte)(count - filled);
                    }
                    RAB.O(buffer, filled, (int)code, value);
                    filled += (int)code;
                }
                else
                    buffer[filled++] = code;
            }
        }

        //PcxFormat::ReadRGB
        private void ReadRgb(ImGearRasterPage page, VDB stream, PcxInfo info)
        {
            // Each row holds three planes of BytesPerLine bytes (red, green, blue), which are
            // interleaved into RGB triples in the page raster. With BytesPerLine 4, the plane
            // indices start at 0, 4 and 8. Only dib.Width pixels are copied, so the padding at the
            // end of each plane is skipped.
            LBB dib = (LBB)page.DIB;
            int lineSize = info.Header.BytesPerLine * 3;
            byte[] line;
            RunState run;
            run.Value = 0;
            run.Remaining = 0;

            for (int row = 0; row < dib.Height; row++)
            {
                ImGearArrayRef raster = (dib).GetRaster(row);
                if (1 == info.Header.Encoding)
                {
                    // A new buffer is made for each row, so bytes left unfilled when the data ends
                    // early stay zero.
                    line = new byte[lineSize];
                    this.UncompressRLE(stream, line, line.Length, ref run, info.FileEnd);
                }
                else
                    line = stream.LC(lineSize);
                int red = 0;
                int green = info.Header.BytesPerLine;
                int blue = 2 * green;
                int count = dib.Width * 3;
                for (int target = 0; target < count; )
                {
                    ((byte[])(raster.Content))[raster.Offset + target++] = line[red++];
                    ((byte[])(raster.Content))[raster.Offset + target++] = line[green++];
                    ((byte[])(raster.Content))[raster.Offset + target++] = line[blue++];
                }
            }
        }

        //PcxFormat::Read8
        private void Read8(ImGearRasterPage page, VDB stream, PcxInfo info)
        {
            // One byte per pixel: the first dib.Width bytes of each decoded row are copied and the
            // padding is dropped. With Encoding 1 the rows are RLE-decoded; otherwise BytesPerLine
            // bytes are taken with stream.LC.
            LBB dib = (LBB)page.DIB;
            byte[] line = new byte[info.Header.BytesPerLine];
            RunState run;
            run.Value = 0;
            run.Remaining = 0;

            for (int row = 0; row < dib.Height; row++)
            {
                ImGearArrayRef raster = (dib).GetRaster(row);
                if (1 == info.Header.Encoding)
                    this.UncompressRLE(stream, line, line.Length, ref run, info.FileEnd);
                else
                    line = stream.LC(info.Header.BytesPerLine);

                for (int x = 0; x < dib.Width; x++)
                {
                    ((byte[])(raster.Content))[raster.Offset + x] = line[x];
                }
            }
        }

        // Moves one bit of a plane byte to the given position
        private byte ExtractBit(byte value, int sourceBit, int targetBit)
        {
            // sourceBit counts from the most significant bit, so 0 means 0x80. The chosen bit
            // moves to bit 0 and is then shifted left by 7 - targetBit: value 0x20 with sourceBit
            // 2 yields 1 for targetBit 7 and 8 for targetBit 4.
            byte[] masks = {
                                      (byte)0x80,(byte)0x40,(byte)0x20,(byte)0x10, 
                                      (byte)0x08,(byte)0x04,(byte)0x02,(byte)0x01 
					 };

            return (byte)(((value & masks[sourceBit]) >> (7 - sourceBit)) << (7 - targetBit));
        }

        //PcxFormat::Read4_1In8
        private byte PackPlaneBits(byte[] planes, int bit)
        {
            // Builds a 4-bit palette index for the pixel at position bit from one byte of each
            // plane, with plane 0 as bit 0 and plane 3 as bit 3: a pixel set in planes 0 and 2
            // gives 1 | 4 = 5.
            return (byte)(ExtractBit(planes[ 0], bit, 7) | ExtractBit(planes[ 1], bit, 6) | ExtractBit(planes[ 2], bit, 5) | ExtractBit(planes[ 3], bit, 4));
        }

        //PcxFormat::Read4_1
        private void Read4(ImGearRasterPage page, VDB stream, PcxInfo info)
        {
            // Handles both 4-bit layouts, 4 planes of 1 bit and 1 plane of 4 bits, writing one
            // byte per pixel into the page raster. Rows are RLE-decoded here whatever Encoding
            // says.
            LBB dib = (LBB)page.DIB;
            byte[] line = new byte[info.Header.BytesPerLine * info.Header.Planes];
            RunState run;
            run.Value = 0;
            run.Remaining = 0;

            for (int row = 0; row < dib.Height; row++)
            {
                ImGearArrayRef raster = (dib).GetRaster(row);
                this.UncompressRLE(stream, line, line.Length, ref run, info.FileEnd);
                byte[] pixels = (byte[])raster.Content;
                int target = raster.Offset;

                if (1 == info.Header.BitsPerPixel)
                {
                    byte[] planes = new byte[4];
                    for (int plane = 0; plane < 4; plane++)
                    {
                        // planes holds the current byte of each plane; plane p starts at p *
                        // BytesPerLine in the decoded row.
                        planes[plane] = line[plane * info.Header.BytesPerLine];
                    }
                    int bit = 0;
                    int column = 1;

                    // Each step takes two pixels from the same plane bytes. After bit 6, meaning
                    // the pair 6 and 7, all 8 pixels of those bytes are used and the next column's
                    // byte of each plane is loaded. A width of 16 therefore uses columns 0 and 1
                    // of every plane.
                    for (int x = 0; x < dib.Width; x += 2)
                    {
                        pixels[target++] = this.PackPlaneBits(planes, bit);
                        pixels[target++] = this.PackPlaneBits(planes, bit + 1);

                        if (6 == bit)
                        {
                            bit = 0;
                            for (int plane = 0; plane < 4; plane++)
                            {
                                // Guards the load that follows the last full column, where plane p
                                // would index past the end of the decoded row.
                                if (plane * info.Header.BytesPerLine + column >= line.Length)
                                    break;
                                planes[plane] = line[plane * info.Header.BytesPerLine + column];
                            }
                            column++;
                        }
                        else
                        {
                            bit += 2;
                        }
                    }
                }
                else
                {
                    // For one plane of 4 bits, each byte splits into its high nibble, the left
                    // pixel, and its low nibble, the right pixel.
                    for (int index = 0; index < line.Length; index++)
                    {
                        byte value = line[index];
                        pixels[target++] = (byte)((value & 0xF0) >> 4);
                        pixels[target++] = (byte)(value & 0x0F);
                    }
                }
            }
        }

        private static int GetStride(int width, int bitsPerPixel)
        {
            // Bytes in a row, rounded up to a multiple of 32 bits; + binds tighter than &, so
            // width 13 at 1 bit gives (13 + 31) & -32 = 32 bits, which is 4 bytes.
            return (width * bitsPerPixel + 31 & -32) >> 3;
        }

        //PcxFormat::Read1
        private void Read1(ImGearRasterPage page, VDB stream, PcxInfo info)
        {
            KBB dib = ((KBB)page.DIB);
            // adjust length here and in extraction as we have to provide long enough buffer for unpacker since PackWords expects > 1 byte to be there.
            byte[] line = new byte[Math.Max(GetStride(dib.Width, 1), info.Header.BytesPerLine)];
            RunState run;
            run.Value = 0;
            run.Remaining = 0;
            // bits is created once for the row width and reused: each row's bytes go through GDB.R
            // into it, and the result of GDB.P is stored as dib.D[row].
            int[] bits = GDB.O(dib.Width);

            for (int row = 0; row < dib.Height; row++)
            {
                UncompressRLE(stream, line, info.Header.BytesPerLine, ref run, info.FileEnd);
                GDB.R(line, 0, bits, dib.Width);
                dib.D[row] = GDB.P(bits);
            }
        }

        //PcxFormat::DecompressAndPutRasterLinesF
        public override void TP(ImGearRasterPage page, VDB stream, IY loadInfo)
        {
            // Dispatches on the same BitsPerPixel * Planes product that UP used to size the page,
            // so 1 bit with 4 planes goes to Read4; any other product reads no rows.
            ImGearDIB dib = page.DIB;
            PcxInfo info = (PcxInfo)loadInfo;

            int bitCount = info.Header.BitsPerPixel * info.Header.Planes;
            switch (bitCount)
            {
                case 1:
                    Read1(page, stream, info);
                    break;
                case 4:
                    Read4(page, stream, info);
                    break;
                case 8:
                    Read8(page, stream, info);
                    break;
                case 24:
                    ReadRgb(page, stream, info);
                    break;
                default:
                    break;
            }
        }

        private void Init()
        {
            this.A = ImGearFormats.PCX;
            this.B = MOB.B(6606);
            this.C = MOB.B(6613);
            this.D = MOB.B(6654);
        }

        //PcxFormat::HeadVerify
        // Head verify true if the data starts with a PCX header
        public override bool JP(VDB stream)
        {
            // Accepts the stream when the first byte is 10, the version is below 6 and the
            // encoding is 0 or 1. stream.KB(3) is checked first, and stream.OB(0, RDB.Begin) is
            // called before the outcome is returned.
            if (!stream.KB(3))
            {
                return false;
            }

            stream.BC = 0;
            byte manufacturer = stream.LB();
            byte version = stream.LB();
            byte encoding = stream.LB();
            long position = stream.OB(0, RDB.Begin);

            if (manufacturer == PCX_CODE1 && version < 6 && (encoding == 1 || encoding == 0))
            {
                return true;
            }

            return false;
        }

        //PcxFormat::AllocPage
        public override ImGearRasterPage UP(IY loadInfo)
        {
            PcxFormat.PcxInfo info = (PcxInfo)loadInfo;
            ImGearRasterPage page = null;

            int[] depths;
            // Resolution comes from the header DPI words and falls back to the screen size words
            // only when both DPI values are zero. For example, DPI 0/0 with screen sizes 1024/768
            // gives 1024 by 768 per inch; both denominators are 1.
            ImGearResolution resolution = new ImGearResolution();
            resolution.Units = ImGearResolutionUnits.INCHES;
            resolution.YDenominator = resolution.XDenominator = 1;

            if (info.Header.HorizontalDpi == 0 && info.Header.VerticalDpi == 0)
            {
                resolution.XNumerator = info.Header.HScreenSize;
                resolution.YNumerator = info.Header.VScreenSize;
            }
            else
            {
                resolution.XNumerator = info.Header.HorizontalDpi;
                resolution.YNumerator = info.Header.VerticalDpi;
            }

            // The page is XMax - XMin + 1 by YMax - YMin + 1 pixels. A product of 1, 4 or 8 bits
            // gives an indexed page of that depth, and 24 bits gives an RGB page of three 8-bit
            // channels; RP has already rejected zero sizes and bit counts.
            int bitCount = info.Header.BitsPerPixel * info.Header.Planes;

            switch (bitCount)
            {
                case 1:
                    depths = new int[1];
                    depths[0] = 1;
                    page = new ImGearRasterPage(info.Header.XMax - info.Header.XMin + 1, info.Header.YMax - info.Header.YMin + 1, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
                    break;
                case 4:
                    depths = new int[1];
                    depths[0] = 4;
                    page = new ImGearRasterPage(info.Header.XMax - info.Header.XMin + 1, info.Header.YMax - info.Header.YMin + 1, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
                    break;
                case 8:
                    depths = new int[1];
                    depths[0] = 8;
                    page = new ImGearRasterPage(info.Header.XMax - info.Header.XMin + 1, info.Header.YMax - info.Header.YMin + 1, new ImGearColorSpace(ImGearColorSpaceIDs.I), depths, false);
                    break;
                case 24:
                    depths = new int[3];
                    depths[0] = depths[1] = depths[2] = bitCount = 8;
                    page = new ImGearRasterPage(info.Header.XMax - info.Header.XMin + 1, info.Header.YMax - info.Header.YMin + 1, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), depths, false);
                    break;
                default:
                    break;
            }

            page.DIB.ImageResolution = resolution;
            // The metadata tree that CreateMetadata built in RP, when loadMetadata was set, is
            // attached to the page here.
            page.Metadata.Child = info.AL;

            return page;
        }

        // Main structure of format
        private struct PcxHeader
        {
            /// <summary>
            /// Fields are listed in file order. Single-byte fields stay bytes and word fields are
            /// widened to int; DumpHead casts the words back to ushort when writing.
            /// </summary>
            public byte Manufacturer;
            public byte Version;
            public byte Encoding;
            public byte BitsPerPixel;
            public int XMin;
            public int YMin;
            public int XMax;
            public int YMax;
            public int HorizontalDpi;

            public int VerticalDpi;
            /// <summary>
            /// 48 bytes holding 16 RGB triples.
            /// </summary>
            public byte[] Colormap;
            public byte Reserved;
            public byte Planes;
            public int BytesPerLine;
            /// <summary>
            /// DumpHead writes this as 1; on load it is only stored and mirrored as metadata.
            /// </summary>
            public int PaletteInfo;
            public int HScreenSize;
            public int VScreenSize;

            /// <summary>
            /// 54 bytes that pad the header to 128.
            /// </summary>
            public byte[] Filler;
        }

        private struct RunState
        {
            /// <summary>
            /// Remaining is how many bytes of a cut run are still owed to the next row, and Value
            /// is the byte to repeat. Each row reader starts it at zero and passes it by ref for
            /// the whole image.
            /// </summary>
            public int Remaining;
            public byte Value;
        }

        // Main structure for save and load operation
        private class PcxInfo : IY
        {
            /// <summary>
            /// Carries the parsed header and FileEnd from RP to UP and TP.
            /// </summary>
            public PcxHeader Header;
            public long FileEnd;

            public PcxInfo()
            {
                // Constructor for PcxInfo
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    // Any nonzero Encoding is reported as RLE, and 0 as none.
                    if (this.Header.Encoding != 0) return ImGearCompressions.RLE;
                    return ImGearCompressions.NONE;
                }
            }
        }

        // Options for saving and loading
        public class ELB : BY
        {

            public ELB()
            {
                // Constructor for ELB
            }

        }

    }
}

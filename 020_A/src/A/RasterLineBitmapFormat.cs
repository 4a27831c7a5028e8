/*
 * Reads and writes a raster image format whose files begin with eight header words, then an
 * optional palette, then the pixel rows, each stored raw or run-length encoded. Loading runs in
 * three steps. RP parses the header and can build a metadata tree. UP creates the page and picks a
 * row reader from the bit depth. TP runs that reader. UP must run before TP, because TP only calls
 * the reader that UP stored on the header. Saving goes through EQ, which gets a color map, writes
 * the header and palette, and then writes rows at depth 1, 8 or 24.
 */
using System.Collections;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Summary description for RasterLineBitmap.
    /// </summary>
    internal class RasterLineBitmapFormat : LY
    {
        /// <summary>
        /// Holds the parsed or computed header words, the palette in CL, a default resolution and
        /// the row reader, and carries them from RP through UP to TP.
        /// </summary>
        private class RasterLineHeader : IY
        {
            /// <summary>
            /// Works out every header word from the image and the color map before writing
            /// anything, then emits the eight words and, for depths below 24, the palette.
            /// </summary>
            public void Write(ImGearRasterPage oImage, VDB oStream, XY oColorMap, ImGearCompressions eCompression)
            {
                Magic = (uint)RasterLineBitmapFormat.JE;
                Width = (uint)oImage.DIB.Width;
                Height = (uint)oImage.DIB.Height;

                // When the color map's C array has three entries the image is written as 24-bit.
                // Otherwise the first entry of C is taken as the depth, which GQ limits to 1 or 8.
                if (3 == oColorMap.C.Length)
                {
                    Depth = 24;
                }
                else
                {
                    Depth = (uint)oColorMap.C[0];
                }
                // Height times the row size in bits, with each row rounded up to a multiple of 32,
                // converted to bytes. For Width 10 and Depth 8: 80 + 31 = 111, masked to 96 bits;
                // with Height 4 that is 384 bits, or 48 bytes.
                Length = (uint)(((ulong)Height * ((Width * Depth + 31) & ~31ul)) >> 3);
                // The value 2 is ME, which ZK and the row readers treat as run-length encoded
                // data; any other compression is marked 1.
                RasterType = (ImGearCompressions.RLE == eCompression ? 2u : 1u);
                // Palettes are written only below 24 bits, with three bytes per entry. Depth 8
                // gives 3 * 256 = 768, and depth 1 gives 6.
                if (Depth < 24)
                {
                    MapType = 1;
                    MapLength = 3u * (1u << (int)Depth);
                }
                else
                {
                    MapType = 0;
                    MapLength = 0;
                }
                // The order of these eight words must match the order of the FC calls in Read and
                // the metadata tags 0 to 7 in RP.
                oStream.IB(Magic);
                oStream.IB(Width);
                oStream.IB(Height);
                oStream.IB(Depth);
                oStream.IB(Length);
                oStream.IB(RasterType);
                oStream.IB(MapType);
                oStream.IB(MapLength);
                // The palette is planar: all red bytes first, then all green, then all blue.
                // Read's SE branch expects exactly this layout, and it matches the MapType of 1
                // written above.
                if (MapType == 1)
                {
                    ImGearRGBQuad[] palette = oColorMap.B.B;
                    int count = 1 << (int)Depth;
                    for (int i = 0; i < count; i++)
                    {
                        oStream.IB(palette[i].Red);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        oStream.IB(palette[i].Green);
                    }
                    for (int i = 0; i < count; i++)
                    {
                        oStream.IB(palette[i].Blue);
                    }
                }
            }

            /// <summary>
            /// Parses the eight header words in write order, rejects unsupported raster types and
            /// depths, then fills CL according to MapType, reading palette bytes from the stream
            /// where they exist.
            /// </summary>
            public void Read(VDB stream)
            {
                // EQ and JP set the same BC value before they touch header words, so reading and
                // writing agree on how each word is laid out.
                stream.BC = ABB.B;

                Magic = (uint)stream.FC();
                Width = (uint)stream.FC();
                Height = (uint)stream.FC();
                Depth = (uint)stream.FC();
                Length = (uint)stream.FC();
                RasterType = (uint)stream.FC();
                MapType = (uint)stream.FC();
                MapLength = (uint)stream.FC();

                // Raster types OE (4), PE (5) and QE (0xFFFF) are refused; any other value passes
                // this check.
                if (this.RasterType == RasterLineBitmapFormat.OE ||
                    this.RasterType == RasterLineBitmapFormat.PE ||
                    this.RasterType == RasterLineBitmapFormat.QE)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.UNSUPPORTED_BITMAP_COMPRESSION, MOB.B(12853), 38, (int)this.RasterType);
                }

                // Only the depths that UP has row readers for are accepted here.
                switch (Depth)
                {
                    case 1:
                    case 4:
                    case 8:
                    case 24:
                    case 32:
                        break;

                    default:
                        // wrong bits per pixel
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITS_PER_PIXEL, MOB.B(6773), 38, (int)Depth);
                        return;
                }

                // MapType selects how the palette is obtained: TE means none is stored, SE means
                // planar bytes follow, and RE means interleaved triples follow. Any other value
                // leaves CL untouched.
                switch (MapType)
                {
                    // With no stored palette, depth 1 gets white at index 0 and black at index 1,
                    // and depth 8 gets a gray ramp with index i mapped to (i, i, i). Entries for
                    // other depths stay zero.
                    case RasterLineBitmapFormat.TE:
                        CL = new ImGearRGBQuad[1 << (int)Depth];
                        if (1 == Depth)
                        {
                            CL[0].Red = CL[0].Green = CL[0].Blue = 255;
                            CL[1].Red = CL[1].Green = CL[1].Blue = 0;
                            return;
                        }
                        if (8 == Depth)
                        {
                            for (int index = 0; index < 256; index++)
                            {
                                CL[index].Red = CL[index].Green = CL[index].Blue = (byte)index;
                            }
                        }
                        return;

                    // Reads at most min(MapLength / 3, 2^Depth) entries per channel. With Depth 8
                    // and MapLength 30, the count is 10, so entries 10 to 255 stay zero.
                    case RasterLineBitmapFormat.SE:
                        int count = (int)MapLength / 3;

                        CL = new ImGearRGBQuad[1 << (int)Depth];

                        int i;
                        for (i = 0; ((i < CL.Length) && (i < count)); i++)
                        {
                            CL[i].Red = stream.LB();
                        }

                        for (i = 0; ((i < CL.Length) && (i < count)); i++)
                        {
                            CL[i].Green = stream.LB();
                        }

                        for (i = 0; ((i < CL.Length) && (i < count)); i++)
                        {
                            CL[i].Blue = stream.LB();
                        }

                        return;

                    // Same entry limit as the planar case, but each entry's red, green and blue
                    // bytes are adjacent in the stream.
                    case RasterLineBitmapFormat.RE:
                        count = (int)MapLength / 3;
                        CL = new ImGearRGBQuad[1 << (int)Depth];

                        for (i = 0; ((i < CL.Length) && (i < count)); i++)
                        {
                            CL[i].Red = stream.LB();
                            CL[i].Green = stream.LB();
                            CL[i].Blue = stream.LB();
                        }
                        return;

                    // Unknown map types add no palette and consume no palette bytes.
                    default:
                        return;
                }
            }

            public uint Magic;
            public uint Width;
            public uint Height;
            public uint Depth;
            public uint Length;
            public uint RasterType;
            public uint MapType;
            public uint MapLength;

            /// <summary>
            /// Defaults to no absolute unit and 0/1 in each direction, because the header carries
            /// no resolution words; UP copies this to the page.
            /// </summary>
            public ImGearResolution Resolution;

            /// <summary>
            /// Set by UP from the depth and invoked by TP; it stays null until UP runs.
            /// </summary>
            public RasterLineBitmapFormat.LineReader Reader;

            public RasterLineHeader()
            {
                Resolution = new ImGearResolution();
                Resolution.Units = ImGearResolutionUnits.NO_ABS;
                Resolution.XNumerator = Resolution.YNumerator = 0;
                Resolution.XDenominator = Resolution.YDenominator = 1;
            }

            /// <summary>
            /// Reports RLE only when RasterType equals ME (2); every other type is reported as
            /// uncompressed.
            /// </summary>
            public override ImGearCompressions ZK
            {
                get
                {
                    return (RasterType == RasterLineBitmapFormat.ME) ? ImGearCompressions.RLE : ImGearCompressions.NONE;
                }
            }
        }

        /// <summary>
        /// Carries no settings; PP returns null instead of an instance.
        /// </summary>
        private class RasterLineOptions : BY
        {
            public RasterLineOptions()
            {
            }
        }

        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="RasterLineBitmap"]/method[@name="Constructor"]/*' />
        public RasterLineBitmapFormat()
        {
            // Fills in the format identifier and description strings; the table step does nothing.
            HANDLE_FORMAT_DESCRIPTIONS();
            HANDLE_TABLE_INITS();
        }

        /// <summary>
        /// Offers GZ.U three acceptable layouts and returns the color map it picks. When asked to
        /// create a map, an indexed result without palette data is an error.
        /// </summary>
        public override XY GQ(ImGearRasterPage oImage, BY pBase, ImGearCompressions eCompression, ImGearSaveOptions oSaveOptions, bool bCreateCM)
        {
            ArrayList map = new ArrayList();

            // These three candidates match the depths 1, 8 and 24 that WriteLines can emit.
            map.Add(new EZ(ImGearColorSpaceIDs.I,      1, 0, null));
            map.Add(new EZ(ImGearColorSpaceIDs.I,      8, 0, null));
            map.Add(new EZ(ImGearColorSpaceIDs.RGB,    8, 0, null));

            XY result = GZ.U(oImage, map, oSaveOptions, bCreateCM);

            // Only indexed results need a palette; RGB results pass without this check.
            if (bCreateCM && result != null)
            {
                if (result.A.Value == ImGearColorSpaceIDs.I)
                {
                    if (result.B.B == null)
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.CANNOT_CREATE_COLORMAP, MOB.B(3987));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds an empty page sized from the header and chooses the row reader that TP will later
        /// run. Depths 1, 4 and 8 become single-channel indexed pages.
        /// </summary>
        public override ImGearRasterPage UP(IY oHeader)
        {
            RasterLineHeader hdr = (RasterLineHeader)oHeader;
            int[] bitsPerChannel = null;
            ImGearColorSpace colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.Unknown);

            switch (hdr.Depth)
            {
                case 1:
                case 4:
                case 8:
                    if (hdr.Depth == 1)
                    {
                        hdr.Reader = new RasterLineBitmapFormat.LineReader(ReadMonochrome);
                    }
                    else if (hdr.Depth == 4)
                    {
                        hdr.Reader = new RasterLineBitmapFormat.LineReader(Read4Bit);
                    }
                    else if (hdr.Depth == 8)
                    {
                        hdr.Reader = new RasterLineBitmapFormat.LineReader(Read8Bit);
                    }
                    bitsPerChannel = new int[1];
                    bitsPerChannel[0] = (int)hdr.Depth;
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.I);
                    break;

                // Both 24-bit and 32-bit files load as three 8-bit RGB channels; Read32Bit drops
                // one byte of each four-byte pixel.
                case 24:
                case 32:
                    if (hdr.Depth == 24)
                    {
                        hdr.Reader = new RasterLineBitmapFormat.LineReader(Read24Bit);
                    }
                    else if (hdr.Depth == 32)
                    {
                        hdr.Reader = new RasterLineBitmapFormat.LineReader(Read32Bit);
                    }
                    bitsPerChannel = new int[3];
                    RAB.O(bitsPerChannel, 8);
                    colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.RGB);
                    break;

                default:
                    // wrong bits per pixel
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_BITS_PER_PIXEL, MOB.B(6773), 38, (int)hdr.Depth);
                    break;
            }

            // Page width and height come from the header without further checks; the metadata
            // child is null unless RP was asked to build metadata.
            ImGearRasterPage page = new ImGearRasterPage((int)hdr.Width, (int)hdr.Height, colorSpace, bitsPerChannel, false);
            page.DIB.ImageResolution = hdr.Resolution;
            page.Metadata.Child = hdr.AL;
            return page;
        }

        /// <summary>
        /// This format has no per-format options object.
        /// </summary>
        public override BY PP()
        {
            return null;
        }

        /// <summary>
        /// Dispatches on the depth computed in the header's Write. Depth 4 is not written, which is
        /// consistent with GQ never offering a 4-bit layout.
        /// </summary>
        private void WriteLines(ImGearRasterPage oImage, VDB oStream, RasterLineHeader hdr, XY oColorMap, ImGearCompressions eCompression)
        {
            switch (hdr.Depth)
            {
                case 1:
                    // Monochrome-bilevel compressed
                    WriteMonochrome(oImage, oStream, oColorMap, eCompression);
                    return;

                case 8:
                    // 8 bpp compressed
                    Write8Bit(oImage, oStream, oColorMap, eCompression);
                    return;

                case 24:
                    // 24 bpp compressed
                    Write24Bit(oImage, oStream, oColorMap, eCompression);
                    return;

                default:
                    // invalid pixel depth
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_PIXEL_DEPTH, MOB.B(6832), 38, (int)hdr.Depth);
                    break;
            }
        }

        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="RasterLineBitmap"]/method[@name="SavePage"]/*' />
        public override void EQ(ImGearRasterPage oImage, VDB oStream, int iIndex, ImGearCompressions eCompression,
                                ImGearSavingModes eMode, ImGearSaveOptions oSaveOptions, BY oFormatOptions)
        {
            // The using block disposes the color map after both the header and the rows are
            // written, and both steps read from it.
            using (XY oColorMap = base.GQ(oImage, oFormatOptions, eCompression, oSaveOptions))
            {
                if (null == oColorMap)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.COLORMAP_NOT_CREATED, MOB.B(31), 10, (int)eCompression);
                }

                // Set before the header is written so the header words use the same BC setting
                // that Read and JP use.
                oStream.BC = ABB.B;

                RasterLineHeader hdr = new RasterLineHeader();
                hdr.Write(oImage, oStream, oColorMap, eCompression);
                WriteLines(oImage, oStream, hdr, oColorMap, eCompression);
            }
        }

        /// <summary>
        /// Parses the header and, if requested, mirrors its eight words as metadata leaves tagged 0
        /// to 7 in file order. No pixel data is read here.
        /// </summary>
        public override IY RP(VDB oStream, int iIndex, bool bCreateMetadata, BY pBase)
        {
            RasterLineHeader hdr = new RasterLineHeader();

            hdr.Read(oStream);

            // The leaves keep the raw header values, including Length, which no other part of this
            // code uses.
            if(bCreateMetadata)
            {
                hdr.AL = new ImGearMetadataTree(ImGearMetadataFormats.RASTER_LINE, (int)ImGearMetadataFormats.RASTER_LINE);
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 0, hdr.Magic, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 1, hdr.Width, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 2, hdr.Height, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 3, hdr.Depth, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 4, hdr.Length, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 5, hdr.RasterType, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 6, hdr.MapType, ImGearNativeDataTypes.UINT, true));
                hdr.AL.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.RASTER_LINE, 7, hdr.MapLength, ImGearNativeDataTypes.UINT, true));
            }

            return hdr;
        }

        /// <summary>
        /// Rounds the row bit count up to a multiple of 32 and converts it to bytes. Width 10 at 1
        /// bit gives 41 masked to 32 bits, which is 4 bytes.
        /// </summary>
        private static int GetRowSize(int width, int bitsPerPixel)
        {
            return ((width * bitsPerPixel + 31) & ~(31)) >> 3;
        }

        /// <summary>
        /// Converts each row through the color map into a byte buffer, then writes the even-padded
        /// byte count raw or through the encoder.
        /// </summary>
        private void WriteMonochrome(ImGearRasterPage oImage, VDB oStream, XY oColorMap, ImGearCompressions eCompression)
        {
            // Rows are padded to an even byte count. Width 10 needs 2 bytes and stays at 2; width
            // 20 needs 3 bytes, which becomes 4.
            int width = (oImage.DIB.Width + 7) / 8 + (oImage.DIB.Width + 7) / 8 % 2;
            int rowSize = GetRowSize(oImage.DIB.Width, 1);
            byte[] data = new byte[rowSize];
            // One encoder serves every row, so a run still pending at the end of one row can merge
            // with the start of the next.
            RasterLineRleEncoder encoder = new RasterLineRleEncoder();

            for (int i = 0; i < oImage.DIB.Height; i++)
            {
                ImGearArrayRef raster = oColorMap.K(oImage.DIB, i, oColorMap);
                GDB.S((int[])raster.Content, data, raster.Offset, rowSize);
                if (eCompression == ImGearCompressions.RLE)
                {
                    encoder.P(oStream, data, 0, width);
                }
                else
                {
                    oStream.IB(data, 0, width);
                }
            }
        }

        /// <summary>
        /// Writes 8-bit indices straight from the mapped raster, padded to an even byte count.
        /// </summary>
        private void Write8Bit(ImGearRasterPage oImage, VDB oStream, XY oColorMap, ImGearCompressions eCompression)
        {
            // An odd width gains one pad byte, so width 7 writes 8 bytes per row.
            int width = oImage.DIB.Width + oImage.DIB.Width % 2;
            RasterLineRleEncoder encoder = new RasterLineRleEncoder();

            for (int i = 0; i < oImage.DIB.Height; i++)
            {
                ImGearArrayRef raster = oColorMap.K(oImage.DIB, i, oColorMap);
                if (eCompression == ImGearCompressions.RLE)
                {
                    encoder.P(oStream, (byte[])raster.Content, raster.Offset, width);
                }
                else
                {
                    oStream.IB((byte[])raster.Content, raster.Offset, width);
                }
            }
        }

        /// <summary>
        /// Copies each pixel into a scratch row with its first and third bytes exchanged, then
        /// writes the padded row.
        /// </summary>
        private void Write24Bit(ImGearRasterPage oImage, VDB oStream, XY oColorMap, ImGearCompressions eCompression)
        {
            // Three bytes per pixel plus one pad byte when the total is odd. Width 5 gives 15 + 1
            // = 16.
            int width = oImage.DIB.Width * 3 + oImage.DIB.Width * 3 % 2;
            byte[] buffer = new byte[width];
            RasterLineRleEncoder encoder = new RasterLineRleEncoder();
            byte[] data;

            for (int i = 0; i < oImage.DIB.Height; i++)
            {
                ImGearArrayRef raster = oColorMap.K(oImage.DIB, i, oColorMap);
                data = (byte[])raster.Content;
                // Only the first 3 * Width bytes are filled, so the pad byte keeps the zero it had
                // when the buffer was allocated.
                for (int j = 0; j < oImage.DIB.Width; j++)
                {
                    buffer[3 * j]     = data[raster.Offset + 3 * j + 2];
                    buffer[3 * j + 1] = data[raster.Offset + 3 * j + 1];
                    buffer[3 * j + 2] = data[raster.Offset + 3 * j];
                }
                if (eCompression == ImGearCompressions.RLE)
                {
                    encoder.P(oStream, buffer, 0, width);
                }
                else
                {
                    oStream.IB(buffer, 0, width);
                }
            }
        }

        /// <summary>
        /// Reads each even-padded row of packed bits, converts it with GDB.R and GDB.P, and stores
        /// the result as that row of the DIB.
        /// </summary>
        private void ReadMonochrome(VDB stream, ImGearRasterPage image, RasterLineHeader hdr)
        {
            KBB dib = (KBB)image.DIB;
            // Must match WriteMonochrome's padding, because the row length is not stored in the
            // file.
            int width = (int)((hdr.Width + 7) / 8 + (hdr.Width + 7) / 8 % 2);
            int[] pixels = GDB.O(dib.Width);
            byte[] data = new byte[width];
            RasterLineRleDecoder decoder = new RasterLineRleDecoder();

            for (int i = 0; i < dib.Height; i++)
            {
                if (hdr.RasterType == RasterLineBitmapFormat.ME)
                {
                    decoder.DB(stream, data, 0, width);
                }
                else
                {
                    // The raw path replaces data with the array returned by LC, while the RLE path
                    // fills the existing buffer.
                    data = stream.LC(width);
                }
                GDB.R(data, 0, pixels, dib.Width);
                dib.D[i] = GDB.P(pixels);
            }
        }

        /// <summary>
        /// Reads rows of two pixels per byte, padded to an even byte count, then passes Width
        /// pixels to GDB.EB.
        /// </summary>
        private void Read4Bit(VDB stream, ImGearRasterPage image, RasterLineHeader hdr)
        {
            LBB dib = (LBB)image.DIB;
            // Width 5 packs into 3 bytes, which is padded to 4.
            int width = (int)((hdr.Width + 1) / 2 + (hdr.Width + 1) / 2 % 2);
            ImGearArrayRef raster;
            byte[] data = new byte[width];
            RasterLineRleDecoder decoder = new RasterLineRleDecoder();

            for (int i = 0; i < dib.Height; i++)
            {
                if (hdr.RasterType == RasterLineBitmapFormat.ME)
                {
                    decoder.DB(stream, data, 0, width);
                }
                else
                {
                    stream.MB(data, 0, width);
                }
                raster = dib.GetRaster(i);
                GDB.EB(data, 0, (byte[])raster.Content, raster.Offset, dib.Width);
            }
        }

        /// <summary>
        /// Reads each padded row of 8-bit indices straight into the page's row storage.
        /// </summary>
        private void Read8Bit(VDB stream, ImGearRasterPage image, RasterLineHeader hdr)
        {
            LBB dib = (LBB)image.DIB;
            // The pad byte for an odd width is part of the count read for each row.
            int width = (int)(hdr.Width + hdr.Width % 2);
            ImGearArrayRef raster;
            RasterLineRleDecoder decoder = new RasterLineRleDecoder();
            for (int i = 0; i < dib.Height; i++)
            {
                raster = dib.GetRaster(i);

                if (hdr.RasterType == RasterLineBitmapFormat.ME)
                {
                    decoder.DB(stream, (byte[])raster.Content, raster.Offset, width);
                }
                else
                {
                    stream.MB((byte[])raster.Content, raster.Offset, width);
                }
            }
        }

        /// <summary>
        /// Reads padded 3-byte pixel rows into the page, then exchanges the first and third byte of
        /// each pixel, mirroring Write24Bit.
        /// </summary>
        private void Read24Bit(VDB stream, ImGearRasterPage image, RasterLineHeader hdr)
        {
            LBB dib = (LBB)image.DIB;
            // Same padding rule as Write24Bit: 3 * Width plus 1 when that is odd.
            int width = (int)hdr.Width * 3 + (int)((hdr.Width * 3) % 2);
            ImGearArrayRef raster;
            RasterLineRleDecoder decoder = new RasterLineRleDecoder();
            byte swap;
            for (int i = 0; i < dib.Height; i++)
            {
                raster = dib.GetRaster(i);
                if (hdr.RasterType == RasterLineBitmapFormat.ME)
                {
                    decoder.DB(stream, (byte[])raster.Content, raster.Offset, width);
                }
                else
                {
                    stream.MB((byte[])raster.Content, raster.Offset, width);
                }

                byte[] data = (byte[])raster.Content;
                // Only Width pixels are swapped; the pad byte is left as read.
                for (int j = 0; j < hdr.Width; j++)
                {
                    swap = data[raster.Offset + 3 * j];
                    data[raster.Offset + 3 * j] = data[raster.Offset + 3 * j + 2];
                    data[raster.Offset + 3 * j + 2] = swap;
                }
            }
        }

        /// <summary>
        /// Reads 4-byte pixels into a scratch row and keeps three bytes of each in reverse order,
        /// so the page holds 3-byte RGB pixels.
        /// </summary>
        private void Read32Bit(VDB stream, ImGearRasterPage image, RasterLineHeader hdr)
        {
            LBB dib = (LBB)image.DIB;
            int width = (int)hdr.Width * 4;
            ImGearArrayRef raster;
            RasterLineRleDecoder decoder = new RasterLineRleDecoder();
            byte[] buffer = new byte[width];
            byte[] data = new byte[width];

            for (int i = 0; i < dib.Height; i++)
            {
                raster = dib.GetRaster(i);
                if (hdr.RasterType == RasterLineBitmapFormat.ME)
                {
                    decoder.DB(stream, buffer, 0, width);
                }
                else
                {
                    stream.MB(buffer, 0, width);
                }

                data = (byte[])raster.Content;
                // Group j maps to output pixel j / 4 * 3, taking bytes 3, 2 and 1. For j = 4,
                // output bytes 3 to 5 come from input bytes 7, 6 and 5, and byte 4 is dropped.
                for (int j = 0; j < width; j += 4)
                {
                    int pixel = j / 4 * 3;
                    data[raster.Offset + pixel + 0] = buffer[j + 3];
                    data[raster.Offset + pixel + 1] = buffer[j + 2];
                    data[raster.Offset + pixel + 2] = buffer[j + 1];
                }
            }
        }

        /// <summary>
        /// Reads all pixel rows for a page using the reader UP stored; the stream must be
        /// positioned after the header and palette that RP consumed.
        /// </summary>
        public override void TP(ImGearRasterPage oImage, VDB oStream, IY oHeader)
        {
            RasterLineHeader hdr = (RasterLineHeader)oHeader;
            hdr.Reader(oStream, oImage, hdr);
        }

        /// <summary>
        /// The signature shared by the five row readers that UP chooses between.
        /// </summary>
        private delegate void LineReader(VDB stream, ImGearRasterPage page, RasterLineHeader hdr);

        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="RasterLineBitmap"]/method[@name="IdentifyPage"]/*' />
        public override int WO(VDB oStream, BY pBase)
        {
            // Every file is reported as holding one page.
            return 1;
        }

        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="RasterLineBitmap"]/method[@name="IsSupportedFormat"]/*' />
        public override bool JP(VDB oStream)
        {
            // The format is recognized only when at least 4 bytes are available and the first
            // header word equals JE.
            bool bRet = false;

            if (!oStream.KB(4))
            {
                return bRet;
            }

            oStream.BC = ABB.B;
            if (RasterLineBitmapFormat.JE == oStream.FC())
            {
                bRet = true;
            }
            return bRet;
        }

        /*---[ HANDLE_FORMAT_DESCRIPTIONS() ] -------*/
/// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="Format"]/method[@name="HANDLE_FORMAT_DESCRIPTIONS"]/*' />
        private void HANDLE_FORMAT_DESCRIPTIONS()
        {
            // The description strings come from MOB.B lookups.
            this.A = ImGearFormats.RLB;
            B = MOB.B(6919);
            C = MOB.B(6926);
            D = MOB.B(6971);
        }/// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="Format"]/method[@name="HANDLE_TABLE_INITS"]/*' />
        /// <summary>
        /// This format has no tables to set up.
        /// </summary>
        private void HANDLE_TABLE_INITS()
        {
        }

        /// <summary>
        /// JE is the first header word: Write emits it, and JP requires it.
        /// </summary>
        public const int JE = 0x59A66A95;
        public const int KE = 0;
        public const int LE = 1;
        /// <summary>
        /// ME (2) marks run-length encoded rows, while Write uses 1 for raw rows; OE, PE and QE are
        /// the types Read rejects.
        /// </summary>
        public const int ME = 2;
        public const int NE = 3;
        public const int OE = 4;
        public const int PE = 5;
        public const int QE = 0xFFFF;
        /// <summary>
        /// Map-type codes: RE means interleaved triples, SE means planar bytes, and TE means no
        /// stored palette.
        /// </summary>
        public const int RE = 2;
        public const int SE = 1;
        public const int TE = 0;
    }
}

/*
 * Reads a record-structured raster file into a single raster page. JP accepts a stream by fixed
 * signature bytes. RP runs WpgHeader.Read, which walks the records until it has a bitmap header,
 * plus a colormap when the depth is under 24. UP builds an empty page from the header's size,
 * depth and resolution, and TP seeks back to the saved BitmapOffset and decodes run-length rows
 * with ENB. The same WpgHeader instance carries BitmapOffset, BitmapType, size and palette between
 * these calls, so RP must run before UP and TP.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;

namespace A
{
    internal class DNB : LY
    {
        private const ImGearFormats FormatId = (ImGearFormats)39;

        private const ImGearMetadataFormats MetadataFormatId = (ImGearMetadataFormats)39;

        private const ImGearColorSpaceIDs PageColorSpace = ImGearColorSpaceIDs.I;

        private const ImGearResolutionUnits ResolutionUnits = ImGearResolutionUnits.METERS;

        private const ImGearCompressions ImageCompression = ImGearCompressions.RLE;

        private const ImGearErrorCodes CompressionError = ImGearErrorCodes.CANT_SAVE_FORMAT;

        private const ImGearErrorCodes FormatError = ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS;

        /// <summary>
        /// Holds both raw bitmap header variants and a flattened Width, Height, Depth and
        /// resolution copied from whichever variant was read last, so callers use one set of fields
        /// regardless of BitmapType.
        /// </summary>
        private class WpgHeader : IY
        {
            public struct Bitmap2Header
            {
                public ushort RotationAngle;
                public ushort LowerLeftX;
                public ushort LowerLeftY;
                public ushort UpperRightX;
                public ushort UpperRightY;
                public ushort Width;
                public ushort Height;
                public ushort Depth;
                public ushort HorizontalResolution;
                public ushort VerticalResolution;
            }

            public struct FileHeader
            {
                public byte[] Signature;
                public uint DataOffset;
                public byte ProductType;
                public byte FileType;
                public byte MajorVersion;
                public byte MinorVersion;
                public ushort EncryptionKey;
                public ushort Reserved;
            }

            public struct RecordHeader
            {
                public byte Type;
                public byte LengthByte;
                public byte Length1;
                public byte Length2;
                public byte Length3;
                public byte Length4;
            }

            public struct StartRecord
            {
                public ushort Field1;
                public ushort Field2;
                public ushort Field3;
                public ushort Field4;
            }

            public struct Bitmap1Header
            {
                public ushort Width;
                public ushort Height;
                public ushort Depth;
                public ushort HorizontalResolution;
                public ushort VerticalResolution;
            }

            public DNB.WpgHeader.FileHeader Prefix;

            public DNB.WpgHeader.StartRecord Start;

            public DNB.WpgHeader.Bitmap1Header Bitmap1;

            public DNB.WpgHeader.Bitmap2Header Bitmap2;

            public ushort Width;

            public ushort Height;

            public ushort Depth;

            public ushort HorizontalResolution;

            public ushort VerticalResolution;

            /// <summary>
            /// Start of the bitmap record's data, just past its record header; TP seeks back here
            /// and re-reads the bitmap header to land on the pixel rows.
            /// </summary>
            public uint BitmapOffset;

            /// <summary>
            /// 0 until a bitmap record is seen, then 1 or 2 naming the header variant; Read rejects
            /// the file while it is still 0, and TP reads the second variant for any value other
            /// than 1.
            /// </summary>
            public ushort BitmapType;

            public WpgHeader()
            {
                this.Prefix.Signature = new byte[4];
            }

            public void ReadBitmap1Header(VDB stream)
            {
                this.Bitmap1.Width = (ushort)stream.DC();
                this.Bitmap1.Height = (ushort)stream.DC();
                this.Bitmap1.Depth = (ushort)stream.DC();
                this.Bitmap1.HorizontalResolution = (ushort)stream.DC();
                this.Bitmap1.VerticalResolution = (ushort)stream.DC();
            }

            public void ReadBitmap2Header(VDB stream)
            {
                this.Bitmap2.RotationAngle = (ushort)stream.DC();
                this.Bitmap2.LowerLeftX = (ushort)stream.DC();
                this.Bitmap2.LowerLeftY = (ushort)stream.DC();
                this.Bitmap2.UpperRightX = (ushort)stream.DC();
                this.Bitmap2.UpperRightY = (ushort)stream.DC();
                this.Bitmap2.Width = (ushort)stream.DC();
                this.Bitmap2.Height = (ushort)stream.DC();
                this.Bitmap2.Depth = (ushort)stream.DC();
                this.Bitmap2.HorizontalResolution = (ushort)stream.DC();
                this.Bitmap2.VerticalResolution = (ushort)stream.DC();
            }

            /// <summary>
            /// Parses the prefix, scans records from the current stream point, validates the bitmap
            /// fields and builds the palette; it throws through ImGearException when no usable
            /// bitmap header is found.
            /// </summary>
            public void Read(VDB stream)
            {
                stream.BC = ABB.LittleEndian;
                this.Prefix.Signature = stream.LC(this.Prefix.Signature.Length);
                this.Prefix.DataOffset = (uint)stream.FC();
                this.Prefix.ProductType = stream.LB();
                this.Prefix.FileType = stream.LB();
                this.Prefix.MajorVersion = stream.LB();
                this.Prefix.MinorVersion = stream.LB();
                this.Prefix.EncryptionKey = (ushort)stream.DC();
                this.Prefix.Reserved = (ushort)stream.DC();
                // position holds the start of the record being parsed; it is moved past the record
                // header to the data, then past the data to the next record.
                uint position = (uint)stream.GB;
                this.BitmapType = 0;
                uint length = 0u;
                byte[] colormap = new byte[1];
                bool hasColormap = false;
                DNB.WpgHeader.RecordHeader record = default(DNB.WpgHeader.RecordHeader);
                // Besides this test, the scan also ends on an end record, or once the bitmap
                // header and any palette it needs have both been read.
                while (stream.GB != stream.JB - 1L)
                {
                    int lengthForm = 0;
                    record.Type = stream.LB();
                    if (record.Type == DNB.EndRecordType)
                    {
                        break;
                    }
                    // All five length bytes are read for every record even though the short form
                    // needs only one; the seek to position below discards whatever was read past
                    // the header.
                    record.LengthByte = stream.LB();
                    record.Length1 = stream.LB();
                    record.Length2 = stream.LB();
                    record.Length3 = stream.LB();
                    record.Length4 = stream.LB();
                    // The type and length bytes are counted in every form.
                    position += 2u;
                    // A length byte of 255 switches to a 16-bit length; if the high byte of that
                    // word has bit 7 set, a second word follows for a 31-bit length, so record
                    // headers take 2, 4 or 6 bytes.
                    if (record.LengthByte == 255)
                    {
                        lengthForm = 1;
                        position += 2u;
                        if (record.Length2 > 127)
                        {
                            lengthForm = 2;
                            position += 2u;
                        }
                    }
                    switch (lengthForm)
                    {
                        case 0:
                            length = record.LengthByte;
                            break;
                        case 1:
                            // Low byte first: Length1 0x2C and Length2 0x01 give 0x012C = 300,
                            // with data starting 4 bytes after the record start.
                            length = ((uint)record.Length2 << 8) + record.Length1;
                            break;
                        case 2:
                            // The first word carries the high 15 bits and the second word the low
                            // 16: bytes 0x01, 0x80, 0x10, 0x00 give (0 << 24) + (1 << 16) + (0 <<
                            // 8) + 16 = 65552, with data 6 bytes after the record start.
                            length = ((record.Length2 & 127u) << 24) + ((uint)record.Length1 << 16) + ((uint)record.Length4 << 8) + record.Length3;
                            break;
                    }
                    // Moves to the record data so each case below reads from its start, whatever
                    // surplus length bytes were consumed.
                    stream.OB((long)position, RDB.Begin);
                    switch (record.Type)
                    {
                        case DNB.StartRecordType:
                            this.Start.Field1 = (ushort)stream.DC();
                            this.Start.Field2 = (ushort)stream.DC();
                            this.Start.Field3 = (ushort)stream.DC();
                            this.Start.Field4 = (ushort)stream.DC();
                            break;
                        case DNB.Bitmap1RecordType:
                            // Records the data start so TP can come back and re-read this header
                            // before the rows.
                            this.BitmapOffset = position;
                            this.BitmapType = 1;
                            this.ReadBitmap1Header(stream);
                            this.Width = this.Bitmap1.Width;
                            this.Height = this.Bitmap1.Height;
                            this.Depth = this.Bitmap1.Depth;
                            this.HorizontalResolution = this.Bitmap1.HorizontalResolution;
                            this.VerticalResolution = this.Bitmap1.VerticalResolution;
                            break;
                        case DNB.Bitmap2RecordType:
                            this.BitmapOffset = position;
                            this.BitmapType = 2;
                            this.ReadBitmap2Header(stream);
                            this.Width = this.Bitmap2.Width;
                            this.Height = this.Bitmap2.Height;
                            this.Depth = this.Bitmap2.Depth;
                            this.HorizontalResolution = this.Bitmap2.HorizontalResolution;
                            this.VerticalResolution = this.Bitmap2.VerticalResolution;
                            break;
                        case DNB.ColormapRecordType:
                            // A colormap of 780 bytes or more is skipped and hasColormap stays
                            // false, so a lower-depth bitmap keeps the scan going.
                            if (length < 780u)
                            {
                                colormap = stream.LC((int)length);
                                hasColormap = true;
                            }
                            break;
                    }
                    // A 24-bit bitmap ends the scan at once; a lower depth ends it only once a
                    // colormap has also been read, whether that record came before or after the
                    // bitmap.
                    if (record.Type == DNB.EndRecordType || (this.BitmapType > 0 && ((this.Depth < 24 && hasColormap) || this.Depth == 24)))
                    {
                        break;
                    }
                    // The next record starts right after this one's data, regardless of how many
                    // bytes the case above read.
                    position += length;
                    stream.OB((long)position, RDB.Begin);
                }
                // A scan that ends without a bitmap record leaves BitmapType at 0 and also lands
                // here.
                if (this.BitmapType == 0 || this.Depth == 0 || this.Width == 0 || this.Height == 0)
                {
                    ImGearException.ThrowError(FormatError, MOB.B(12908));
                    return;
                }
                // Depth 1 gets a fixed black-then-white palette; depths 4 and 8 take theirs from
                // the colormap record and get no palette here when none was read; other depths get
                // none here.
                switch (this.Depth)
                {
                    case 1:
                        this.CL = new ImGearRGBQuad[2];
                        this.CL[0].Red = 0;
                        this.CL[0].Green = 0;
                        this.CL[0].Blue = 0;
                        this.CL[1].Red = byte.MaxValue;
                        this.CL[1].Green = byte.MaxValue;
                        this.CL[1].Blue = byte.MaxValue;
                        return;
                    case 4:
                    case 8:
                        if (hasColormap)
                        {
                            // Colormap bytes from offset 4 onward are read as consecutive red,
                            // green and blue triples; the loop stops when the palette is full or
                            // fewer than three bytes remain, so a 52-byte colormap fills (52 - 4)
                            // / 3 = 16 entries.
                            this.CL = new ImGearRGBQuad[PaletteTools.C((int)this.Depth)];
                            int i = 0;
                            int index = 4;
                            while (i < this.CL.Length && colormap.Length > index + 2)
                            {
                                this.CL[i].Red = colormap[index++];
                                this.CL[i].Green = colormap[index++];
                                this.CL[i].Blue = colormap[index++];
                                i++;
                            }
                            return;
                        }
                        return;
                    default:
                        return;
                }
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    return DNB.ImageCompression;
                }
            }
        }

        private class WpgOptions : BY
        {
            public WpgOptions()
            {
            }
        }

        /// <summary>
        /// Record type codes tested in WpgHeader.Read; only the start, the two bitmap and the
        /// colormap records have their data parsed, and the end record stops the scan.
        /// </summary>
        private const byte Bitmap1RecordType = 11;

        private const byte ColormapRecordType = 14;

        private const byte StartRecordType = 15;

        private const byte EndRecordType = 16;

        private const byte Bitmap2RecordType = 20;

        public DNB()
        {
            this.InitializeFormatInfo();
            this.InitializeOptions();
        }

        public override XY GQ(ImGearRasterPage page, BY formatOptions, ImGearCompressions compression, ImGearSaveOptions options, bool allowConversion)
        {
            return null;
        }

        /// <summary>
        /// Creates an empty page of the header's width and height with one channel of the header's
        /// depth; resolution is set per meter with denominators of 1, and the metadata tree from
        /// RP, if any, is attached.
        /// </summary>
        public override ImGearRasterPage UP(IY header)
        {
            DNB.WpgHeader wpgHeader = (DNB.WpgHeader)header;
            int[] array = new int[1];
            array[0] = (int)wpgHeader.Depth;
            ImGearRasterPage imGearRasterPage = new ImGearRasterPage((int)wpgHeader.Width, (int)wpgHeader.Height, new ImGearColorSpace(PageColorSpace), array, false);
            ImGearResolution imageResolution = default(ImGearResolution);
            imageResolution.Units = ResolutionUnits;
            imageResolution.XNumerator = (int)wpgHeader.HorizontalResolution;
            imageResolution.YNumerator = (int)wpgHeader.VerticalResolution;
            imageResolution.XDenominator = (imageResolution.YDenominator = 1);
            imGearRasterPage.DIB.ImageResolution = imageResolution;
            imGearRasterPage.Metadata.Child = wpgHeader.AL;
            return imGearRasterPage;
        }

        /// <summary>
        /// Accepts a stream only when stream.KB(9) holds and the first ten bytes match fixed values
        /// at indexes 0 to 3, 8 and 9; bytes 4 to 7 are not checked.
        /// </summary>
        public override bool JP(VDB stream)
        {
            bool result = false;
            byte[] array = new byte[10];
            if (stream.KB(9L) && (array = stream.LC(array.Length))[0] == 255 && array[1] == 87 && array[2] == 80 && array[3] == 67 && array[8] == 1 && array[9] == 22)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Reads the whole header so its scan result and palette are ready for UP and TP; the
        /// metadata tree is created only when loadMetadata is set.
        /// </summary>
        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY formatOptions)
        {
            DNB.WpgHeader wpgHeader = new DNB.WpgHeader();
            wpgHeader.Read(stream);
            if (loadMetadata)
            {
                wpgHeader.AL = new ImGearMetadataTree(MetadataFormatId, 39);
            }
            return wpgHeader;
        }

        public override BY PP()
        {
            BY result = null;
            return result;
        }

        public override int WO(VDB stream, BY formatOptions)
        {
            return 1;
        }

        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY formatOptions)
        {
            // The finally block disposes any converter obtained, including when ThrowError raises
            // for a null one.
            XY xy = this.GQ(page, formatOptions, compression, options);
            try
            {
                if (xy == null)
                {
                    ImGearException.ThrowError(CompressionError, MOB.B(31), 39, (int)compression);
                }
            }
            finally
            {
                if (xy != null)
                {
                    xy.Dispose();
                }
            }
        }

        private void InitializeOptions()
        {
        }

        private void InitializeFormatInfo()
        {
            this.A = FormatId;
            this.B = MOB.B(7914);
            this.C = MOB.B(7921);
            this.D = MOB.B(7980);
        }

        /// <summary>
        /// Bytes per packed row for depths 1, 4 and 8, rounding up a partial byte: width 10 gives 2
        /// bytes at depth 1, 5 at depth 4 and 10 at depth 8.
        /// </summary>
        private int GetRowLength(DNB.WpgHeader header)
        {
            int rowLength = header.Width / (8 / header.Depth);
            if (header.Width % (8 / header.Depth) > 0)
            {
                rowLength++;
            }
            return rowLength;
        }

        /// <summary>
        /// Decodes each depth-1 row into a reused buffer, passes it through GDB.R into pixels and
        /// stores GDB.P(pixels) as that row; after a repeat code, pixels is not refilled, so
        /// whatever the last row left there is stored for that many rows, capped at the image
        /// height.
        /// </summary>
        private void ReadBilevelRows(VDB stream, KBB dib, DNB.WpgHeader header)
        {
            int rowLength = this.GetRowLength(header);
            ENB decoder = new ENB();
            byte[] array = new byte[rowLength];
            int repeatCount = 0;
            int[] pixels = GDB.O(dib.Width);
            int row = 0;
            while (row < (int)header.Height)
            {
                decoder.DB(stream, array, 0, rowLength, ref repeatCount);
                if (repeatCount > 0)
                {
                    while (row < (int)header.Height && repeatCount > 0)
                    {
                        dib.D[row] = GDB.P(pixels);
                        repeatCount--;
                        row++;
                    }
                }
                else
                {
                    GDB.R(array, 0, pixels, dib.Width);
                    dib.D[row] = GDB.P(pixels);
                    row++;
                }
            }
        }

        /// <summary>
        /// Decodes depth-4 rows: literal rows go through GDB.EB into the row's raster slice, and a
        /// repeat code copies the previous row into each repeated row; a repeat at row 0 only
        /// advances the row count.
        /// </summary>
        private void ReadNibbleRows(VDB stream, LBB dib, DNB.WpgHeader header)
        {
            int rowLength = this.GetRowLength(header);
            ENB decoder = new ENB();
            byte[] array = new byte[rowLength];
            int repeatCount = 0;
            int row = 0;
            while (row < (int)header.Height)
            {
                decoder.DB(stream, array, 0, rowLength, ref repeatCount);
                if (repeatCount > 0)
                {
                    while (row < (int)header.Height && repeatCount > 0)
                    {
                        if (row > 0)
                        {
                            ImGearArrayRef previous = dib.GetRaster(row - 1);
                            ImGearArrayRef current = dib.GetRaster(row);
                            // Source and destination are both current.Content, so this relies on
                            // rows sharing one backing array, with the previous row at
                            // previous.Offset.
                            Array.Copy((byte[])current.Content, previous.Offset, (byte[])current.Content, current.Offset, dib.Width);
                        }
                        repeatCount--;
                        row++;
                    }
                }
                else
                {
                    ImGearArrayRef current = dib.GetRaster(row);
                    GDB.EB(array, 0, (byte[])current.Content, current.Offset, dib.Width);
                    row++;
                }
            }
        }

        /// <summary>
        /// Decodes depth-8 rows straight into the page's shared raster array at each row's offset,
        /// so a literal row needs no copy and only repeat codes move data, copying rowLength bytes
        /// from the row above.
        /// </summary>
        private void ReadByteRows(VDB stream, LBB dib, DNB.WpgHeader header)
        {
            int rowLength = this.GetRowLength(header);
            ENB decoder = new ENB();
            int repeatCount = 0;
            ImGearArrayRef raster = dib.GetRaster(0);
            // Taken from row 0 and reused for every row; later rows are reached through their
            // raster offsets into this same array.
            byte[] array = (byte[])raster.Content;
            int row = 0;
            while (row < (int)header.Height)
            {
                raster = dib.GetRaster(row);
                decoder.DB(stream, array, raster.Offset, rowLength, ref repeatCount);
                if (repeatCount > 0)
                {
                    while (row < (int)header.Height && repeatCount > 0)
                    {
                        if (row > 0)
                        {
                            ImGearArrayRef previous = dib.GetRaster(row - 1);
                            raster = dib.GetRaster(row);
                            Array.Copy(array, previous.Offset, array, raster.Offset, rowLength);
                        }
                        repeatCount--;
                        row++;
                    }
                }
                else
                {
                    // The decoder already wrote this row in place.
                    row++;
                }
            }
        }

        /// <summary>
        /// Seeks to the bitmap record saved by Read, re-reads its header to reach the encoded rows,
        /// and dispatches on the page's first channel depth, which UP set from the header; depths
        /// other than 1, 4 and 8 leave the page undecoded.
        /// </summary>
        public override void TP(ImGearRasterPage page, VDB stream, IY header)
        {
            DNB.WpgHeader wpgHeader = (DNB.WpgHeader)header;
            stream.OB((long)((ulong)wpgHeader.BitmapOffset), RDB.Begin);
            if (wpgHeader.BitmapType == 1)
            {
                wpgHeader.ReadBitmap1Header(stream);
            }
            else
            {
                wpgHeader.ReadBitmap2Header(stream);
            }
            switch (page.DIB.ChannelDepths[0])
            {
                case 1:
                    this.ReadBilevelRows(stream, (KBB)page.DIB, wpgHeader);
                    return;
                case 2:
                case 3:
                case 5:
                case 6:
                case 7:
                    break;
                case 4:
                    this.ReadNibbleRows(stream, (LBB)page.DIB, wpgHeader);
                    return;
                case 8:
                    this.ReadByteRows(stream, (LBB)page.DIB, wpgHeader);
                    return;
                default:
                    return;
            }
        }
    }
}

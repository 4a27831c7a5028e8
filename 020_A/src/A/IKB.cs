/*
 * Reads and writes a raster format registered under the Targa identity with extension .tga,
 * recognised by a fixed four-byte signature. RP parses the fixed-layout header into a HeaderHolder
 * and can mirror its fields as metadata leaves. UP builds an empty indexed page from that holder.
 * TP then fills the page's pixels, row by row for uncompressed data at depths 1, 4, 8 or 24 or
 * through a G4 decoder, and applies the stored orientation. Saving uses base.GQ to get a
 * compressor, then EQ writes the header through WriteHeader and encodes each row, accepting only
 * one-bit G4 output. The holder from RP is the state shared by the reading steps, so RP must run
 * before UP and TP.
 */
namespace A {
    using System;
    using System.Collections;
    using ImageGear.Core;
    using ImageGear.Formats;

    /// <summary>
    /// An internal format driver
    /// </summary>
    internal class IKB: LY {
        // constructor
        public IKB()
            : base() {
            // fill a table of information about this format
            InitializeFormatInfo();
        }

        // initiate all members
        private void InitializeFormatInfo() {
            A = ImGearFormats.Targa;
            B = "Targa";
            C = "Targa";
            D = ".tga";
        }

        /// <summary>
        /// Returns the constant 1 for any stream and state without reading from the stream.
        /// </summary>
        public override int WO(VDB stream, BY state) {
            return 1;
        }
        // get a full raster
        private void ReadBilevel(ImGearRasterPage page, VDB stream, IKB.HeaderHolder holder) {
            // Rows are packed eight pixels per byte with no padding, so the row size is the width
            // divided by eight, rounded up: a width of 10 gives 10 >> 3 = 1, plus 1 for the two
            // leftover bits, so 2 bytes.
            int rowBytes = 0;
            int[] array;
            // One scratch buffer, sized by GDB.O for the page width, is reused for every row:
            // GDB.R unpacks the packed bytes into it, and the result of GDB.P on it is stored in D
            // at that row's index.
            array = GDB.O(page.DIB.Width);
            // bytes per row
            if ((page.DIB.Width & 7) != 0)
                rowBytes = (page.DIB.Width >> 3) + 1;
            else
                rowBytes = page.DIB.Width >> 3;

            // Rows are read top to bottom in file order; XOR with 255 flips every bit of a byte
            // when Photometric is 0, so 0x0F becomes 0xF0, and the unused bits at the end of the
            // last byte are flipped too.
            for (int i = 0; i < page.DIB.Height; i++) {
                // read the row
                byte[] array2 = stream.LC(rowBytes);
                // invert if needed
                if (holder.Header.Photometric == 0)
                    for (int x = 0; x < rowBytes; ++x)
                        array2[x] ^= 255;
                // convert it
                GDB.R(array2, 0, array, page.DIB.Width);
                // add it
                ((KBB)page.DIB).D[i] = GDB.P(array);
            }
        }
        private static int GetStride(int width, int bitsPerPixel) {
            // Rounds the row's bit count up to a multiple of 32 and converts it to bytes; + binds
            // tighter than &, so a width of 10 at 1 bit gives 10 + 31 = 41, 41 & -32 = 32, and 32
            // >> 3 = 4 bytes.
            return (width * bitsPerPixel + 31 & -32) >> 3;
        }
        // get a full raster
        private void Read4Bit(ImGearRasterPage page, VDB stream, IKB.HeaderHolder holder) {
            // Two pixels share a byte, so the file row is half the width rounded up: a width of 5
            // gives (5 >> 1) + 1 = 3 bytes.
            int num = 0;
            byte[] array;
            // bytes per row
            if ((page.DIB.Width & 1) != 0)
                num = (page.DIB.Width >> 1) + 1;
            else
                num = page.DIB.Width >> 1;
            // The packed row buffer is allocated once and overwritten for each row; inversion
            // works on the packed bytes before GDB.EB spreads the width's worth of pixels into the
            // page line at its offset.
            array = new byte[num];
            for (int i = 0; i < page.DIB.Height; i++) {
                // get line reference
                ImGearArrayRef line = page.DIB.GetRaster(i);
                // read the row
                stream.MB(array, 0, num);
                // invert if needed
                if (holder.Header.Photometric == 0)
                    for (int x = 0; x < num; ++x)
                        array[x] ^= 255;
                // convert it
                GDB.EB(array, 0, (byte[])line.Content, line.Offset, page.DIB.Width);
            }
        }
        // get a full raster
        private void Read8Bit(ImGearRasterPage page, VDB stream, IKB.HeaderHolder holder) {
            // One byte per pixel with no padding, so each file row is read straight into the
            // page's line storage at the line's offset, and is inverted there in place when
            // Photometric is 0.
            int num = page.DIB.Width;
            for (int i = 0; i < page.DIB.Height; i++) {
                // get line reference
                ImGearArrayRef line = page.DIB.GetRaster(i);
                // read the row
                stream.MB((byte[])line.Content, line.Offset, num);
                // invert if needed
                if (holder.Header.Photometric == 0)
                    for (int ndx = 0; ndx < num; ++ndx)
                        ((byte[])line.Content)[line.Offset + ndx] ^= 255;
            }
        }
        // get a full raster
        private void Read24Bit(ImGearRasterPage page, VDB stream, IKB.HeaderHolder holder) {
            // Three bytes per pixel, read directly into the line: a width of 100 reads 300 bytes
            // per row, and inversion flips every channel byte of the row.
            int num = 3 * page.DIB.Width;
            for (int i = 0; i < page.DIB.Height; i++) {
                // get line reference
                ImGearArrayRef line = page.DIB.GetRaster(i);
                // read the row
                stream.MB((byte[])line.Content, line.Offset, num);
                // invert if needed
                if (holder.Header.Photometric == 0)
                    for (int x = 0; x < num; ++x)
                        ((byte[])line.Content)[line.Offset + x] ^= 255;
            }
        }
        // get only core bitmap
        private void ReadUncompressed(ImGearRasterPage page, VDB stream, IKB.HeaderHolder holder) {
            // Picks a row reader by the page's bit depth, which UP set from BitsPerSample; any
            // other depth goes to ThrowError, and the null check keeps the call from running if
            // ThrowError returns instead of throwing.
            IKB.RasterReader reader = null;
            switch (page.DIB.BitDepth) {
                case 1: reader = this.ReadBilevel; break;
                case 4: reader = this.Read4Bit; break;
                case 8: reader = this.Read8Bit; break;
                case 24: reader = this.Read24Bit; break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.InputOutputUnsupportedBitDepth, "ICLErr_InputOutputUnsupportedBitDepth", (int)ImGearFormats.Targa, page.DIB.BitDepth); break;
            }
            if (reader != null)
                reader(page, stream, holder);
        }
        // override for GetRasterPage
        public override void TP(ImGearRasterPage page, VDB stream, IY info) {
            // The info must be the HeaderHolder returned by RP; the cast throws for any other IY
            // type.
            IKB.HeaderHolder holder = (IKB.HeaderHolder)info;
            // Code 1 is read uncompressed and code 4 is decoded as G4. Codes 2, 3, 5, 32773, 32999
            // and 33000 are known codes that raise CompressionSupport, and any other code raises
            // CompressionUnsupported.
            switch (holder.Header.Compression) {
                case 1:
                    ReadUncompressed(page, stream, holder);
                    break;
                case 2:
                case 3:
                case 5:
                case 32773:
                case 32999:
                case 33000:
                    ImGearException.ThrowError(ImGearErrorCodes.CompressionSupport, "ICLErr_CompressionSupport", (int)ImGearFormats.Targa, (int)holder.Header.Compression);
                    break;
                case 4:
                    // The decoder is told whether BitOrder differs from 1 and whether Photometric
                    // is 0, so bit order and inversion are handled inside it rather than by the
                    // raw row readers; it also gets the header's Height.
                    new GWB(holder.Header.BitOrder != 1, holder.Header.Photometric == 0).M(stream, 0, page.DIB, holder.Header.Height, 0);
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.CompressionUnsupported, "ICLErr_CompressionUnsupported", (int)ImGearFormats.Targa, (int)holder.Header.Compression);
                    break;
            }
            // Header orientation codes come in pairs, 2 and 6, 3 and 7, 4 and 8, with each pair
            // mapping to the same mode; 1, 5 and any other value leave the page's orientation as
            // it was created.
            switch (holder.Header.Orientation) {
                case 2:
                case 6:
                    page.Orientation = new ImGearOrientation(ImGearOrientationModes.BOTTOM_LEFT);
                    break;
                case 3:
                case 7:
                    page.Orientation = new ImGearOrientation(ImGearOrientationModes.BOTTOM_RIGHT);
                    break;
                case 4:
                case 8:
                    page.Orientation = new ImGearOrientation(ImGearOrientationModes.TOP_RIGHT);
                    break;
            }
        }
        // get the header
        public override IY RP(VDB stream, int pageNumber, bool loadMetadata, BY state) {
            // clear flags
            stream.BC = 0;
            IKB.HeaderHolder holder = new IKB.HeaderHolder();
            // With DC and FC consuming two and four bytes, as the writer's layout implies, seeking
            // 76 ahead and reading leaves the stream at 78. Seeking back 58 then puts it at offset
            // 20 from where RP began, which is where Compression sits.
            stream.OB(76L, RDB.Current);
            holder.Header.Reserved8 = stream.DC();
            stream.OB(-58L, RDB.Current);
            holder.Header.Compression = (ushort)stream.DC();
            holder.Header.Reserved1 = stream.DC();
            holder.Header.Reserved2 = stream.DC();
            holder.Header.Reserved3 = stream.DC();
            // Reserved4 and Reserved5 are raw 16-byte and 8-byte blocks at offsets 28 and 44, and
            // Reserved6 and Reserved7 are the two FC reads that follow them.
            holder.Header.Reserved4 = stream.LC(16);
            holder.Header.Reserved5 = stream.LC(8);
            holder.Header.Reserved6 = stream.FC();
            holder.Header.Reserved7 = stream.FC();
            holder.Header.Channels = stream.DC();
            holder.Header.BitsPerSample = stream.DC();
            holder.Header.Width = (ushort)stream.DC();
            holder.Header.LineWidth = (ushort)stream.DC();
            holder.Header.Height = (ushort)stream.DC();
            holder.Header.LineCount = (ushort)stream.DC();
            holder.Header.Orientation = stream.DC();
            holder.Header.Photometric = stream.DC();
            // Skips the two bytes at offset 76, which the first seek already read into Reserved8.
            stream.OB(2L, RDB.Current);
            holder.Header.BitOrder = stream.DC();
            holder.Header.Reserved9 = stream.DC();
            holder.Header.Reserved10 = (ushort)stream.DC();
            holder.Header.Reserved11 = (ushort)stream.DC();
            holder.Header.XResolution = (ushort)stream.DC();
            holder.Header.YResolution = (ushort)stream.DC();
            holder.Header.Interlace = stream.DC();
            holder.Header.Reserved12 = stream.DC();

            // CL is derived only from BitsPerSample; no palette data is read from the stream.
            holder.CL = PaletteTools.J((int)holder.Header.BitsPerSample);

            // save metadata
            if (loadMetadata) {
                // Each header field except the byte blocks Reserved4 and Reserved5 becomes one
                // leaf, tagged 2001 to 2023 in a fixed order. Reserved8 is tagged 2015 although it
                // was read first, and Reserved6 and Reserved7 are typed uint_t while the rest are
                // ushort_t. When loadMetadata is false, AL is left unset.
                holder.AL = new ImGearMetadataTree((ImGearMetadataFormats)ImGearFormats.Targa, (int)ImGearFormats.Targa);
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2001, holder.Header.Compression, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2002, holder.Header.Reserved1, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2003, holder.Header.Reserved2, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2004, holder.Header.Reserved3, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2005, holder.Header.Reserved6, ImGearNativeDataTypes.uint_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2006, holder.Header.Reserved7, ImGearNativeDataTypes.uint_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2007, holder.Header.Channels, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2008, holder.Header.BitsPerSample, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2009, holder.Header.Width, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2010, holder.Header.LineWidth, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2011, holder.Header.Height, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2012, holder.Header.LineCount, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2013, holder.Header.Orientation, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2014, holder.Header.Photometric, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2015, holder.Header.Reserved8, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2016, holder.Header.BitOrder, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2017, holder.Header.Reserved9, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2018, holder.Header.Reserved10, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2019, holder.Header.Reserved11, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2020, holder.Header.XResolution, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2021, holder.Header.YResolution, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2022, holder.Header.Interlace, ImGearNativeDataTypes.ushort_t, false));
                holder.AL.Children.Add(new ImGearMetadataLeaf((ImGearMetadataFormats)ImGearFormats.Targa, 2023, holder.Header.Reserved12, ImGearNativeDataTypes.ushort_t, false));
            }
            return holder;
        }
        // get compression
        public override XY GQ(ImGearRasterPage page, BY state, ImGearCompressions compression, ImGearSaveOptions options, bool detect) {
            // Only a one-bit indexed range is offered, so pages of other depths need conversion to be
            // saved.
            System.Collections.ArrayList ranges = new System.Collections.ArrayList();
            ranges.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));
            // When detect is set, a non-null result whose B.B is null is turned into a detection
            // error instead of being returned.
            XY retVal = GZ.U(page, ranges, options, detect);
            if (detect)
                if ((retVal != null) && (retVal.B.B == null))
                    ImGearException.ThrowError(ImGearErrorCodes.InputOutputDetectingError, "Error occured while detecting the best image compression!");
            
            return retVal;
        }
        // detect a format
        public override bool JP(VDB stream) {
            // Returns false for streams without four bytes available, before reading anything;
            // otherwise the first four bytes must match the signature exactly.
            if(!stream.KB(4))
                return false;
            byte[] buf = stream.LC(4);
            if(buf[0] == 0x6E && buf[1] == 0x6E && buf[2] == 0x0A && buf[3] == 0x00)
                return true;
            return false;
        }
        // allocate holder
        public override BY PP() {
            // The save state carries no fields; EQ only casts to it.
            return new IKB.SaveHolder();
        }
        // get only an encoded core of the image
        public override ImGearRasterPage UP(IY info) {
            IKB.HeaderHolder holder = (IKB.HeaderHolder)info;
            int[] array = new int[1];
            array[0] = (int)holder.Header.BitsPerSample;
            ImGearRasterPage page = new ImGearRasterPage(holder.Header.Width, holder.Header.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), array, false);
            // Resolution is stored in inches with denominators of 1, so a header value of 200
            // becomes 200/1 on each axis.
            ImGearResolution ICLResolution = new ImGearResolution(ImGearResolutionUnits.Inch);
            ICLResolution.XNumerator = (int)holder.Header.XResolution;
            ICLResolution.YNumerator = (int)holder.Header.YResolution;
            ICLResolution.XDenominator = ICLResolution.YDenominator = 1;
            page.DIB.ImageResolution = ICLResolution;
            // Attaches the metadata tree built by RP, which is only present when RP was asked to
            // load metadata.
            page.Metadata.Child = info.AL;
            return page;
        }
        // put the page header
        private void WriteHeader(ImGearRasterPage page, VDB stream, IKB.SaveHolder state, XY compressor, ImGearCompressions compression) {
            // An Unknown request falls back to G4, the only compression this writer accepts; any
            // other value raises an error below, after the five leading values have already been
            // written.
            if (compression == ImGearCompressions.Unknown)
                compression = ImGearCompressions.CcittG4;
            // put magic number
            uint magic;
            // Five four-byte values fill the first 20 bytes, so Compression lands at offset 20,
            // where RP starts reading fields.
            magic = (uint)683630;
            stream.IB(magic);
            magic = (uint)94;
            stream.IB(magic);
            magic = (uint)6702;
            stream.IB(magic);
            magic = (uint)65537;
            stream.IB(magic);
            magic = (uint)74;
            stream.IB(magic);
            if (compression != ImGearCompressions.CcittG4)
                ImGearException.ThrowError(ImGearErrorCodes.CompressionUnsupported, "ICLErr_CompressionUnsupported", (int)ImGearFormats.Targa, (int)compression);
            // write header
            IKB.FileHeader header;
            header = new IKB.FileHeader();
            header.Compression = (ushort)compression;
            header.Reserved1 = 0;
            header.Reserved2 = 0;
            header.Reserved3 = 0;
            header.Reserved4 = new byte[16];
            header.Reserved5 = new byte[8];
            header.Reserved6 = 0;
            // Output is one channel of one bit, and both Width and LineWidth come from the page
            // width; in an unchecked context, the ushort casts keep only the low 16 bits of
            // dimensions above 65535.
            header.Channels = 1;
            header.BitsPerSample = 1;
            header.Width = (ushort)page.DIB.Width;
            header.LineWidth = (ushort)page.DIB.Width;
            header.Height = (ushort)page.DIB.Height;
            header.LineCount = (ushort)page.DIB.Height;
            // Inverse of the mapping in TP: only the three non-default modes get codes 2, 3 and 4,
            // and every other mode is written as 1.
            switch (page.Orientation.Value)
            {
                case ImGearOrientationModes.BOTTOM_LEFT:
                    header.Orientation = 2;
                    break;
                case ImGearOrientationModes.BOTTOM_RIGHT:
                    header.Orientation = 3;
                    break;
                case ImGearOrientationModes.TOP_RIGHT:
                    header.Orientation = 4;
                    break;
                default:
                    header.Orientation = 1;
                    break;
            }
            // Photometric is 0 when the first palette entry has a nonzero red component and 1
            // otherwise; on reading, TP passes Photometric == 0 to the decoder as its inversion
            // flag.
            header.Photometric = (short)((page.DIB.Palette[0].Red != 0) ? 0 : 1);
            header.Reserved8 = 0;
            header.BitOrder = 1;
            header.Reserved9 = 1;
            header.Reserved10 = 0;
            header.Reserved11 = 1;
            // ConvertUnits is called on the resolution object taken from the page, and the integer
            // division then truncates: 3000/10 gives 300, and 2997/10 gives 299.
            ImGearResolution ICLResolution = (ImGearResolution)page.DIB.ImageResolution;
            ICLResolution.ConvertUnits(ImGearResolutionUnits.Inch);

            header.XResolution = (ushort)(ICLResolution.XNumerator / ICLResolution.XDenominator);
            header.YResolution = (ushort)(ICLResolution.YNumerator / ICLResolution.YDenominator);
            header.Interlace = 2;   // interlacing - non-interlacing
            // Fields are written in the order RP reads them. Reserved7 is not written; the 4-byte
            // seek after Reserved6 leaves its slot, so Channels lands at offset 60.
            stream.IB(header.Compression);
            stream.IB(header.Reserved1);
            stream.IB(header.Reserved2);
            stream.IB(header.Reserved3);
            stream.IB(header.Reserved4);
            stream.IB(header.Reserved5);
            stream.IB(header.Reserved6);
            stream.OB(4L, RDB.Current);
            // put header
            stream.IB(header.Channels);
            stream.IB(header.BitsPerSample);
            stream.IB(header.Width);
            stream.IB(header.LineWidth);
            stream.IB(header.Height);
            stream.IB(header.LineCount);
            stream.IB(header.Orientation);
            stream.IB(header.Photometric);
            // Reserved8 is written at offset 76, between Photometric and BitOrder, where RP's
            // first seek reads it.
            stream.IB(header.Reserved8);
            stream.IB(header.BitOrder);
            stream.IB(header.Reserved9);
            stream.IB(header.Reserved10);
            stream.IB(header.Reserved11);
            stream.IB(header.XResolution);
            stream.IB(header.YResolution);
            stream.IB(header.Interlace);
            // Reserved12 is never assigned here, so the struct's default of 0 is written.
            stream.IB(header.Reserved12);
        }
        // put encoded core of the image into file
        public override void EQ(ImGearRasterPage page, VDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions options, BY state) {
            // The state must be the SaveHolder produced by PP, or the cast throws.
            IKB.SaveHolder hold = (IKB.SaveHolder)state;
            // A null compressor raises InputOutputNotSupportedForFormat before anything is
            // written; the compressor is disposed when the block ends, after the encoder has been
            // flushed.
            using (XY comp = base.GQ(page, state, compression, options))
            { 
                if (comp == null)
                    ImGearException.ThrowError(ImGearErrorCodes.InputOutputNotSupportedForFormat, "ICLErr_InputOutputNotSupportedForFormat", (int)ImGearFormats.Targa, (int)compression);
                
                WriteHeader(page, stream, hold, comp, compression);
                // write image lines
                IWB encoder = new JWB(stream, false, false, page.DIB.Width);
                encoder.Q();

                for (int y = 0; y < page.DIB.Height; y++)
                {
                    // K gives each row through its Content, cast directly to an int array and
                    // passed to the encoder with the page width.
                    int[] line = (int[])comp.K(page.DIB, y, comp).Content;
                    encoder.S(stream, line, page.DIB.Width, y == page.DIB.Height - 1);
                }
                // flush buffer holder
                encoder.R();
            }
        }
        // image atributs holder
        public class HeaderHolder: IY {
            /// <summary>
            /// Header is a struct held in a field, so RP's assignments such as holder.Header.Width
            /// change the stored value in place; its byte-array members stay null until RP reads
            /// them.
            /// </summary>
            public IKB.FileHeader Header;   // file header
            public HeaderHolder() {
            }
            /// <summary>
            /// Maps the stored compression code to a library value; unlike TP, unrecognised codes
            /// report None instead of raising, and both 32999 and 33000 report RLE.
            /// </summary>
            public override ImGearCompressions ZK {
                get {
                    ImGearCompressions retVal = ImGearCompressions.Unknown;
                    switch (Header.Compression) {
                        case 1:
                            retVal = ImGearCompressions.None;
                            break;
                        case 2:
                            retVal = ImGearCompressions.HUFFMAN;
                            break;
                        case 3:
                            retVal = ImGearCompressions.CCITT_G3;
                            break;
                        case 4:
                            retVal = ImGearCompressions.CcittG4;
                            break;
                        case 5:
                            retVal = ImGearCompressions.LZW;
                            break;
                        case 32773:
                            retVal = ImGearCompressions.PackBits;
                            break;
                        case 32999:
                            retVal = ImGearCompressions.RLE;
                            break;
                        case 33000:
                            retVal = ImGearCompressions.RLE;
                            break;
                        default:
                            retVal = ImGearCompressions.None;
                            break;
                    }
                    return retVal;
                }
            }
        }
        // save holder
        public class SaveHolder: BY {
            public SaveHolder() {
            }
        }
        // file header format
        public struct FileHeader {
            /// <summary>
            /// Fields follow file order from offset 20: Compression and three shorts, the 16-byte
            /// and 8-byte blocks, two 32-bit values, then the 16-bit image fields from Channels at
            /// 60 to Reserved12 at 92, with Reserved8 at 76 between Photometric and BitOrder.
            /// </summary>
            public UInt16 Compression;
            public Int16 Reserved1;
            public Int16 Reserved2;
            public Int16 Reserved3;
            public byte[] Reserved4;
            public byte[] Reserved5;
            public Int32 Reserved6;
            public Int32 Reserved7;
            public Int16 Channels;
            public Int16 BitsPerSample;
            public UInt16 Width;
            public UInt16 LineWidth;
            public UInt16 Height;
            public UInt16 LineCount;
            public Int16 Orientation;
            public Int16 Photometric;
            public Int16 Reserved8;
            public Int16 BitOrder;
            public Int16 Reserved9;
            public UInt16 Reserved10;
            public UInt16 Reserved11;
            public UInt16 XResolution;
            public UInt16 YResolution;
            public Int16 Interlace;
            public Int16 Reserved12;
        }
        /// <summary>
        /// Shared signature of the four raw row readers, so ReadUncompressed can pick one of them
        /// and call it once.
        /// </summary>
        private delegate void RasterReader(ImGearRasterPage page, VDB stream, IKB.HeaderHolder header);
    }
}

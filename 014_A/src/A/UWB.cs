/*
 * Reads and writes ICO images. It recognises and counts images from the 6-byte header and 16-byte
 * entries, parses headers, decodes rows, writes a single image, and copies a file with one page's
 * bitmap header rewritten. On the read side, RP seeks to the chosen entry and reads its 40-byte
 * bitmap header and its palette or masks into an IconInfo; UP turns that IconInfo into an empty
 * page, and TP decodes the colour rows and the trailing 1-bit mask rows from where RP left the
 * stream. Writing goes from QDB to WriteHeaders and then WriteImageData, and must keep that order
 * because the image rows start where the headers and palette end. The QWB.T flag, read fresh
 * through PP from a registered control parameter, decides in both UP and TP whether images of 8
 * bits or fewer become RGBA or stay as index and mask pairs.
 */
using System;
using System.Collections;
using System.IO;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    ///<summary>Reads and writes ICO images.</summary>
    internal class UWB : LY
    {
        #region Private declarations...
        ///<summary>Size in bytes of one entry of the icon directory.</summary>
        private const int IconEntrySize = 16;
        #endregion

        #region Public constructors...

        ///<summary>Default constructor.</summary>
        public UWB()
        {
            // RegisterControlParameters adds the parameter that PP later looks up by name, so PP
            // depends on this constructor having run it.
            InitializeFormatInfo();
            RegisterControlParameters();
        }
        #endregion

        #region Exported methods...

        ///<summary>Returns the pixel formats an ICO image can be saved with.</summary>
        public override XY GQ(ImGearRasterPage page, BY codecOptions, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool isMultiPage)
        {
            // Each candidate has a first-channel depth of 1, 4 or 8, which are the only depths
            // WriteHeaders lets through.
            ArrayList formats = new ArrayList();

            formats.Add(new EZ(ImGearColorSpaceIDs.I, 1, 0, null));    //   2 colors
            formats.Add(new EZ(ImGearColorSpaceIDs.I, 4, 0, null));    //  16 colors
            formats.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, null));    // 256 colors

            formats.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));  // true color

            // GZ.U receives the candidates with the page and save options, and its result is
            // returned; QDB treats a null result as an unsupported compression.
            return GZ.U(page, formats, saveOptions, isMultiPage);
        }
        #endregion

        #region Non-exported methods...
        private void RegisterControlParameters()
        {
            // Registers the flag under the key GFC.B(3469) with a default of false; PP reads it
            // back under the same key, so the two keys must stay identical.
            G.B(new ImGearControlParameter(GFC.B(3469), false));
        }

        private void InitializeFormatInfo()
        {
            this.A = ImGearFormats.ICO;
            B = GFC.B(3490);
            C = GFC.B(3497);
            D = GFC.B(3524);
            F = GFC.B(3535);
        }

        #endregion

        #region Informative methods...

        ///<summary>Constructs an ICO <b>ImGearCodecOptions</b> object and initializes it with the 
        /// current values of ICO related control parameters.</summary>
        ///<returns>Returns 
        /// an <b>ImGearCodecOptions</b> object for ICO images.</returns>
        public override BY PP()
        {
            // A new options object is built on each call, so each caller sees the parameter's
            // current value; unboxing Value to bool throws if the parameter holds anything other
            // than a bool.
            return new QWB() { T = (bool)G.GetByName(GFC.B(3469)).Value };
        }

        #endregion

        #region Public methods to support IImGearFormatHandler

        public override int WO(VDB stream, BY codecOptions)
        {
            // ICO fields are stored in Intel byte order, so this is set before any multi-byte
            // read; the seek makes the count independent of where the caller left the stream.
            stream.BC = ABB.Intel;
            stream.OB(0, RDB.Begin);

            IconInfo info = new IconInfo();

            // The header is read only when KB(16) reports true; otherwise ImageCount keeps the 0
            // set by the IconInfo constructor, and the method reports no images.
            if (stream.KB(16))
                info.ReadHeader(stream);

            return info.ImageCount;                // return the number of images so recognized
        }

        public override KY CQ(VDB stream, bool loadMetadata, BY codecOptions)
        {
            // P reads the directory and must run before Q, whose metadata uses the ResourceType
            // and ImageCount that P stored in the reader's IconInfo.
            TWB reader = new TWB();
            reader.P(stream);
            reader.Q();
            return reader;
        }

        public override IY RP(VDB stream, int imageIndex, bool loadMetadata, BY codecOptions)
        {
            // Seeks to the start so the 6-byte header is read from offset 0 whatever the caller's
            // position was.
            stream.OB(0, RDB.Begin);
            stream.BC = ABB.Intel;

            IconInfo info = new IconInfo();
            info.ReadHeader(stream);

            if (imageIndex >= 0 && imageIndex < info.ImageCount)
            {
                // After the 6-byte header the stream sits at the first entry, so a relative seek
                // of imageIndex * 16 lands on the requested entry; for index 2 that is offset 6 +
                // 32 = 38.
                stream.OB(imageIndex * IconEntrySize, RDB.Current);

                // ReadEntry covers only the first 8 bytes of the 16-byte entry, so the size and
                // offset that complete it are read here, in that order.
                info.ReadEntry(stream);
                info.Entry.BytesInResource = (UInt32)stream.FC();
                info.Entry.ImageOffset = (UInt32)stream.FC();

                // ImageOffset counts from the start of the stream and points at this image's
                // bitmap header.
                stream.OB(info.Entry.ImageOffset, RDB.Begin);
                info.ReadBitmapHeader(stream);

                // Bit counts outside 1..32 are rejected before any palette size or row stride is
                // derived from them.
                if (info.Bitmap.E <= 0 || info.Bitmap.E > 32)
                    ImGearException.ThrowError(ImGearErrorCodes.CANNOT_READ_DATA);

                // BuildMetadata sets info.AL, which UP attaches to the page; without loadMetadata,
                // AL is not set here.
                if (loadMetadata)
                    BuildMetadata(info);

                // A directory colour count of 4 is accepted only for a 4-bit image and is then
                // treated as 16, so the palette branch below reads 16 entries; any other bit depth
                // with a count of 4 throws.
                if (info.Entry.ColorCount == 4)
                {
                    if (info.Bitmap.E == 4)
                        info.Entry.ColorCount = (Char)16;
                    else
                        ImGearException.ThrowError(ImGearErrorCodes.CANNOT_READ_DATA, GFC.B(3683));
                }

                // A count of 0 gives no palette size in the directory, so the size comes from the
                // bitmap header; a palette is read right after the 40-byte header for bit counts
                // up to 8, or whenever J is above zero.
                if (info.Entry.ColorCount == 0)
                {
                    if (info.Bitmap.E <= 8 || info.Bitmap.J > 0)
                    {
                        int colors;

                        // J is used when it lies in 1..256; otherwise PaletteTools.C derives the
                        // size from the bit count.
                        if (info.Bitmap.J > 0 && info.Bitmap.J <= 256)
                            colors = info.Bitmap.J;
                        else
                            colors = PaletteTools.C(info.Bitmap.E);

                        info.CL = new ImGearRGBQuad[colors];

                        // Each entry is four bytes in the order blue, green, red, reserved.
                        for (int i = 0; i < colors; i++)
                        {
                            info.CL[i].Blue = stream.LB();
                            info.CL[i].Green = stream.LB();
                            info.CL[i].Red = stream.LB();
                            info.CL[i].Reserved = stream.LB();
                        }

                        // A 1-bit image needs two entries; a shorter palette, for example from J =
                        // 1, is replaced by a new two-entry array before the comparison below.
                        if (info.Bitmap.E == 1)
                        {
                            if (info.CL.Length < 2)
                                info.CL = new ImGearRGBQuad[2];

                            // both palette entries equal: use black and white
                            if (info.CL[0].Red == info.CL[1].Red
                                && info.CL[0].Green == info.CL[1].Green
                                && info.CL[0].Blue == info.CL[1].Blue)
                            {
                                info.CL[0].Red = info.CL[0].Green = info.CL[0].Blue = 0;
                                info.CL[1].Red = info.CL[1].Green = info.CL[1].Blue = 255;
                            }
                        }

                        // Compression 3 is the BMP bit-field mode, in which three 32-bit colour
                        // masks follow; because of the enclosing condition, a 16-bit image reaches
                        // this only when J is above zero, after J palette entries have been read.
                        if (info.Bitmap.E == 16 && info.Bitmap.F == 3)
                        {
                            info.RedMask = (UInt32)stream.FC();
                            info.GreenMask = (UInt32)stream.FC();
                            info.BlueMask = (UInt32)stream.FC();

                            // Overlapping masks cannot split a pixel into separate channels, so
                            // they are replaced by the 5-6-5 layout of 0xF800 red, 0x07E0 green
                            // and 0x001F blue.
                            if ((info.RedMask & info.GreenMask) != 0
                                || (info.RedMask & info.BlueMask) != 0
                                || (info.GreenMask & info.BlueMask) != 0)
                            {
                                info.RedMask = 0xF800;
                                info.GreenMask = 0x07E0;
                                info.BlueMask = 0x001F;
                            }
                        }
                    }
                }
                else if (info.Bitmap.E <= 8)
                {
                    // With a nonzero count and at most 8 bits, exactly ColorCount entries are
                    // read, including the 16 set above for a count of 4; deeper images with a
                    // nonzero count get no palette.
                    info.CL = new ImGearRGBQuad[info.Entry.ColorCount];

                    for (int i = 0; i < info.Entry.ColorCount; i++)
                    {
                        info.CL[i].Blue = stream.LB();
                        info.CL[i].Green = stream.LB();
                        info.CL[i].Red = stream.LB();
                        info.CL[i].Reserved = stream.LB();
                    }
                }
            }
            else
            {
                // Negative and too-large indexes end here, before any entry is read.
                ImGearException.ThrowError(ImGearErrorCodes.INDEXOUTOFRANGE, GFC.B(3784));
            }

            // TP starts decoding at the position of the stream it is given; after this method that
            // position is just past the bitmap header, palette or masks.
            return info;
        }

        public bool TDB(VDB stream, NWB resourceType)
        {
            bool recognized = false;

            // Recognition starts at offset 0 in Intel byte order, so the result does not depend on
            // the caller's position.
            stream.BC = ABB.Intel;
            stream.OB(0, RDB.Begin);

            // Unless KB(16) reports true, nothing is read and the stream is not recognised.
            if (stream.KB(16))
            {
                IconInfo info = new IconInfo();
                info.ReadHeader(stream);
                info.ReadEntry(stream);

                // Only the first entry is checked: the header's reserved word must be 0, the type
                // must equal the requested one, and at least one image must be present.
                if (info.Reserved == 0 && info.ResourceType == (short)resourceType && info.ImageCount > 0)
                {
                    // HasValidDimensions must follow ReadEntry, because when the entry sizes are 0
                    // it reads the entry's remaining 8 bytes from the current position.
                    if (HasValidDimensions(stream, info))
                    {
                        // The accepted directory colour counts are 0, 2, 4, 8, 16 and 255; the
                        // field is one byte, so 256 cannot appear.
                        if (info.Entry.ColorCount == 0 || info.Entry.ColorCount == 2
                            || info.Entry.ColorCount == 8 || info.Entry.ColorCount == 4
                            || info.Entry.ColorCount == 16 || info.Entry.ColorCount == 255)
                        {
                            if (info.Entry.Reserved == 0)
                                recognized = true;
                        }
                    }
                }
            }

            return recognized;
        }

        public override bool JP(VDB stream)
        {
            // Plain recognition accepts only resource type 1; a type-2 file is recognised only by
            // calling TDB with NWB.Cursor.
            return TDB(stream, NWB.Icon);
        }

        #endregion

        #region Private methods to support Write processing
        /// <summary>
        /// writes a single ICO image to a file.
        /// </summary>
        /// <param name="page"> the ImGearRasterPage object containing the image</param>
        /// <param name="file"> an open file descriptor to the image file</param>
        /// <param name="compression"> compression type specification</param>
        /// <param name="codecOptions"> a ImGearCodecOptions object</param>
        /// <param name="resourceType"> the resource type to write</param>
        /// <param name="saveOptions"> a ImGearSaveOptions object</param>
        public void QDB(ImGearRasterPage page, VDB file, ImGearCompressions compression, BY codecOptions, 
                        NWB resourceType, ImGearSaveOptions saveOptions)
        {
            // Byte order is set before any multi-byte write; WriteHeaders sets it again.
            file.BC = ABB.Intel;

            // The chosen format is disposed when writing ends; a null result means the requested
            // compression cannot be produced for this page, and the error carries the compression
            // value.
            using (XY format = GQ(page, codecOptions, compression, saveOptions))
            {
                if (null == format)  // compression type not supported
                    ImGearException.ThrowError(ImGearErrorCodes.COMPRESSION_NOT_SUPPORTED,
                                                GFC.B(1434), 19, (int)compression);

                IconInfo   info = new IconInfo();

                // WriteImageData takes the stream position left by WriteHeaders, just after the
                // palette, as the first colour row, so the order of these calls matters.
                WriteHeaders(page, file, format, info, resourceType);
                WriteImageData(page, file, format, info);
            }
        }


        /// <summary>
        /// writes a single ICO image to a file
        /// </summary>
        /// <param name="page"> Input: the ImGearRasterPage object containing the image</param>
        /// <param name="file"> Input: an open file handle descriptor</param>
        /// <param name="reserved"> reserved</param>
        /// <param name="compression"> Input: compression type specification</param>
        /// <param name="mode"> Input: saving mode. This is ignored for current formats</param>
        /// <param name="saveOptions"> Input: a ImGearSaveOption object</param>
        /// <param name="codecOptions"> Input: a ImGearCodecOption object</param>
        public override void EQ(ImGearRasterPage page, VDB file, int reserved, ImGearCompressions compression, 
                            ImGearSavingModes mode, ImGearSaveOptions saveOptions, BY codecOptions)
        {
            // EQ writes resource type 1, and WriteHeaders always records a single image.
            QDB( page, file, compression, codecOptions, NWB.Icon, saveOptions );
        }

        /// <summary>
        /// Searches only top-level BMP-tagged subtrees and copies only their Int32 BMP leaves for
        /// pixels per metre and colour counts; a null tree or any other node leaves the zero
        /// defaults set by WriteHeaders.
        /// </summary>
        private void ApplyBitmapMetadata(IconInfo info, ImGearMetadataTree metadata)
        {
            if (null == metadata)
                return;

            foreach (ImGearMetadataNode node in metadata.Children)
            {
                if ((int)ImGearICOTagIDs.BMP != node.Tag)
                    continue;

                ImGearMetadataTree bitmapTree = node as ImGearMetadataTree;

                if (null == bitmapTree)
                    continue;

                foreach (ImGearMetadataNode child in bitmapTree.Children)
                {
                    ImGearMetadataLeaf leaf = child as ImGearMetadataLeaf;

                    if (null == leaf)
                        continue;

                    if (leaf.Format != ImGearMetadataFormats.BMP)
                        continue;

                    // Leaves whose data is not a boxed Int32 are skipped, so the casts in the
                    // switch below cannot fail.
                    if (!(leaf.Data is Int32))
                        continue;

                    // A later matching leaf overwrites an earlier one, so the last value in tree
                    // order wins.
                    switch (leaf.Tag)
                    {
                        case (int)ImGearBMPTagIDs.BMP_BI_XPELSPERMETER:
                            info.Bitmap.H = (Int32)leaf.Data;
                            break;
                        case (int)ImGearBMPTagIDs.BMP_BI_YPELSPERMETER:
                            info.Bitmap.I = (Int32)leaf.Data;
                            break;
                        case (int)ImGearBMPTagIDs.BMP_BI_CLRUSED:
                            info.Bitmap.J = (Int32)leaf.Data;
                            break;
                        case (int)ImGearBMPTagIDs.BMP_BI_CLRIMPORTANT:
                            info.Bitmap.K = (Int32)leaf.Data;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the colour rows of one image followed by its 1-bit mask rows, taking each source
        /// row from format.K.
        /// </summary>
        private void WriteImageData(ImGearRasterPage page, VDB file, XY format, IconInfo info)
        {
            int heightToSave = page.DIB.Height;
            int width = page.DIB.Width;
            int i;
            int j, r;
            
            // Four channels are written as 32-bit pixels; any other layout is read as two bytes
            // per pixel, an index then a mask value, and the index is packed to bitsPerPixel bits.
            int     sampleCount = format.C.Length;
            int     outputBitsPerPixel = 8 * sampleCount;
            int     bitsPerPixel = format.C[0];
            // RowStride pads each row to 4 bytes: row is the fetched buffer, rowTP the 1-bit mask
            // row and outputRow the packed colour row; for width 10 at 4 bits, outputRow is 8
            // bytes and rowTP is 4.
            int     row = RowStride(width, outputBitsPerPixel),
                    rowTP = RowStride(width, 1),
                    outputRow = RowStride(width, (outputBitsPerPixel == 32) ? outputBitsPerPixel : bitsPerPixel);

            byte[]  rowBuffer = new byte[row],
                    rowBufferTP = new byte[rowTP],
                    outputRowBuffer = new byte[outputRow];

            RAB.O(rowBufferTP, 0);

            int k, p;
            byte pixelMaskB, pixelMaskTP;
            int pixelShiftB, pixelShiftTP;

            // All colour rows are laid out first, starting where the headers ended, and the mask
            // area begins after them; for a 32x32 4-bit image that is 16 * 32 = 512 bytes later.
            int image_offset = (int)file.GB;
            int mask_offset = image_offset + outputRow * heightToSave;

            // Rows are stored bottom-up, so the first row written is the last row of the DIB.
            for (r = 0; r < heightToSave; r++)
            {
                ImGearArrayRef arrayRef = format.K(page.DIB, heightToSave - 1 - r, format);
            
                // Bytes are copied starting at arrayRef.Offset within the returned content array,
                // row bytes in all.
                for (i = 0; i < rowBuffer.Length; i++)
                    rowBuffer[i] = ((Byte[])arrayRef.Content)[arrayRef.Offset + i];

                // Red and blue are exchanged and alpha is kept; this branch never touches the mask
                // buffer, so each mask row written is the content RAB.O gave it.
                if (outputBitsPerPixel == 32)
                {
                    for (j = 0; j < width; j++)
                    {
                        outputRowBuffer[j*4] = rowBuffer[j*4 +2];    // swap red/blue channels
                        outputRowBuffer[j*4+1] = rowBuffer[j*4+1];   
                        outputRowBuffer[j*4+2] = rowBuffer[j*4];
                        outputRowBuffer[j*4+3] = rowBuffer[j*4+3];
                    }
                }
                else
                {
                    // Each packed row starts from a zeroed first byte, because bits are ORed into
                    // the buffers.
                    k = p = 0;
                    outputRowBuffer[k] = 0;
                    rowBufferTP[p] = 0;

                    // The mask takes 1 bit per pixel from the top bit down, and the colour takes
                    // bitsPerPixel bits from the top; at 4 bits the first pixel uses shift 4 and
                    // mask 0xF0, the second shift 0 and mask 0x0F.
                    pixelShiftTP = 7;
                    pixelShiftB = 8 - bitsPerPixel;

                    pixelMaskTP = (byte)(255 << pixelShiftTP);
                    pixelMaskB = (byte)(255 << pixelShiftB);

                    for (j = 0; j < width; j++)
                    {
                        // Shifting and masking keep only the low bitsPerPixel bits of the index in
                        // the current slot; for the mask, only bit 0 of the second byte survives.
                        outputRowBuffer[k] = (byte)(outputRowBuffer[k] | (rowBuffer[2*j] << pixelShiftB) & pixelMaskB);
                        rowBufferTP[p] = (byte)(rowBufferTP[p] | (rowBuffer[2*j+1] << pixelShiftTP) & pixelMaskTP);

                        pixelMaskTP >>= 1; 
                        pixelShiftTP--;
                        // When a mask byte is full, the next one is selected and cleared; the
                        // bound check stops at the row end, so width 32 fills all 4 mask bytes and
                        // p reaches 4 with nothing cleared.
                        if (pixelMaskTP == 0)
                        {
                            pixelShiftTP = 7;
                            p++;
                            pixelMaskTP = (byte)(255 << pixelShiftTP);
                            if (p < rowTP)
                                rowBufferTP[p] = 0;
                        }

                        // At 8 bits the mask shifts straight to 0, so every pixel takes a whole
                        // byte.
                        pixelMaskB >>= bitsPerPixel; 
                        pixelShiftB -= bitsPerPixel;
                        if (pixelMaskB == 0)
                        {
                            pixelShiftB = 8 - bitsPerPixel;
                            pixelMaskB = (byte)(255 << pixelShiftB);
                            k++;
                            if (k < outputRow)
                                outputRowBuffer[k] = 0;
                        }
                    }
                }
                // Each row seeks to its own colour and mask positions and records where writing
                // stopped, alternating between the two areas.
                file.OB(image_offset, RDB.Begin);
                file.IB(outputRowBuffer);
                image_offset = (int)file.GB;

                file.OB(mask_offset, RDB.Begin);
                file.IB(rowBufferTP);
                mask_offset = (int)file.GB;
            }
        }


        /// <summary>
        /// Writes the 6-byte header, one 16-byte entry, the 40-byte bitmap header and the palette,
        /// leaving the stream at the first colour row.
        /// </summary>
        private void WriteHeaders(ImGearRasterPage page, VDB file, XY format, IconInfo info, NWB resourceType)
        {
            file.BC = ABB.Intel;

            int     bitsPerPixel = format.C[0],
                    width = page.DIB.Width,  
                    height = page.DIB.Height;

            ImGearRGBQuad[]   palette = format.B.B;

            // Only first-channel depths of 1, 4 and 8 pass; any other depth throws before a byte
            // is written.
            switch (bitsPerPixel)
            {
                case 1:
                    break;
                case 4:
                    break;
                case 8:
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INCORRECT_DIB_CHANNEL_COUNT, GFC.B(3584));
                    break;
            }

            info.Reserved = 0;                  // reserved - must be 0 for .ICO
            info.ResourceType = (short)resourceType;   // 1..2 - resource type of ICO
            info.ImageCount = 1;                // 1..n - number of icons *in the file*

            info.WriteHeader(file);

            // WriteEntry keeps only the low byte of each Char, so a width or height of 256 is
            // stored as 0.
            info.Entry.Width = (Char)width;
            info.Entry.Height = (Char)height;
            // A null palette gives a count of 0 and no palette data; a 256-entry palette keeps 256
            // here, so the size below counts 1024 palette bytes even though the byte written is 0.
            info.Entry.ColorCount = (palette == null) ? (Char)0 : (Char)palette.Length;
            info.Entry.Reserved = (Char)0;      // 0 - unused
            info.Entry.Planes = 0;              // 0..3 - number of color planes
            info.Entry.BitCount = 0;            // 0..n - bits per pixel
            // Worked example for 32x32 at 4 bits with 16 colours: 40 + 4 * 16 + 4 * 32 + 16 * 32 =
            // 744 bytes.
            info.Entry.BytesInResource = (UInt32)(40
                        + 4 * (UInt32)info.Entry.ColorCount            // palette size
                        + (UInt32)RowStride(width, 1) * (UInt32)height
                        + (UInt32)RowStride(width, (format.C.Length == 4) ? 8 * format.C.Length : bitsPerPixel) * (UInt32)height);
                                                        // bitmap size in bytes
            info.Entry.ImageOffset = 22;        // file offset of color data

            // WriteEntry writes the first 8 entry bytes, and the size and offset complete the
            // 16-byte entry, so the image starts at 6 + 16 = 22.
            info.WriteEntry(file);

            file.IB(info.Entry.BytesInResource);
            file.IB(info.Entry.ImageOffset);

            info.Bitmap.A = 40;                                  // BITMAPINFOHEADER size
            info.Bitmap.B = (Int32)width;                        // image width
            // The height is doubled because the stored bitmap holds both the colour rows and the
            // mask rows; UP halves it again when reading.
            info.Bitmap.C = (Int32)height * 2;                   // image height x 2
            info.Bitmap.D = 1;                                   // # of planes
            // This matches the stride used for BytesInResource and by WriteImageData: 32 for four
            // channels, otherwise the first-channel depth.
            info.Bitmap.E = (short)((format.C.Length == 4) ? 8 * format.C.Length : bitsPerPixel);
                                                                 // bits per pixel
            info.Bitmap.F = 0;                                   // compression
            info.Bitmap.G = 0;                                   // image bytes in uncompressed format for BMP_BI_RGB
            info.Bitmap.H = 0;                                   // horz.res - num of pixels per meter
            info.Bitmap.I = 0;                                   // vert.res - num of pixels per meter
            info.Bitmap.J = 0;                                   // color used
            info.Bitmap.K = 0;                                   // important colors

            // Runs after the zero defaults, so BMP leaves from the page can replace pixels per
            // metre and colour counts; the cast throws if the metadata child is not a tree, and a
            // null child is ignored inside.
            ApplyBitmapMetadata(info, (ImGearMetadataTree)page.Metadata.Child);

            info.WriteBitmapHeader(file);

            // The palette is written in the order blue, green, red, reserved, the same order RP
            // reads it back.
            if (info.Entry.ColorCount > 0)
            { 
                for (int i = 0; i < palette.Length; i++)
                {
                    file.IB(palette[i].Blue);
                    file.IB(palette[i].Green);
                    file.IB(palette[i].Red);
                    file.IB(palette[i].Reserved);
                }
            }
        }
        #endregion

        #region Methods that expand IImGearFormatHandler in order to support Count Pages / Count File Pages / Extracting Separate Pages
        /// <summary>
        /// Copies the whole ICO from source to target, with all entries and all images at the same
        /// relative offsets, and rewrites the bitmap header of the image at pageIndex from the BMP
        /// subtree of metadata.
        /// </summary>
        public override void IP(VDB source, VDB target, ImGearMetadataHead metadata, int pageIndex)
        {
            source.BC = ABB.Intel;
            target.BC = ABB.Intel;
            
            // Both start positions are kept because entry offsets count from the start of the
            // file, which need not be stream offset 0.
            long    sourceStart = source.GB, 
                    targetStart = target.GB;

            IconDirectory     directory = IconDirectory.Read(source);

            // Indexes past the last image are rejected before anything is written to target.
            if (pageIndex >= directory.Count)
                ImGearException.ThrowError(ImGearErrorCodes.INDEXOUTOFRANGE);

            IconDirectory.Write(target, directory);

            for (ushort i = 0; i < directory.Count; i++)
            {
                // Entry i sits at 6 + i * 16 from the start; reading an image moves both streams,
                // so each pass positions them again.
                source.GB = sourceStart + IconDirectory.Size + i * IconDirectoryEntry.Size;
                target.GB = targetStart + IconDirectory.Size + i * IconDirectoryEntry.Size;

                IconDirectoryEntry entry = IconDirectoryEntry.Read(source);
                IconDirectoryEntry.Write(target, entry);

                source.GB = entry.ImageOffset + sourceStart;
                target.GB = entry.ImageOffset + targetStart;

                // A size above int.MaxValue, or one KB does not accept, throws instead of being
                // cast to a length.
                if (entry.BytesInResource > int.MaxValue || !source.KB((int)entry.BytesInResource))
                    ImGearException.ThrowError(ImGearErrorCodes.CANNOT_READ_DATA);

                Byte[]  image = source.LC((int)entry.BytesInResource);

                // Only the selected image has its header merged with metadata; a missing root or
                // BMP subtree leaves its bytes as read.
                if (pageIndex == i)
                {
                    ImGearMetadataTree  root = metadata.Child as ImGearMetadataTree;

                    if (null != root)
                    {
                        ImGearMetadataTree  bitmapTree = root.Children.M((ImGearICOTagIDs.BMP));

                        if (null != bitmapTree)
                        {
                            OUB.FUB header;

                            // PBB parses the header from a stream over the image bytes, TBB merges
                            // the BMP subtree into it, and QBB writes the result to another stream
                            // made over the same array before the array is written out.
                            using (VDB imageStream = VDB.YB(image))
                                header = OUB.PBB(imageStream);

                            header = OUB.TBB(header, bitmapTree);
                            
                            using (VDB imageStream = VDB.YB(image))
                                OUB.QBB(imageStream, header);
                        }
                    }
                }
                // Every image is written to target, selected or not, so the copy keeps all pages.
                target.IB(image);
            }
        }
        #endregion

        #region Private methods to support Metadata implementations

        /// <summary>
        /// The root gets two subtrees: an extension block with the type and image count, and a BMP
        /// subtree that mirrors every bitmap header field except G.
        /// </summary>
        private void BuildMetadata(IconInfo info) 
        {
            info.AL = new ImGearMetadataTree( ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_ROOT );

            ImGearMetadataTree  extension = new ImGearMetadataTree( ImGearMetadataFormats.ICO, 
                                                    (int)ImGearICOTagIDs.FDH_EXTBLOCK );
            extension.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_EXTTYPE,
                                        info.ResourceType, ImGearNativeDataTypes.INT32, true) );

            extension.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_EXTLEN,
                                        info.ImageCount, ImGearNativeDataTypes.INT32, true) );
 
            ImGearMetadataTree  bitmap = new ImGearMetadataTree( ImGearMetadataFormats.ICO, 
                                                    (int)ImGearICOTagIDs.BMP );

            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_SIZE,
                                         info.Bitmap.A, ImGearNativeDataTypes.UINT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_WIDTH,
                                        info.Bitmap.B, ImGearNativeDataTypes.UINT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_HEIGHT,
                                        info.Bitmap.C, ImGearNativeDataTypes.UINT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_PLANES,
                                        info.Bitmap.D, ImGearNativeDataTypes.INT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_BITCOUNT,
                                         info.Bitmap.E, ImGearNativeDataTypes.INT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_COMPRESSION,
                                        info.Bitmap.F, ImGearNativeDataTypes.UINT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_XPELSPERMETER,
                                        info.Bitmap.H, ImGearNativeDataTypes.UINT32, true) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_YPELSPERMETER,
                                        info.Bitmap.I, ImGearNativeDataTypes.UINT32, true) );
            // The two colour-count leaves pass false as the last argument, where every other leaf
            // passes true.
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_CLRUSED,
                                        info.Bitmap.J, ImGearNativeDataTypes.UINT32, false) );
            bitmap.Children.Add
                ( new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, (int)ImGearBMPTagIDs.BMP_BI_CLRIMPORTANT,
                                        info.Bitmap.K, ImGearNativeDataTypes.UINT32, false) );

            info.AL.Children.Add(extension);
            info.AL.Children.Add(bitmap);
        }

        /// <summary>
        /// When the entry holds a zero width or height, the entry's size and offset are read from
        /// the current position, so the stream must sit just after ReadEntry; this moves the stream
        /// and fills Entry and Bitmap fields as a side effect.
        /// </summary>
        private bool HasValidDimensions(VDB stream, IconInfo info)
        {
            bool valid = info.Entry.Height > 0 && info.Entry.Width > 0;

            if (!valid)
            {
                stream.BC = ABB.Intel;

                info.Entry.BytesInResource = (UInt32)stream.FC();
                info.Entry.ImageOffset = (UInt32)stream.FC();

                stream.OB(info.Entry.ImageOffset, RDB.Begin);

                info.Bitmap.A = stream.FC();
                info.Bitmap.B = stream.FC();
                info.Bitmap.C = stream.FC();

                // Validity then rests on the bitmap header's width and height both being positive.
                valid = info.Bitmap.B > 0 && info.Bitmap.C > 0;
            }

            return valid;
        }

        #endregion

        #region TWB
        /// <summary>
        /// Reader returned by CQ: B holds one image offset per entry and N holds the metadata tree,
        /// both built from the single IconInfo that P and Q share.
        /// </summary>
        public class TWB : KY
        {
            ///<summary> the icon(s) information structure </summary>
            private IconInfo info;
            public TWB()
            {
                info = new IconInfo();
            }
        
            ///<summary>
            /// reads the icon directory of an ICO
            ///</summary>
            ///<param name="stream">the source stream of bytes to read the ICO image</param>
            ///<returns>nothing, but updates the instance data for these ICO objects</returns>
            public void P(VDB stream)
            {
                stream.OB(0, RDB.Begin);
                stream.BC = ABB.Intel;
                info.ReadHeader(  stream );

                // B[i] receives the offset of image i; the shared Entry is overwritten on each
                // pass, so after the loop it holds only the last entry.
                B = new int[info.ImageCount];

                for (int i = 0; i < info.ImageCount; i++)
                {   
                    // Entry i begins at 6 + 16 * i, and the long cast keeps the multiplication in
                    // 64 bits.
                    long offset = IconDirectory.Size + i * (long)IconEntrySize;

                    stream.OB(offset, RDB.Begin);
                    info.ReadEntry(  stream );
                    info.Entry.BytesInResource = (UInt32)stream.FC();
                    info.Entry.ImageOffset = (UInt32)stream.FC();

                    B[ i ] = (int)info.Entry.ImageOffset;
                } 
            }


            ///<summary>
            /// fills in a ImGearMetadataHead with a linked list of ImGearMetadataTree/ImGearMetadataLeaf
            /// nodes
            ///</summary>
            ///<returns>nothing, but updates this.metadataHead</returns>
            public void Q()
            {
                // Only the extension block is built here; a BMP subtree comes only from
                // BuildMetadata when RP is asked for metadata.
                N = new ImGearMetadataTree( ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_ROOT );

                ImGearMetadataTree  extension = new ImGearMetadataTree( ImGearMetadataFormats.ICO, 
                                                    (int)ImGearICOTagIDs.FDH_EXTBLOCK );
                extension.Children.Add
                    ( new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_EXTTYPE,
                                            info.ResourceType, ImGearNativeDataTypes.INT32, true) );

                extension.Children.Add
                    ( new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, (int)ImGearICOTagIDs.FDH_EXTLEN,
                                            info.ImageCount, ImGearNativeDataTypes.INT32, true) );

                N.Children.Add(extension);
            }

            ///<summary>
            /// writes the ICO lazily. Currently not implemented.
            ///</summary>
            ///<returns>nothing</returns>
            public void S(VDB stream)
            {
                return;
            }
        }
        #endregion

        ///<summary>
        /// resource type of an icon file
        ///</summary>
        public enum NWB : int
        {
            /// <summary>
            /// These values are cast to Int16 and compared with, or written to, the header's type
            /// field.
            /// </summary>
            Icon = 1,
            Cursor = 2,
        }

        #region Private methods to support ReadHeader processing
        /// <summary>
        /// One directory entry; the byte-sized fields are kept as Char, so ReadEntry fills them
        /// with 0..255 and WriteEntry cuts them back to one byte.
        /// </summary>
        private struct IconEntry
        {
            ///<summary>
            /// the width of the icon
            ///</summary>
            public Char Width;

            ///<summary>
            /// the height of the icon
            ///</summary>
            public Char Height;

            ///<summary>
            /// the number of colors in this icon; may be zero
            ///</summary>
            public Char ColorCount;

            ///<summary>
            /// reserved, must be zero
            ///</summary>
            public Char Reserved;

            ///<summary>
            /// the number of color planes
            ///</summary>
            public Int16 Planes;

            ///<summary>
            /// the number of bits per pixel
            ///</summary>
            public Int16 BitCount;

            ///<summary>
            /// the size of the icon resource in bytes
            ///</summary>
            public UInt32 BytesInResource;

            ///<summary>
            /// the offset to the start of the image resource
            ///</summary>
            public UInt32 ImageOffset;
        }
        #endregion

        /// <summary>
        /// Header state passed from RP to UP and TP: the file header, one entry, the bitmap header
        /// and the 16-bit masks, plus the palette CL and metadata AL from its base type.
        /// </summary>
        private class IconInfo : IY
        {
            ///<summary>
            /// reserved, must be 0
            ///</summary>
            public Int16 Reserved;

            ///<summary>
            /// specifies the resource type
            ///</summary>
            public Int16 ResourceType;

            ///<summary>
            /// specifies the number of images in the file
            ///</summary>
            public Int16 ImageCount;

            ///<summary>
            /// Directory image information
            ///</summary>
            public IconEntry Entry;

            ///<summary>
            /// Bitmap image information
            ///</summary>
            public OUB.FUB Bitmap;

            ///<summary>
            /// color masks of 16 bit bitmaps
            ///</summary>
            public UInt32 RedMask;
            /// <summary>
            /// A zero mask means none was read; TP then uses the 5-5-5 defaults for that channel.
            /// </summary>
            public UInt32 GreenMask;
            public UInt32 BlueMask;

            ///<summary>
            /// default metadata constructor
            ///</summary>
            ///<returns>nothing</returns>
            public IconInfo()
            {
                ImageCount = 0;
            }

            ///<summary>
            /// Reads the 6 byte icon header information structure
            ///</summary>
            ///<param name="source">the stream of bytes from an ICO</param>
            ///<returns>nothing</returns>
            public void ReadHeader(VDB source)
            {
                // Reads three Int16 fields in stream byte order, 6 bytes in all.
                Reserved = source.DC();
                ResourceType = source.DC();
                ImageCount = source.DC();
            }

            public void WriteHeader(VDB target)
            {
                target.IB(Reserved);
                target.IB(ResourceType);
                target.IB(ImageCount);
            }


            /// <summary>
            /// Reads 8 of the 16 entry bytes; callers read the size and offset that follow.
            /// </summary>
            public void ReadEntry(VDB source)
            {
                Entry.Width = (Char)source.LB();
                Entry.Height = (Char)source.LB();
                Entry.ColorCount = (Char)source.LB();
                Entry.Reserved = (Char)source.LB();
                Entry.Planes = source.DC();
                Entry.BitCount = source.DC();
            }

            /// <summary>
            /// Writes 8 bytes; WriteHeaders writes the size and offset right after it.
            /// </summary>
            public void WriteEntry(VDB target)
            {
                target.IB( (Byte)Entry.Width );
                target.IB( (Byte)Entry.Height );
                target.IB( (Byte)Entry.ColorCount );
                target.IB( (Byte)Entry.Reserved );
                target.IB( Entry.Planes );
                target.IB( Entry.BitCount );
            }


            ///<summary>
            /// Reads the bitmap information header of an icon image
            ///</summary>
            ///<param name="source">the stream of bytes from an ICO</param>
            ///<returns>nothing</returns>
            public void ReadBitmapHeader(VDB source)
            {
                // The field widths add up to 40 bytes (three 4-byte fields, two 2-byte fields, six
                // 4-byte fields); a stream that ends early becomes CANNOT_READ_DATA.
                try
                {
                    Bitmap.A = source.FC();
                    Bitmap.B = source.FC();
                    Bitmap.C = source.FC();
                    Bitmap.D = source.DC();
                    Bitmap.E = source.DC();
                    Bitmap.F = source.FC();
                    Bitmap.G = source.FC();
                    Bitmap.H = source.FC();
                    Bitmap.I = source.FC();
                    Bitmap.J = source.FC();
                    Bitmap.K = source.FC();
                } catch (EndOfStreamException)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANNOT_READ_DATA, GFC.B(33171));
                }
            }

            public void WriteBitmapHeader(VDB target)
            {
                // Fields are written in the order ReadBitmapHeader reads them, and each IB call
                // writes the width of its field's type.
                target.IB( Bitmap.A );
                target.IB( Bitmap.B );
                target.IB( Bitmap.C );
                target.IB( Bitmap.D );
                target.IB( Bitmap.E );
                target.IB( Bitmap.F );
                target.IB( Bitmap.G );
                target.IB( Bitmap.H );
                target.IB( Bitmap.I );
                target.IB( Bitmap.J );
                target.IB( Bitmap.K );
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    return ImGearCompressions.UNCOMPRESSED;
                }
            }
        }

        #region Private helper classes to support reading/writing of Icon/Cursor image file 
        ///<summary>
        /// 6 byte icon directory header
        ///</summary>
        private class IconDirectory
        {
            ///<summary>
            /// reserved - must be zero
            ///</summary>
            public UInt16 Reserved; 

            ///<summary>
            /// 1 is Icon, 2 is Cursor
            ///</summary>
            public UInt16 Type;

            ///<summary>
            /// number of images in the file
            ///</summary>
            public UInt16 Count;

            ///<summary>
            /// default class constructor
            ///</summary>
            ///<returns>nothing</returns>
            public IconDirectory()
            {
            }

            /// <summary>
            /// The 6-byte header is read as unsigned values, so Count runs from 0 to 65535 and IP
            /// can loop with a ushort index.
            /// </summary>
            public static IconDirectory Read(VDB source)
            {
                return new IconDirectory()
                { 
                    Reserved = (UInt16)source.DC(),
                    Type = (UInt16)source.DC(),
                    Count = (UInt16)source.DC()
                };
            }

            public static void Write(VDB target, IconDirectory directory)
            {
                target.IB( directory.Reserved );
                target.IB( directory.Type );
                target.IB( directory.Count );
            }

            ///<summary>
            /// returns the size of the directory header, used for discovering offsets 
            ///</summary>
            ///<returns>6</returns>
            public static int Size
            {  
                get 
                { 
                    return 6; 
                }  
            }
        }

        ///<summary>
        /// 16 byte image resource structure
        ///</summary>
        private class IconDirectoryEntry
        {
            ///<summary>
            /// Width (0 implies 256)
            ///</summary>
            public Byte Width;  

            ///<summary>
            /// Height (0 implies 256)
            ///</summary>
            public Byte Height;  

            ///<summary>
            /// number of colors
            ///</summary>
            public Byte ColorCount;  

            ///<summary>
            /// reserved
            ///</summary>
            public Byte Reserved;  

            ///<summary>
            /// color planes
            ///</summary>
            public UInt16 Planes;  

            ///<summary>
            /// bits per pixel
            ///</summary>
            public UInt16 BitCount;  

            ///<summary>
            /// size of the image resource in bytes
            ///</summary>
            public UInt32 BytesInResource;  

            ///<summary>
            /// Bytes to start of image resource
            ///</summary>
            public UInt32 ImageOffset;

            ///<summary>
            /// default class constructor
            ///</summary>
            ///<returns>nothing</returns>
            public IconDirectoryEntry()
            {
            }

            /// <summary>
            /// Reads all 16 bytes of an entry in file order, unlike IconInfo.ReadEntry, which stops
            /// after 8.
            /// </summary>
            public static IconDirectoryEntry Read(VDB source)
            {
                return new IconDirectoryEntry()
                { 
        		    Width = source.LB(),
        		    Height = source.LB(),
        		    ColorCount = source.LB(),
        		    Reserved = source.LB(),
        		    Planes = (UInt16)source.DC(),
        		    BitCount = (UInt16)source.DC(),
        		    BytesInResource = (UInt32)source.FC(),
        		    ImageOffset = (UInt32)source.FC()
                };
            }

            /// <summary>
            /// Writes the entry back in the same order and widths, 16 bytes in all.
            /// </summary>
            public static void Write(VDB target, IconDirectoryEntry entry)
            {
                target.IB( entry.Width );
                target.IB( entry.Height );
                target.IB( entry.ColorCount );
                target.IB( entry.Reserved );
                target.IB( entry.Planes );
                target.IB( entry.BitCount );
                target.IB( entry.BytesInResource );
                target.IB( entry.ImageOffset );
            }

            ///<summary>
            /// returns the size of the entry structure, used for discovering offsets 
            ///</summary>
            ///<returns>16</returns>
            public static int Size
            {  
                get 
                { 
                    // Returns the same constant RP and TWB use, so all entry arithmetic uses one
                    // size.
                    return IconEntrySize; 
                }  
            }
        }
        #endregion

        ///<summary>ICO specific codec options.</summary>
        public class QWB : BY
        {
            /// <summary>
            /// When true, UP builds an RGBA page and TP expands indexed pixels through the palette;
            /// when false, images of 8 bits or fewer keep an index and a mask value per pixel.
            /// </summary>
            public bool T;

            ///<summary>ICO codec options constructor</summary>
            public QWB()
            {
            }
        }

        #region helper methods to calculate offsets into the icon structs

        ///<summary>
        /// returns the number of bytes to the next row in the struct while
        /// correctly rounding to a 32 bit boundary
        ///</summary>
        ///<param name="width">the width of the row (numbers of pixels)</param>
        ///<param name="bitsPerPixel">the number of bits per pixel</param>
        ///<returns>number of bytes to the next row in the struct</returns>
        private static int RowStride(int width, int bitsPerPixel)
        {
            // Rounds the bit count up to a multiple of 32 and converts it to bytes: width 10 at 4
            // bits is 40 bits, rounded to 64, giving 8 bytes; width 32 at 1 bit gives 4 bytes.
            return ((width * bitsPerPixel + 31) & ~31) >> 3;
        }

        #endregion

        #region Private methods to support Read processing

        /// <summary>
        /// Steps the mask position by 1 bit and the colour position by bitsPerPixel bits, moving
        /// each byte index on when its mask shifts to 0; this mirrors the packing in
        /// WriteImageData.
        /// </summary>
        private void AdvancePixelMasks(int bitsPerPixel,
                          ref byte pixelMaskP, ref int pixelShiftP, ref int j,
                          ref byte pixelMaskB, ref int pixelShiftB, ref int offset)
        {
            pixelMaskP = (byte)(pixelMaskP >> 1);
            pixelShiftP = pixelShiftP - 1;
            if (pixelMaskP == 0)
            {
                pixelShiftP = 7;
                j = j + 1;
                pixelMaskP = (byte)(255 << pixelShiftP);
            }

            pixelMaskB = (byte)(pixelMaskB >> bitsPerPixel);
            pixelShiftB = pixelShiftB - bitsPerPixel;
            if (pixelMaskB == 0)
            {
                pixelShiftB = 8 - bitsPerPixel;
                pixelMaskB = (byte)(255 << pixelShiftB);
                offset = offset + 1;
            }
        }

        ///<summary>Reads the image rows of an open ICO image file.</summary>
        ///<param name="page">The <b>ImGearRasterPage</b> object receiving the image data.</param>
        ///<param name="file">The open image file.</param>
        ///<param name="headerInfo">The header information of the image.</param>
        public override void TP(ImGearRasterPage page, VDB file, IY headerInfo)
        {
            // Decodes rows for the header RP returned; the stream must be at the first colour row,
            // since that position becomes image_offset.
            IconInfo     info  = (IconInfo)headerInfo;

            ImGearDIB dib = page.DIB;

            int height = dib.Height;
            int width = dib.Width;
            int i, j;
            int samples = dib.ChannelCount;
            int     bitsPerPixel = info.Bitmap.E;

            int     sourceBytesInLine, 
                    transparencyBytesInLine;

            // sourceSkip is the byte step per source pixel: 3 for 24-bit data going to 4 channels,
            // otherwise the channel count, for example 4 for 32-bit data.
            int     sourceSkip = ((info.Bitmap.E == 24) ? samples - 1 : samples);

            ImGearArrayRef inputRaster;
            Byte[]  destination;
         
            // Uses the same flag as UP, so the page layout and this decoding agree.
            QWB  codec = (QWB)PP();

            transparencyBytesInLine = RowStride(width, 1);
            sourceBytesInLine = RowStride(width, bitsPerPixel);
         
            byte[]   source = new byte[sourceBytesInLine],
		             transparency = new byte[transparencyBytesInLine];

            int image_offset = (int)file.GB;
            // Mask rows follow all colour rows, the layout WriteImageData produces.
            int mask_offset = image_offset + sourceBytesInLine * height;

            // 16-bit pixels are split by the bit-field masks, or by 5 bits a colour when the file gives none
            UInt32 redMask = (info.RedMask != 0) ? info.RedMask : 0x7C00,
                   greenMask = (info.GreenMask != 0) ? info.GreenMask : 0x03E0,
                   blueMask = (info.BlueMask != 0) ? info.BlueMask : 0x001F;

            // Rows are stored bottom-up, so stored row 0 goes to DIB row height - 1.
            for( i = height - 1; i >= 0; i-- )
            {
                // Bit positions restart on each row because every stored row is padded to a 4-byte
                // boundary.
                int pixelShiftP = 7;
                byte pixelMaskP = (byte)(255 << pixelShiftP);
                int j_tp = 0;
                int pixelShiftB = 8 - bitsPerPixel;
                byte pixelMaskB = (byte)(255 << pixelShiftB);
                int j_color = 0;

                inputRaster = dib.GetRaster(i);
                destination = (byte[])inputRaster.Content;

                // Colour and mask rows are read alternately from their two areas, and each offset
                // is saved after its read.
                file.OB(image_offset, RDB.Begin);
                source = file.LC(sourceBytesInLine);
                image_offset = (int)file.GB;

                file.OB(mask_offset, RDB.Begin);
                transparency = file.LC(transparencyBytesInLine);
                mask_offset = (int)file.GB;

                // Output is RGBA for depths over 8 or when T is set; otherwise the lossless path
                // keeps the index and the mask.
                if (bitsPerPixel > 8 || codec.T)
                {
                    for (j = 0; j < width; j++)
                    {
                        // 32-bit data carries its own alpha, so the mask is ignored and bit
                        // positions are not advanced in this branch.
                        if (info.Bitmap.E > 24)     // RGB with alpha
                        {
                            destination[inputRaster.Offset + j * samples + 0] = source[j * sourceSkip + 2];
                            destination[inputRaster.Offset + j * samples + 1] = source[j * sourceSkip + 1];
                            destination[inputRaster.Offset + j * samples + 2] = source[j * sourceSkip + 0];
                            destination[inputRaster.Offset + j * samples + 3] = source[j * sourceSkip + 3];
                        }
                        else
                        {
                            if (info.Bitmap.E == 24)    // RGB no alpha
                            {
                                destination[inputRaster.Offset + j * samples + 0] = source[j * sourceSkip + 2];
                                destination[inputRaster.Offset + j * samples + 1] = source[j * sourceSkip + 1];
                                destination[inputRaster.Offset + j * samples + 2] = source[j * sourceSkip + 0];
                                // Alpha is 1 for an opaque pixel (mask bit 0) and 0 for a
                                // transparent one, matching the 1-bit alpha depth UP sets for
                                // 24-bit images.
                                destination[inputRaster.Offset + j * samples + 3] = (byte) (1 - ((transparency[j_color] & pixelMaskP) >> pixelShiftP));    //alpha - transparency
                            }
                            else if (info.Bitmap.E == 16)    // RGB in 16-bit words
                            {
                                // Each 16-bit pixel is a little-endian word, and each channel is
                                // scaled as (word & mask) * 255 / mask; with red mask 0x7C00, the
                                // word 0x4000 gives 16384 * 255 / 31744 = 131.
                                UInt32 word = (UInt32)(source[j * 2] | (source[j * 2 + 1] << 8));
                                destination[inputRaster.Offset + j * samples + 0] = (byte)((word & redMask) * 255 / redMask);
                                destination[inputRaster.Offset + j * samples + 1] = (byte)((word & greenMask) * 255 / greenMask);
                                destination[inputRaster.Offset + j * samples + 2] = (byte)((word & blueMask) * 255 / blueMask);
                                // In this branch alpha is 255 for an opaque pixel and 0 for a
                                // transparent one.
                                destination[inputRaster.Offset + j * samples + 3] = (byte)(255 - (((transparency[j_color] & pixelMaskP) >> pixelShiftP)*255));    //alpha - transparency
                            }
                            else
                            {
                                // The index in the current slot of source[j_tp] is looked up in
                                // page.DIB.Palette; j_tp counts colour bytes and j_color counts
                                // mask bytes.
                                destination[inputRaster.Offset + j * samples + 0] = page.DIB.Palette[(byte)((source[j_tp] & pixelMaskB) >> pixelShiftB)].Red;
                                destination[inputRaster.Offset + j * samples + 1] = page.DIB.Palette[(byte)((source[j_tp] & pixelMaskB) >> pixelShiftB)].Green;
                                destination[inputRaster.Offset + j * samples + 2] = page.DIB.Palette[(byte)((source[j_tp] & pixelMaskB) >> pixelShiftB)].Blue;
                                destination[inputRaster.Offset + j * samples + 3] = (byte)(255 - (((transparency[j_color] & pixelMaskP) >> pixelShiftP)*255));    //alpha - transparency
                            }

                            AdvancePixelMasks(bitsPerPixel,
                                ref pixelMaskP, ref pixelShiftP, ref j_color,
                                ref pixelMaskB, ref pixelShiftB, ref j_tp);
                        }
                    }
                }
                else        // lossless mode for low bitdepth images (1, 4, and 8bit per pixel images)
                {
                    for (j = 0; j < width; j++)
                    {
                        // Each pixel takes two bytes, the index and then the mask bit, the layout
                        // WriteImageData packs back.
                        destination[inputRaster.Offset + 2 * j + 0] = (byte) ((source[j_tp] & pixelMaskB) >> pixelShiftB);
                        destination[inputRaster.Offset + 2 * j + 1] = (byte) ((transparency[j_color] & pixelMaskP) >> pixelShiftP);
                        AdvancePixelMasks(bitsPerPixel, 
                            ref pixelMaskP, ref pixelShiftP, ref j_color,
                            ref pixelMaskB, ref pixelShiftB, ref j_tp);
                    }
                }
            }
        }
        #endregion

        #region Private methods to support ReadHeader processing

        ///<summary>Converts ICO header information to a <b>ImGearRasterPage</b> object.</summary>
        ///<param name="headerInfo">ICO header information.</param>
        public override ImGearRasterPage UP(IY headerInfo)
        {
            // Builds an empty page sized and typed from the header; TP fills its rows afterwards.
            IconInfo         info = (IconInfo)headerInfo;
            ImGearResolution resolution;

            resolution = new ImGearResolution();

            // A resolution of 0/1 per inch is set whatever the header's pixels-per-metre fields
            // hold.
            resolution.XDenominator = 1;
            resolution.YDenominator = 1;
            resolution.XNumerator = 0;
            resolution.YNumerator = 0;
            resolution.Units = ImGearResolutionUnits.Inches;


            ImGearColorSpaceIDs colorSpace;
            int[] depths;

            // The entry bytes give the size unless the bitmap header gives more than 255; header
            // width 256 replaces an entry width of 0, and the header height is halved first
            // because it covers colour and mask rows, so 512 gives 256.
            int width = info.Entry.Width;
            int height = info.Entry.Height;

            if (info.Bitmap.B > 255)
                width = info.Bitmap.B;
            if (info.Bitmap.C / 2 > 255)
                height = info.Bitmap.C / 2;

            QWB  codec = (QWB)PP();

            // This must use the same test as TP: depths over 8, or T set, give RGBA with 8-bit
            // channels, and 24-bit data gets a 1-bit alpha from the mask.
            if (info.Bitmap.E > 8 || codec.T)
            {
                depths = new int[] { 8, 8, 8, 8 };

                if (info.Bitmap.E == 24)
                    depths[3] = 1;   // transparency mask is used as a 1 bit alpha channel

                colorSpace = ImGearColorSpaceIDs.RGB;
            }
            else    // BMPBI_RGB
            {
                // Indexed pages get two channels, each given the source bit depth; TP's lossless
                // path fills them with the index and the mask value.
                depths = new int[2];

                depths[0] = info.Bitmap.E;
                depths[1] = info.Bitmap.E;      // bits per pixel

                colorSpace = ImGearColorSpaceIDs.I;
            }

            ImGearRasterPage    page;
            page = new ImGearRasterPage(width, height, new ImGearColorSpace(colorSpace), depths, false);
            page.DIB.ImageResolution = resolution;

            // info.AL is set only when RP built metadata.
            page.Metadata.Child = info.AL;

            return page;
        }
        #endregion
    }
}

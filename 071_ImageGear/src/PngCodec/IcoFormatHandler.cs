/*
 * Reads ICO images page by page, writes one-image ICO files, and recognises the format from its
 * header. Loading starts in ReadHeader, which reads the 6-byte file header, the requested 16-byte
 * directory entry, the 40-byte bitmap header and any palette into an IcoImageState. CreatePage
 * sizes a raster page from that state, and ApplyHeader fills such a page from the XOR rows and the
 * 1-bit mask rows that follow. Saving runs through WriteImage: a writer context is matched against
 * four channel layouts, then WriteHeaders and WritePixelData emit headers, palette and packed
 * rows. The ExtendedMode parameter decides whether low-depth images load as RGBA or as index plus
 * mask.
 */
using System;
using System.Collections;
using System.IO;
using App.Core;
using Palettes;
using ImageGear.Core;
using ImageGear.Formats;
using Resources;
using App.ByteConversion;


namespace PngCodec
{
    /// <summary>
    /// ICO codec built on RasterCodecBase; its format info and single control parameter are set up
    /// once in the constructor.
    /// </summary>
    internal class IcoFormatHandler : ColorTransforms.RasterCodecBase
    {
        /// <summary>
        /// Byte size of one directory entry, the same 16 that the seeks in ReadHeader and
        /// IcoPageReader step by.
        /// </summary>
        private const int DirectoryEntrySize = 16;

        /// <summary>
        /// Offers four target layouts in order (index-plus-alpha at 1, 4 and 8 bits, then 8-bit
        /// RGBA) and lets ConversionMatcher pick one for the page; WriteImage treats a null result
        /// as an unsupported save.
        /// </summary>
        public override ConversionContext CreateWriter(ImGearRasterPage k, LoadParameters l, ImGearCompressions m, ImGearSaveOptions n, bool o)
        {
            ArrayList p = new ArrayList();
            p.Add(new ChannelSpec(ImGearColorSpaceIDs.IA, 1, 0, null));
            p.Add(new ChannelSpec(ImGearColorSpaceIDs.IA, 4, 0, null));
            p.Add(new ChannelSpec(ImGearColorSpaceIDs.IA, 8, 0, null));
            p.Add(new ChannelSpec(ImGearColorSpaceIDs.RGBA , 8, 0, null));
            return ConversionMatcher.PrepareSave(k, p, n, o); 
        }

        /// <summary>
        /// InitFormatInfo and InitParameters must run here, because CreateLoadState looks up the
        /// parameter that InitParameters registers.
        /// </summary>
        public IcoFormatHandler()
        {
            InitFormatInfo();
            InitParameters();
        }
    
        /// <summary>
        /// Registers the extended-mode switch, off by default; CreatePage and ApplyHeader read it
        /// through CreateLoadState on every load.
        /// </summary>
        private void InitParameters()
        {
            parameters.Add(new ImGearControlParameter(ResourceStrings.IcoExtendedModeParameter(), false));
        }

        private void InitFormatInfo()
        {
            formatId = ImGearFormats.ICO;
            formatName = ResourceStrings.IcoFormatName();
            fullFormatName = ResourceStrings.IcoFullFormatName();
            defaultExtension = ResourceStrings.IcoDefaultExtension();
            mimeType = ResourceStrings.IcoMimeType();
        }

        /// <summary>
        /// Builds a fresh IcoSaveOptions each call from the registered parameter's current value,
        /// so a change to the parameter shows up in the next page created or decoded.
        /// </summary>
        public override LoadParameters CreateLoadState()
        {
            return new IcoSaveOptions() { ExtendedMode = (bool)parameters.GetByName(ResourceStrings.IcoExtendedModeParameter()).Value };
        }


        /// <summary>
        /// Rewinds and reads only the 6-byte header; the image count is the page count.
        /// </summary>
        public override int GetPageCount(BinaryStream k, LoadParameters l)
        {
            k.ByteOrder(DrawMode.DrawNone);
            k.Seek(0, Compression.Begin);
            IcoImageState m = new IcoImageState();
            // Streams shorter than 16 bytes skip the read, and the constructor's ImageCount of 0
            // is returned.
            if (k.HasAtLeast(16))
            {
                m.ReadHeader(k);
            }
            return m.ImageCount;
        }

        /// <summary>
        /// Writes one image at the stream's current position: file header, directory entry, bitmap
        /// header, palette, then pixel rows.
        /// </summary>
        public void WriteImage(ImGearRasterPage k, BinaryStream l, ImGearCompressions m, LoadParameters n, IcoLoadMode o, ImGearSaveOptions p)
        {
            l.ByteOrder(DrawMode.DrawNone);
            _ = k.DIB; 
            using (ConversionContext q = CreateWriter(k, n, m, p))
            {
                // No matching layout means the page cannot be stored as ICO, so the save stops
                // with CANT_SAVE_FORMAT.
                if (q == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.CANT_SAVE_FORMAT, ResourceStrings.CantSaveFormatMessage(), 19, (int)m);
                }
                // WriteHeaders must run first, because WritePixelData takes the stream position it
                // leaves behind as the start of the XOR rows.
                IcoImageState r = new IcoImageState();
                WriteHeaders(k, l, q, r, o);
                WritePixelData(k, l, q, r);
            }
        }
        /// <summary>
        /// The page index and saving mode are not used; every page is written as a Standard-mode
        /// single-image file.
        /// </summary>
        public override void SavePage(ImGearRasterPage k, BinaryStream l, int m, ImGearCompressions n, ImGearSavingModes o, ImGearSaveOptions p, LoadParameters q)
        {
            WriteImage(k, l, n, q, IcoLoadMode.Standard, p);
        }

        /// <summary>
        /// Copies resolution and colour-count values from page metadata into the bitmap header
        /// about to be written, overriding the zeros WriteHeaders set just before.
        /// </summary>
        private void ApplyMetadata(IcoImageState k, ImGearMetadataTree l)
        {
            if (l != null)
            {
                foreach (ImGearMetadataNode m in l.Children)
                {
                    // Tag 1 is the subtree BuildMetadata fills with the BMP header leaves, so a
                    // loaded page's values are carried back on save.
                    if (m.Tag == 1)
                    {
                        ImGearMetadataTree n = m as ImGearMetadataTree;
                        if (n != null)
                        {
                            foreach (ImGearMetadataNode o in n.Children)
                            {
                                if (o is ImGearMetadataLeaf p)
                                {
                                    // Only BMP-format leaves holding an int are used; tags 100 to
                                    // 105 (size, dimensions, planes, depth, compression) are
                                    // ignored because WriteHeaders computes those itself.
                                    if (p.Format == ImGearMetadataFormats.BMP && p.Data is int)
                                    {
                                        switch (p.Tag)
                                        {
                                            case 106:
                                                k.BitmapInfo.XPelsPerMeter = (int)p.Data;
                                                break;
                                            case 107:
                                                k.BitmapInfo.YPelsPerMeter = (int)p.Data;
                                                break;
                                            case 108:
                                                k.BitmapInfo.ClrUsed = (int)p.Data;
                                                break;
                                            case 109:
                                                k.BitmapInfo.ClrImportant = (int)p.Data;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Packs each page row into an XOR row and a 1-bit mask row, writing XOR rows one after
        /// another from the current position and mask rows in a block after them.
        /// </summary>
        private void WritePixelData(ImGearRasterPage k, BinaryStream l, ConversionContext m, IcoImageState n)
        {
            int o = k.DIB.Height;
            int p = k.DIB.Width;
            int q, r;
            // s is the channel count and t the source bits per pixel at 8 bits a channel, for
            // example 2 channels give 16 and RGBA gives 32.
            int s = m.Depths.Length;
            int t = 8 * s;
            int u = m.Depths[0];
            int ak = RowStride(p, t);
            int v = RowStride(p, 1);
            // The XOR row uses 32 bits a pixel for RGBA and the first channel's depth otherwise,
            // e.g. width 10 at 4 bits gives 8 bytes.
            int w = RowStride(p, t == 32 ? t : u);
            byte[] x = new byte[ak];
            byte[] y = new byte[v];
            byte[] z = new byte[w];
            // The mask buffer starts zeroed; the RGBA path never touches it, so 32-bit output
            // always has an all-zero mask.
            ArrayCodec.FillBytes(y, 0);

            int aa, ab;
            byte ac, ad;
            int ae, af;
            // ah starts past all XOR rows, e.g. height 16 with 8-byte rows puts the mask block 128
            // bytes after ag.
            int ag = (int)l.Position();
            int ah = ag + w * o;
            for (r = 0; r < o; r++)
            {
                // Source rows are fetched from the bottom up, so the first row written is the
                // page's last row, as bitmap data expects.
                ImGearArrayRef ai = m.Layout.Invoke(k.DIB, o - 1 - r, m);
                for (int aj = 0; aj < x.Length; aj++)
                {
                    x[aj] = ((byte[])ai.Content)[ai.Offset + aj];
                }
                // RGBA path swaps bytes 0 and 2 of each pixel to give blue, green, red, alpha
                // order and keeps alpha unchanged.
                if (t == 32)
                {
                    for (q = 0; q < p; q++)
                    {
                        z[q * 4] = x[q * 4 + 2];
                        z[q * 4 + 1] = x[q * 4 + 1];
                        z[q * 4 + 2] = x[q * 4];
                        z[q * 4 + 3] = x[q * 4 + 3];
                    }
                }
                else
                {
                    // Index-plus-alpha path: each source pixel is two bytes, index then alpha;
                    // both cursors start at the top bit of byte 0, which is zeroed before any bits
                    // are OR-ed in.
                    ab = 0;
                    aa = 0;
                    z[aa] = 0;
                    y[ab] = 0;
                    ae = 7;
                    af = (8 - u);
                    // ad is the single-bit mask slot (0x80 first) with shift ae; ac is a u-bit
                    // slot with shift af, e.g. u of 4 gives 0xF0 and shift 4.
                    ad = (byte)(255 << ae);
                    ac = (byte)(255 << af);
                    for (q = 0; q < p; q++)
                    {
                        // Shifts the index into its slot and clips it, e.g. at 4 bits indices 3
                        // then 5 make the byte 0x35.
                        z[aa] = (byte)(z[aa] | ((x[2 * q] << af) & ac));
                        // Only the lowest bit of the alpha byte lands in the mask.
                        y[ab] = (byte)(y[ab] | ((x[2 * q + 1] << ae) & ad));
                        ad >>= 1;
                        ae--;
                        if (ad == 0)
                        {
                            // After eight pixels the mask cursor moves to the next byte's top bit.
                            ae = 7;
                            ab++;
                            ad = (byte)(255 << ae);
                            // The bound check stops the reset from writing past the row when the
                            // width exactly fills the last byte.
                            if (ab < v)
                            {
                                y[ab] = 0;
                            }
                        }
                        // The index slot moves right by u bits; once it runs out of the byte (two
                        // steps at 4 bits, one at 8) the next byte is started and zeroed.
                        ac >>= u;
                        af -= u;
                        if (ac == 0)
                        {
                            af = (8 - u);
                            ac = (byte)(255 << af);
                            aa++;
                            if (aa < w)
                            {
                                z[aa] = 0;
                            }
                        }
                    }
                }
                // Alternating seeks keep two write cursors in one stream, one in the XOR area and
                // one in the mask area.
                l.Seek((long)ag, Compression.Begin);
                l.WriteBytes(z);
                ag = (int)l.Position();
                l.Seek((long)ah, Compression.Begin);
                l.WriteBytes(y);
                ah = (int)l.Position();
            }
        }

        /// <summary>
        /// Writes the 6-byte file header, one 16-byte directory entry, a 40-byte bitmap header and
        /// the palette, leaving the stream at the first pixel row.
        /// </summary>
        private void WriteHeaders(ImGearRasterPage k, BinaryStream l, ConversionContext m, IcoImageState n, IcoLoadMode o)
        {
            l.ByteOrder(DrawMode.DrawNone);

            int p = m.Depths[0];
            int q = k.DIB.Width;
            int r = k.DIB.Height;
            ImGearRGBQuad[] s = m.Profile.Palette;
            // The first channel must be 1, 4 or 8 bits; RGBA passes because its first channel is 8
            // bits.
            switch (p)
            {
                case 1:
                case 4:
                case 8:
                    break;
                default:
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_IMAGE_DIMENSIONS, ResourceStrings.IcoInvalidBitDepthMessage());
                    break;
            }
            n.Reserved = 0;
            // The header type field takes the numeric mode value, 1 or 2.
            n.ImageType = (short)(int)o;
            n.ImageCount = 1;
            n.WriteHeader(l);
            // The entry is later written as one byte per field, which keeps only the low 8 bits,
            // so a width of 256 is stored as 0.
            n.DirectoryEntry.Width = (char)q;
            n.DirectoryEntry.Height = (char)r;
            // Palette length sets the colour count; a 256-entry palette is stored as 0 for the
            // same byte reason, but the full count still decides whether the palette is written.
            n.DirectoryEntry.ColorCount = (char)((s == null) ? 0 : s.Length);
            n.DirectoryEntry.Reserved = (char)0;
            n.DirectoryEntry.Planes = 0;
            n.DirectoryEntry.BitCount = 0;
            // Size covers header, palette, mask rows and XOR rows; e.g. 16x16 at 4 bits with 16
            // colours gives 40 + 64 + 64 + 128 = 296.
            n.DirectoryEntry.DataSize = (uint)(40 + 4 * n.DirectoryEntry.ColorCount + RowStride(q, 1) * r + RowStride(q, (m.Depths.Length == 4 ? 8 * m.Depths.Length : p)) * r);
            // 22 is the 6-byte file header plus the 16-byte entry, since exactly one image is
            // written.
            n.DirectoryEntry.DataOffset = 22U;
            n.WriteDirectoryEntry(l);
            // These two fields complete the 16-byte entry after the 8 bytes written by
            // WriteDirectoryEntry.
            l.WriteUInt32(n.DirectoryEntry.DataSize);
            l.WriteUInt32(n.DirectoryEntry.DataOffset);
            n.BitmapInfo.HeaderSize = 40;
            n.BitmapInfo.Width = q;
            // The height is doubled to cover both the XOR rows and the mask rows; the reading side
            // halves it again.
            n.BitmapInfo.Height = r * 2;
            n.BitmapInfo.Planes = 1;
            n.BitmapInfo.BitCount = (short)(m.Depths.Length == 4 ? 8 * m.Depths.Length : p);
            n.BitmapInfo.Compression = 0;
            n.BitmapInfo.SizeImage = 0;
            n.BitmapInfo.XPelsPerMeter = 0;
            n.BitmapInfo.YPelsPerMeter = 0;
            n.BitmapInfo.ClrUsed = 0;
            n.BitmapInfo.ClrImportant = 0;
            // Must run after the defaults above so metadata values replace them rather than being
            // reset.
            ApplyMetadata(n, (ImGearMetadataTree)k.Metadata.Child);
            n.WriteBitmapInfo(l);
            // Palette entries are written in blue, green, red, reserved order, four bytes each.
            if (n.DirectoryEntry.ColorCount > 0)
            {
                for (int t = 0; t < s.Length; t++)
                {
                    l.WriteByte(s[t].Blue);
                    l.WriteByte(s[t].Green);
                    l.WriteByte(s[t].Red);
                    l.WriteByte(s[t].Reserved);
                }
            }
        }

        /// <summary>
        /// Copies a whole ICO file from k to l, entry by entry, and rewrites the bitmap header of
        /// page n from metadata when that page carries a PAGE_METADATA subtree.
        /// </summary>
        public override void CopyPageMetadata(BinaryStream k, BinaryStream l, ImGearMetadataHead m, int n)
        {
            k.ByteOrder(DrawMode.DrawNone);
            l.ByteOrder(DrawMode.DrawNone);
            long o = k.Position();
            long p = l.Position();
            IcoFileHeader q = IcoFileHeader.ReadFileHeader(k);
            // A page index at or past the file's count stops the copy before anything is written.
            if (n >= q.Count)
            {
                ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT);
            }
            IcoFileHeader.WriteFileHeader(l, q);
            for (ushort r = 0; r < q.Count; r++)
            {
                // Offsets are relative to each stream's start position, so the copy keeps the
                // input's layout when either stream does not start at 0.
                k.Position(o + IcoFileHeader.GetFileHeaderSize() + r * IcoDirectoryEntry.GetEntrySize());
                l.Position(p + IcoFileHeader.GetFileHeaderSize() + r * IcoDirectoryEntry.GetEntrySize());
                IcoDirectoryEntry s = IcoDirectoryEntry.ReadEntry(k);
                IcoDirectoryEntry.WriteEntry(l, s);
                // Data is placed at the same offset in the output as in the input; entries are not
                // repacked.
                k.Position(s.DataOffset + o);
                l.Position(s.DataOffset + p);
                // HasBytes rejects sizes over int.MaxValue, so the int cast on the next read
                // cannot go negative.
                if (!HasBytes(k, s.DataSize))
                {
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidHeaderMessage());
                }
                byte[] t = k.ReadBytes((int)s.DataSize);
                // Only the chosen page's data is edited; every other page's bytes are copied
                // unchanged.
                if (n == r && m.Child is ImGearMetadataTree u)
                {
                    var v = u.Children.GetChildTreeByTag(ImGearICOTagIDs.PAGE_METADATA);
                    if (v != null)
                    {
                        BmpFormat.BitmapInfoHeader w;
                        // The header is decoded from the page's own bytes, the important-colour
                        // values are applied, and the result is written back through a stream
                        // built over the same buffer before the buffer is output.
                        using (BinaryStream x = BinaryStream.FromBytes(t))
                        {
                            w = BmpFormat.ReadDibHeader(x);
                        }
                        w = BmpFormat.ApplyImportantColors(w, v);
                        using (BinaryStream y = BinaryStream.FromBytes(t))
                        {
                            BmpFormat.WriteDibHeader(y, w);
                        }
                    }
                }
                l.WriteBytes(t);
            }
        }
        
        /// <summary>
        /// Builds the metadata tree for one loaded page: a root with tag 26, an ICO subtree with
        /// tag 2 holding type and count, and a BMP subtree with tag 1 mirroring the bitmap header.
        /// </summary>
        private void BuildMetadata(IcoImageState k)
        {
            k.SetMetadata(new ImGearMetadataTree(ImGearMetadataFormats.ICO, 26));

            ImGearMetadataTree l = new ImGearMetadataTree(ImGearMetadataFormats.ICO, 2);
            l.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, 3, k.ImageType, ImGearNativeDataTypes.UINT16));
            l.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, 4, k.ImageCount, ImGearNativeDataTypes.UINT16));

            // Leaves 106 to 109 in this subtree are the ones ApplyMetadata copies back when the
            // page is saved.
            ImGearMetadataTree m = new ImGearMetadataTree(ImGearMetadataFormats.ICO, 1);
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 100, k.BitmapInfo.HeaderSize, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 101, k.BitmapInfo.Width, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 102, k.BitmapInfo.Height, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 103, k.BitmapInfo.Planes, ImGearNativeDataTypes.UINT16));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 104, k.BitmapInfo.BitCount, ImGearNativeDataTypes.UINT16));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 105, k.BitmapInfo.Compression, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 106, k.BitmapInfo.XPelsPerMeter, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 107, k.BitmapInfo.YPelsPerMeter, ImGearNativeDataTypes.UINT32));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 108, k.BitmapInfo.ClrUsed, ImGearNativeDataTypes.UINT32, false));
            m.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.BMP, 109, k.BitmapInfo.ClrImportant, ImGearNativeDataTypes.UINT32, false));

            k.GetMetadata().Children.Add(l);
            k.GetMetadata().Children.Add(m);
        }



        /// <summary>
        /// Fills a page table of each entry's data offset; GetPageCount here builds the
        /// document-level metadata and returns nothing.
        /// </summary>
        public override PageIndex ReadDocumentHeader(BinaryStream k, bool l, LoadParameters m)
        {
            IcoPageReader n = new IcoPageReader();
            n.ReadPageTable(k);
            n.GetPageCount();
            return n;
        }

        /// <summary>
        /// Reads everything needed to decode page l: header, its directory entry, the bitmap header
        /// and the palette, leaving the stream just past the palette.
        /// </summary>
        public override ImageDataBase ReadHeader(BinaryStream k, int l, bool m, LoadParameters n)
        {
            k.Seek(0, Compression.Begin);
            k.ByteOrder(DrawMode.DrawNone);
            IcoImageState o = new IcoImageState();
            o.ReadHeader(k);
            if (l < o.ImageCount)
            {
                _ = k.Position();
                // After the 6-byte header the stream sits at the first entry, so a relative seek
                // of l times 16 reaches entry l, e.g. page 2 lands at offset 38.
                long p = l * 16;
                k.Seek(p, Compression.Current);
                o.ReadDirectoryEntry(k);
                // ReadDirectoryEntry covers only the first 8 bytes, so size and offset are read
                // here.
                o.DirectoryEntry.DataSize = (uint)k.ReadInt32();
                o.DirectoryEntry.DataOffset = (uint)k.ReadInt32();
                k.Seek(o.DirectoryEntry.DataOffset, Compression.Begin);
                o.ReadBitmapInfo(k);
                // Metadata is built from the header as read; the fix-ups below change only the
                // entry's colour count and the palette.
                if (m)
                {
                    BuildMetadata(o);
                }
                // A colour count of 4 is accepted only for 4-bit images and then treated as a full
                // 16-entry palette; with any other depth it is a header error.
                if (o.DirectoryEntry.ColorCount == 4)
                {
                    if (o.BitmapInfo.BitCount == 4)
                    {
                        o.DirectoryEntry.ColorCount = (char)16;
                    }
                    else
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.IcoInvalidColorCountMessage());
                    }
                }
                // A count of 0 takes the palette size from the bitmap header instead.
                if (o.DirectoryEntry.ColorCount == 0)
                {
                    if (o.BitmapInfo.BitCount <= 8 || o.BitmapInfo.ClrUsed > 0)
                    {
                        int q;
                        // ClrUsed is used only within 1 to 256; zero, negative or larger values
                        // fall back to the level count for the bit depth.
                        if (o.BitmapInfo.ClrUsed > 0 && o.BitmapInfo.ClrUsed <= 256)
                        {
                            q = o.BitmapInfo.ClrUsed;
                        }
                        else
                        {
                            q = PaletteHelper.LevelCount((int)o.BitmapInfo.BitCount);
                        }
                        // Each palette entry is 4 bytes, so the check rejects a palette that would
                        // run past the end of the stream.
                        if (!HasBytes(k, 4L * q))
                        {
                            ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidHeaderMessage());
                        }
                        o.SetPalette(new ImGearRGBQuad[q]);
                        for (int s = 0; s < q; s++)
                        {
                            o.GetPalette()[s].Blue = k.ReadByte();
                            o.GetPalette()[s].Green = k.ReadByte();
                            o.GetPalette()[s].Red = k.ReadByte();
                            o.GetPalette()[s].Reserved = k.ReadByte();
                        }
                        // One-bit images always end with exactly two entries; Array.Resize drops
                        // extras or pads with zeroed ones.
                        if (o.BitmapInfo.BitCount == 1)
                        {
                            ImGearRGBQuad[] r = o.GetPalette();
                            Array.Resize(ref r, 2);
                            o.SetPalette(r);
                            // Two entries with equal colour would make every pixel look the same,
                            // so they are replaced with black and white.
                            if (o.GetPalette()[0].Red == o.GetPalette()[1].Red &&
                                 o.GetPalette()[0].Green == o.GetPalette()[1].Green &&
                                   o.GetPalette()[0].Blue == o.GetPalette()[1].Blue)
                            {
                                o.GetPalette()[0].Red = (o.GetPalette()[0].Green = (o.GetPalette()[0].Blue = 0));
                                o.GetPalette()[1].Red = (o.GetPalette()[1].Green = (o.GetPalette()[1].Blue = 255));
                            }
                        }
                        // Compression 3 supplies three mask words after the palette; this branch
                        // is reached for 16-bit images only when ClrUsed is positive.
                        if (o.BitmapInfo.BitCount == 16 && o.BitmapInfo.Compression == 3)
                        {
                            o.RedMask = (uint)k.ReadInt32();
                            o.GreenMask = (uint)k.ReadInt32();
                            o.BlueMask = (uint)k.ReadInt32();
                            // Overlapping masks are replaced with 0xF800, 0x07E0 and 0x001F, five
                            // red, six green and five blue bits.
                            if (((o.RedMask & o.GreenMask) != 0U) || ((o.RedMask & o.BlueMask) != 0U) ||
                                 ((o.GreenMask & o.BlueMask) != 0U))
                            {
                                o.RedMask = 63488U;
                                o.GreenMask = 2016U;
                                o.BlueMask = 31U;
                            }
                        }
                    }
                }
                else if (o.BitmapInfo.BitCount <= 8)
                {
                    // A nonzero entry count sizes the palette directly for images of 8 bits or
                    // fewer; deeper images with a nonzero count read no palette.
                    o.SetPalette(new ImGearRGBQuad[o.DirectoryEntry.ColorCount]);
                    for (int t = 0; t < o.DirectoryEntry.ColorCount; t++)
                    {
                        o.GetPalette()[t].Blue = k.ReadByte();
                        o.GetPalette()[t].Green = k.ReadByte();
                        o.GetPalette()[t].Red = k.ReadByte();
                        o.GetPalette()[t].Reserved = k.ReadByte();
                    }
                }
                // An entry byte holds at most 255, so larger sizes come from the bitmap header,
                // whose height includes the mask rows and is halved.
                int u = o.BitmapInfo.Width > 255 ? o.BitmapInfo.Width : o.DirectoryEntry.Width;
                int v = o.BitmapInfo.Height / 2 > 255 ? o.BitmapInfo.Height / 2 : o.DirectoryEntry.Height;
                if (u > 255 || v > 255)
                {
                    // Bytes needed for all XOR and mask rows, e.g. 300x300 at 32 bits gives (1200
                    // + 40) x 300 = 372000; only images over 255 are checked.
                    long w = ((u * (long)o.BitmapInfo.BitCount + 31) / 32 * 4 + (u + 31L) / 32 * 4) * v;
                    if (!HasBytes(k, w))
                    {
                        ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidHeaderMessage());
                    }
                }
            }
            else
            {
                // Any l at or beyond the count ends here with PAGE_NOT_PRESENT.
                ImGearException.ThrowError(ImGearErrorCodes.PAGE_NOT_PRESENT, ResourceStrings.IcoPageNotPresentMessage());
            }
            return o;
        }



        /// <summary>
        /// Accepts the entry when its width and height bytes are both nonzero; otherwise checks the
        /// bitmap header at the entry's data offset, which must show positive width and height.
        /// </summary>
        private bool ValidateDimensions(BinaryStream k, IcoImageState l)
        {
            bool m = ((l.DirectoryEntry.Height > '\0') && (l.DirectoryEntry.Width > '\0'));
            if (!m)
            {
                k.ByteOrder(DrawMode.DrawNone);
                // Reads the entry's last 8 bytes, so it must be called straight after
                // ReadDirectoryEntry; this path also moves the stream to the data offset.
                l.DirectoryEntry.DataSize = (uint)k.ReadInt32();
                l.DirectoryEntry.DataOffset = (uint)k.ReadInt32();
                k.Seek(l.DirectoryEntry.DataOffset, Compression.Begin);
                l.BitmapInfo.HeaderSize = k.ReadInt32();
                l.BitmapInfo.Width = k.ReadInt32();
                l.BitmapInfo.Height = k.ReadInt32();
                m = (l.BitmapInfo.Width > 0) && (l.BitmapInfo.Height > 0);
            }
            return m;
        }

        /// <summary>
        /// Checks the header and first directory entry against l's type value; it needs 16 bytes
        /// and rewinds first.
        /// </summary>
        public bool ProbeSignature(BinaryStream k, IcoLoadMode l)
        {
            bool m = false;
            k.ByteOrder(DrawMode.DrawNone);
            k.Seek(0, Compression.Begin);
            if (k.HasAtLeast(16))
            {
                IcoImageState n = new IcoImageState();
                n.ReadHeader(k);
                n.ReadDirectoryEntry(k);
            
                // The && chain means ValidateDimensions runs only after the reserved, type and
                // count checks pass.
                if ((n.Reserved == 0) && (n.ImageType == (short)(int)l) && (n.ImageCount > 0) && ValidateDimensions(k, n))
                {
                    // Accepted colour counts are 0, 2, 4, 8, 16 and 255; 0 also covers the
                    // 256-colour palettes WriteHeaders stores.
                    if (((n.DirectoryEntry.ColorCount == 0) || (n.DirectoryEntry.ColorCount == 2) || (n.DirectoryEntry.ColorCount == 8) || (n.DirectoryEntry.ColorCount == 4) || (n.DirectoryEntry.ColorCount == 16)) ||
                        (n.DirectoryEntry.ColorCount == 255))
                    {
                        if (n.DirectoryEntry.Reserved == 0)
                        {
                            m = true;
                        }
                    }
                }
            }

            return m;
        }

        /// <summary>
        /// Detection uses the Standard type value, so a file whose type field holds the Extended
        /// value is not recognised here.
        /// </summary>
        public override bool IsFormat(BinaryStream k)
        {
            return ProbeSignature(k, IcoLoadMode.Standard);
        }
        /// <summary>
        /// Rounds a row's bit length up to a multiple of 32 and converts to bytes, e.g. width 10 at
        /// 4 bits: 71 &amp; -32 = 64 bits, 8 bytes.
        /// </summary>
        private static int RowStride(int k, int l)
        {
            return (k * l + 31 & -32) >> 3;
        }

        /// <summary>
        /// Returns false for negative sizes or sizes too large for an int without touching the
        /// stream.
        /// </summary>
        private static bool HasBytes(BinaryStream k, long l)
        {
            return l >= 0 && l <= int.MaxValue && k.HasAtLeast((int)l);
        }

        /// <summary>
        /// Moves the two bit cursors ApplyHeader uses: the mask cursor (l, m, n) one bit and the
        /// index cursor (o, p, q) k bits, each jumping to the next byte's top bits when its slot
        /// empties.
        /// </summary>
        private void AdvanceMasks(int k, ref byte l, ref int m, ref int n, ref byte o, ref int p, ref int q)
        {
            l = (byte)(l >> 1);
            m--;
            if (l == 0)
            {
                m = 7;
                n++;
                l = (byte)(255 << m);
            }
            o = (byte)(o >> k);
            p -= k;
            if (o == 0)
            {
                p = 8 - k;
                o = (byte)(255 << p);
                q++;
            }
        }
        
        /// <summary>
        /// Decodes the XOR and mask rows at the stream's current position into the page's DIB,
        /// using RGBA when the depth is over 8 bits or extended mode is on, and index-plus-mask
        /// otherwise.
        /// </summary>
        public override void ApplyHeader(ImGearRasterPage k, BinaryStream l, ImageDataBase m)
        {
            IcoImageState n = (IcoImageState)m;
            ImGearDIB o = k.DIB; 
            int p = o.Height; 
            int q = o.Width; 
            int r, s; 
            int t = o.ChannelCount; 
            int u = n.BitmapInfo.BitCount; 
            int v, w; 
            // Bytes per file pixel on the 24- and 32-bit paths: the DIB has four channels, but
            // 24-bit files store only three.
            int x = (n.BitmapInfo.BitCount == 24 ? t - 1 : t); 
            IcoSaveOptions y = (IcoSaveOptions)CreateLoadState(); 
            v = RowStride(q, 1); 
            w = RowStride(q, u);
            ImGearArrayRef z;
            byte[] aa;
            byte[] ab = new byte[v];
            byte[] ac = new byte[w];
            // The current position is taken as the first XOR row; mask rows start after all of
            // them, e.g. 16 rows of 8 bytes put them 128 bytes later.
            int ad = (int)l.Position();
            int ae = ad + w * p;
            // 16-bit pixels are split by the bit-field masks, or by 5 bits a colour when the file gives none
            uint redMask = n.RedMask != 0U ? n.RedMask : 0x7C00U, greenMask = n.GreenMask != 0U ? n.GreenMask : 0x03E0U, blueMask = n.BlueMask != 0U ? n.BlueMask : 0x001FU;
            // File rows are bottom-up, so the first row read fills the DIB's last row.
            for (r = p - 1; r >= 0; r--)
            {
                // Both bit cursors restart at the top of byte 0 for each row because rows are
                // padded to 4 bytes.
                int af = 7;
                byte ag = (byte)(255 << af);
                int ah = 0;
                int ai = 0;
                int aj = 8 - u;
                byte ak = (byte)(255 << aj);
                z = o.GetRaster(r);
                aa = (byte[])z.Content;
                // Reads alternate between the XOR area and the mask area, each remembering where
                // its next row begins.
                l.Seek((long)ad, Compression.Begin);
                ac = l.ReadBytes(w);
                ad = (int)l.Position();
                l.Seek((long)ae, Compression.Begin);
                ab = l.ReadBytes(v);
                ae = (int)l.Position();
                if (u > 8 || y.ExtendedMode)
                {
                    for (s = 0; s < q; s++)
                    {
                        // 32-bit pixels swap blue and red and keep the file's alpha; the mask is
                        // read but not used.
                        if ((n.BitmapInfo.BitCount > 24))
                        {
                            aa[z.Offset + s * t] = ac[s * x + 2];
                            aa[z.Offset + s * t + 1] = ac[s * x + 1];
                            aa[z.Offset + s * t + 2] = ac[s * x];
                            aa[z.Offset + s * t + 3] = ac[s * x + 3];
                        }
                        else
                        {
                            if ((n.BitmapInfo.BitCount == 24))
                            {
                                aa[z.Offset + s * t] = ac[s * x + 2];
                                aa[z.Offset + s * t + 1] = ac[s * x + 1];
                                aa[z.Offset + s * t + 2] = ac[s * x];
                                // The mask bit gives a 1-bit alpha: mask 0 becomes 1 and mask 1
                                // becomes 0, matching the 1-bit alpha channel CreatePage sets for
                                // 24-bit.
                                aa[z.Offset + s * t + 3] = (byte)(1 - ((ab[ah] & ag) >> af));
                            }
                            else if (n.BitmapInfo.BitCount == 16)
                            {
                                // Pixels are little-endian words, e.g. bytes 0xFF, 0x7F give
                                // 0x7FFF.
                                uint word = (uint)(ac[s * 2] | (ac[s * 2 + 1] << 8));
                                // Scales each masked field to 0..255, e.g. red bits 0x4000 under
                                // mask 0x7C00 give 16384 x 255 / 31744 = 131.
                                aa[z.Offset + s * t] = (byte)((word & redMask) * 255U / redMask);
                                aa[z.Offset + s * t + 1] = (byte)((word & greenMask) * 255U / greenMask);
                                aa[z.Offset + s * t + 2] = (byte)((word & blueMask) * 255U / blueMask);
                                aa[z.Offset + s * t + 3] = (byte)(255 - (((ab[ah] & ag) >> af) * 255));
                            }
                            else
                            {
                                // Extended mode with an indexed file expands each index through
                                // the DIB palette; alpha is 255 unless the mask bit is set.
                                aa[z.Offset + s * t] = k.DIB.Palette[(byte)((ac[ai] & ak) >> aj)].Red;
                                aa[z.Offset + s * t + 1] = k.DIB.Palette[(byte)((ac[ai] & ak) >> aj)].Green;
                                aa[z.Offset + s * t + 2] = k.DIB.Palette[(byte)((ac[ai] & ak) >> aj)].Blue;
                                aa[z.Offset + s * t + 3] = (byte)(255 - (((ab[ah] & ag) >> af) * 255));
                            }
                            // The 24- and 16-bit branches also step the index cursor, but only the
                            // mask cursor's bits matter to them.
                            AdvanceMasks(u, ref ag, ref af, ref ah, ref ak, ref aj, ref ai);
                        }
                    }
                }
                else
                {
                    // Index-plus-mask layout, two bytes per pixel: the raw index, then the raw
                    // mask bit; the same layout WritePixelData packs from.
                    for (s = 0; s < q; s++)
                    {
                        aa[z.Offset + 2 * s] = (byte)((ac[ai] & ak) >> aj);
                        aa[z.Offset + 2 * s + 1] = (byte)((ab[ah] & ag) >> af);
                        AdvanceMasks(u, ref ag, ref af, ref ah, ref ak, ref aj, ref ai);    
                    }
                }
            }
        }

        /// <summary>
        /// Builds an empty raster page whose size and channel layout come from the state ReadHeader
        /// filled.
        /// </summary>
        public override ImGearRasterPage CreatePage(ImageDataBase k)
        {
            IcoImageState l = (IcoImageState)k;
            // Resolution is set as 0/1 per meter in both directions.
            ImGearResolution m = default(ImGearResolution);
            m.XDenominator = (m.YDenominator = 1);
            m.XNumerator = (m.YNumerator = 0);
            m.Units = ImGearResolutionUnits.METERS;
            ImGearColorSpaceIDs n; 
            int[] o; 
            int p = l.DirectoryEntry.Width; 
            int q = l.DirectoryEntry.Height;
            // Entry bytes give the size unless the bitmap header shows more than 255, e.g. an
            // entry of 0 with header width 256 yields 256.
            if (l.BitmapInfo.Width > 255)
            {
                p = l.BitmapInfo.Width;
            }
            if (l.BitmapInfo.Height / 2 > 255)
            {
                q = l.BitmapInfo.Height / 2;
            }
            IcoSaveOptions r = (IcoSaveOptions)CreateLoadState();
            // RGBA at 8 bits a channel for depths over 8 or in extended mode; 24-bit files get a
            // 1-bit alpha to hold the mask.
            if (l.BitmapInfo.BitCount > 8 || r.ExtendedMode)
            {
                o = new int[]
                    {
                        8, 8, 8, 8
                    };
                if (l.BitmapInfo.BitCount == 24)
                {
                    o[3] = 1;
                }
                n = ImGearColorSpaceIDs.RGBA;
            }
            else
            {
                // Two channels both sized to the file depth, set through the aliases v and x, e.g.
                // 4-bit gives {4, 4}.
                o = new int[2];
                int[] v = o;
                int w = 0;
                int[] x = o;
                int y = 1;
                short z = (short)l.BitmapInfo.BitCount;
                short s = z;
                x[y] = z;
                v[w] = s;
                n = ImGearColorSpaceIDs.IA; 
            }
            // The page carries the state's metadata tree as its metadata child.
            return new ImGearRasterPage(p, q, new ImGearColorSpace(n), o, false)
                {
                    DIB                 = { ImageResolution = m }, 
                    Metadata            = { Child = l.GetMetadata()} 
                }; 
        }

        /// <summary>
        /// Per-page load and save state: the 6-byte header, one directory entry, the bitmap header
        /// and the 16-bit colour masks.
        /// </summary>
        internal class IcoImageState : ImageDataBase
        {
            public short Reserved;

             public short ImageType;

            public short ImageCount;

            public IcoEntryRecord DirectoryEntry;

            public BmpFormat.BitmapInfoHeader BitmapInfo;

            public uint RedMask;

            public uint GreenMask;

            public uint BlueMask;

            /// <summary>
            /// A count of 0 stays in place when no header is read, which GetPageCount relies on.
            /// </summary>
            public IcoImageState()
            {
                ImageCount = 0;
            }

            /// <summary>
            /// Three 16-bit fields, 6 bytes; the stream is left at the first directory entry.
            /// </summary>
            public void ReadHeader(BinaryStream k)
            {
                Reserved = k.ReadInt16();
                ImageType = k.ReadInt16();
                ImageCount = k.ReadInt16();
            }

            public void WriteHeader(BinaryStream k)
            {
                k.WriteInt16(Reserved);
                k.WriteInt16(ImageType);
                k.WriteInt16(ImageCount);
            }

            /// <summary>
            /// Reads only the first 8 bytes of a 16-byte entry; callers read DataSize and
            /// DataOffset themselves.
            /// </summary>
            public void ReadDirectoryEntry(BinaryStream k)
            {
                DirectoryEntry.Width = (char)k.ReadByte();
                DirectoryEntry.Height = (char)k.ReadByte();
                DirectoryEntry.ColorCount = (char)k.ReadByte();
                DirectoryEntry.Reserved = (char)k.ReadByte();
                DirectoryEntry.Planes = k.ReadInt16();
                DirectoryEntry.BitCount = k.ReadInt16();
            }

            public void WriteDirectoryEntry(BinaryStream k)
            {
                k.WriteByte((byte)DirectoryEntry.Width);
                k.WriteByte((byte)DirectoryEntry.Height);
                k.WriteByte((byte)DirectoryEntry.ColorCount);
                k.WriteByte((byte)DirectoryEntry.Reserved);
                k.WriteInt16(DirectoryEntry.Planes);
                k.WriteInt16(DirectoryEntry.BitCount);
            }

            public void ReadBitmapInfo(BinaryStream k)
            {
                // Reads all 40 bytes; a stream that ends early becomes an
                // INVALID_HEADER_FOR_FORMAT error instead of EndOfStreamException.
                try
                {
                    BitmapInfo.HeaderSize = k.ReadInt32();
                    BitmapInfo.Width = k.ReadInt32();
                    BitmapInfo.Height = k.ReadInt32();
                    BitmapInfo.Planes = k.ReadInt16();
                    BitmapInfo.BitCount = k.ReadInt16();
                    BitmapInfo.Compression = k.ReadInt32();
                    BitmapInfo.SizeImage = k.ReadInt32();
                    BitmapInfo.XPelsPerMeter = k.ReadInt32();
                    BitmapInfo.YPelsPerMeter = k.ReadInt32();
                    BitmapInfo.ClrUsed = k.ReadInt32();
                    BitmapInfo.ClrImportant = k.ReadInt32();
                }
                catch (EndOfStreamException)
                {   
                    ImGearException.ThrowError(ImGearErrorCodes.INVALID_HEADER_FOR_FORMAT, ResourceStrings.InvalidHeaderMessage());
                }
            }

            public void WriteBitmapInfo(BinaryStream k)
            {
                k.WriteInt32(BitmapInfo.HeaderSize);
                k.WriteInt32(BitmapInfo.Width);
                k.WriteInt32(BitmapInfo.Height);
                k.WriteInt16(BitmapInfo.Planes);
                k.WriteInt16(BitmapInfo.BitCount);
                k.WriteInt32(BitmapInfo.Compression);
                k.WriteInt32(BitmapInfo.SizeImage);
                k.WriteInt32(BitmapInfo.XPelsPerMeter);
                k.WriteInt32(BitmapInfo.YPelsPerMeter);
                k.WriteInt32(BitmapInfo.ClrUsed);
                k.WriteInt32(BitmapInfo.ClrImportant);
            }
            
            /// <summary>
            /// ICO pixel data is always reported as uncompressed.
            /// </summary>
            public override ImGearCompressions Compression
            {
                get { return ImGearCompressions.NONE; }
            }
        }

        /// <summary>
        /// Load state returned by CreateLoadState; ExtendedMode mirrors the registered control
        /// parameter.
        /// </summary>
        public class IcoSaveOptions : LoadParameters
        {
            public bool ExtendedMode;
        }

        /// <summary>
        /// Unsigned 6-byte file header used by CopyPageMetadata to copy headers byte for byte.
        /// </summary>
        private class IcoFileHeader
        {
            public ushort Reserved;

            public ushort Type;

            public ushort Count;

            public static IcoFileHeader ReadFileHeader(BinaryStream k)
            {
                return new IcoFileHeader() { Reserved = (ushort)k.ReadInt16(), Type = (ushort)k.ReadInt16(), Count = (ushort)k.ReadInt16() };
            }
            
            public static void WriteFileHeader(BinaryStream k, IcoFileHeader l)
            {
                k.WriteUInt16(l.Reserved);
                k.WriteUInt16(l.Type);
                k.WriteUInt16(l.Count);
            }

            public static int GetFileHeaderSize()
            {
                return 6;
            }
        }

        /// <summary>
        /// Complete 16-byte directory entry as unsigned fields, read and written whole, so entries
        /// copy without loss.
        /// </summary>
        internal class IcoDirectoryEntry
        {
            public byte Width;

            public byte Height;

            public byte ColorCount;

            public byte Reserved;

            public ushort Planes;

            public ushort BitCount;

            public uint DataSize;

            public uint DataOffset;

            public static IcoDirectoryEntry ReadEntry(BinaryStream k)
            {
                IcoDirectoryEntry l = new IcoDirectoryEntry();
                l.Width = k.ReadByte();
                l.Height = k.ReadByte();
                l.ColorCount = k.ReadByte();
                l.Reserved = k.ReadByte();
                l.Planes = (ushort)k.ReadInt16();
                l.BitCount = (ushort)k.ReadInt16();
                l.DataSize = (uint)k.ReadInt32();
                l.DataOffset = (uint)k.ReadInt32();
                return l;
            }
            
            
            public static void WriteEntry(BinaryStream k, IcoDirectoryEntry l)
            {
                k.WriteByte(l.Width);
                k.WriteByte(l.Height);
                k.WriteByte(l.ColorCount);
                k.WriteByte(l.Reserved);
                k.WriteUInt16(l.Planes);
                k.WriteUInt16(l.BitCount);
                k.WriteUInt32(l.DataSize);
                k.WriteUInt32(l.DataOffset);
            }

            public static int GetEntrySize()
            {
                return 16;
            }
        }

        /// <summary>
        /// Page table for a document: one data offset for each directory entry, plus document-level
        /// metadata.
        /// </summary>
        public class IcoPageReader : PageIndex
        {
            private IcoImageState state;
            public IcoPageReader()
            {
                state = new IcoImageState();
            }

            /// <summary>
            /// Entry l is found by absolute seek to 6 + l x 16, so entries are read in order
            /// whatever the stream position was.
            /// </summary>
            public void ReadPageTable(BinaryStream k)
            {
                k.Seek(0, Compression.Begin);
                k.ByteOrder(DrawMode.DrawNone);
                state.ReadHeader(k);
                // A count read as negative gives an empty table and the loop below runs zero
                // times.
                pageOffsets = new int[Math.Max(0, (int)state.ImageCount)];
                for (int l = 0; l < state.ImageCount; l++)
                {
                    long m = IcoFileHeader.GetFileHeaderSize() + l * 16;
                    k.Seek(m, Compression.Begin);
                    state.ReadDirectoryEntry(k);
                    state.DirectoryEntry.DataSize = (uint)k.ReadInt32();
                    state.DirectoryEntry.DataOffset = (uint)k.ReadInt32();
                    pageOffsets[l] = (int)state.DirectoryEntry.DataOffset;
                }
            }

            /// <summary>
            /// Hides the base member; builds a root tree with tag 26 holding a tag-2 subtree of
            /// type and count, the same shape BuildMetadata uses, and needs ReadPageTable to have
            /// run first.
            /// </summary>
            public new void GetPageCount()
            {
                SetPageMetadata(new ImGearMetadataTree(ImGearMetadataFormats.ICO, 26));
                ImGearMetadataTree k = new ImGearMetadataTree(ImGearMetadataFormats.ICO, 2);
                k.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, 3, state.ImageType, ImGearNativeDataTypes.UINT16));
                k.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.ICO, 4, state.ImageCount, ImGearNativeDataTypes.UINT16));
                GetPageMetadata().Children.Add(k);
            }

            /// <summary>
            /// Does nothing; no state needs releasing.
            /// </summary>
            public void Finish(BinaryStream k)
            {
            }
        }

        /// <summary>
        /// Numeric value written into and checked against the header's type field.
        /// </summary>
        public enum IcoLoadMode
        {
            Standard = 1,

            Extended = 2

        }

        /// <summary>
        /// Directory entry kept by IcoImageState; char fields hold the byte values, and wider
        /// values lose their high bits when WriteDirectoryEntry writes them as bytes.
        /// </summary>
        internal struct IcoEntryRecord
        {
            public char Width;

            public char Height;

            public char ColorCount;

            public char Reserved;

            public short Planes;

            public short BitCount;

            public uint DataSize;

            public uint DataOffset;
        }



    }
}

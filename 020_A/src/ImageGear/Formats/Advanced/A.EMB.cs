/*
 * Reads and writes a single-page, uncompressed CMYK raster format with 8 bits per channel. CanLoad
 * recognises a file by a text marker in its first 80 bytes and two bytes at offset 80.
 * ReadPageHeader parses the fields at offsets 80 and 1024, CreateLoadPage sizes the page from
 * them, and RenderPixels decodes the planar, inverted sample data that starts at offset 2048.
 * Saving runs CreateHeader and then SavePage on the same stream, so pixel writing continues where
 * the header left off. The header's ySize is used as the column count and xSize as the row count
 * throughout.
 */
using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Formats.Advanced
{
    /// <summary>
    /// EMB format filter.
    /// </summary>
    class EMB : LY
    {
        /// <summary>
        /// The three size constants below are used as absolute stream offsets: class fields start
        /// at 80, the size block at 1024 and pixel data at 2048.
        /// </summary>
        const String szIMBOptData = "IMBOptData";
        const String szIMBExpData = "IMBExpData";
        const String szClass      = "ImageMaster Bitmap";
        const int HEADER_SIZE     = 80;
        const int OPTDATA_SIZE    = 1024;
        const int COMPDATA_SIZE   = 2048;

        // Constructor, assigning the format members.
        public EMB()
        {
            FMT();
        }

        // Returns saver for the specified compression.
        public override XY CreateSaverForCompression(ImGearRasterPage page, BY data, ImGearCompressions compression, ImGearSaveOptions Options, bool newSave)
        {
            // EMB is only saved without compression.
            if ((compression != ImGearCompressions.UNKNOWN) && 
                (compression != ImGearCompressions.NONE))
                return null;

            // Image is saved as a four-channel 8-bit CMYK image.
            ArrayList lutList = new ArrayList();
            // A single LUT element asks the saver to hand out CMYK lines with 8 bits per channel,
            // which is the layout SavePage expects: four bytes per pixel.
            lutList.Add(new ImGearLUTListElem(
                    ImGearColorSpaceIDs.CMYK, 8, 0, null));

            // Reached only for UNKNOWN or NONE compression; every other value returned null above.
            return SaverFactory.CreateSaver(page, lutList, Options, newSave);
        }

        // Fills up the format members.
        void FMT()
        {
            Format              = ImGearFormats.EMB;
            format_name = szIMBOptData;
            defexts = szIMBExpData;
            defclass = szClass;
        }

        // Checks whether the file stream contains an EMB file.
        public override Boolean CanLoad(FileReader stream)
        {
            // Files shorter than 80 bytes are rejected before anything is read.
            if (!stream.CheckAvailableBuffer(HEADER_SIZE))
                return false;

            stream.Position = 0;

            byte[] hdr = stream.ReadByte(HEADER_SIZE);

            // The marker match ignores case because both sides are lowercased, and it may appear
            // anywhere in the first 80 bytes.
            String s = EmbHelper.GetString(hdr).ToLower();
            if (s.IndexOf(szIMBOptData.ToLower()) >= 0)
            {
                // The two bytes at offset 80 must be 'C' then 'T'; these are the same bytes
                // ReadPageHeader later reads as bclass.
                stream.Seek(HEADER_SIZE, SeekOrigin.Begin);
                hdr = stream.ReadByte(2);
                if((hdr[0] == (byte)'C') && (hdr[1] == (byte)'T'))
                    return true;
            }
	        return false;
        }

        // Loads an EMB image and prepares ImGearRasterPage for decompression.
        public override ImGearRasterPage CreateLoadPage(IY iy)
        {
            ImGearColorSpace colorSpace;
            int[] sigBits;

            sigBits = new int[]{8, 8, 8, 8};
            colorSpace = new ImGearColorSpace(ImGearColorSpaceIDs.CMYK);
            EmbHeader cmb = (EmbHeader)iy;
            // ySize is passed first and xSize second, matching RenderPixels, where ySize is the
            // column count and xSize the row count.
            ImGearRasterPage page = new ImGearRasterPage(
                cmb.sizes.ySize, cmb.sizes.xSize, 
                colorSpace, sigBits, 
                false);
            return page;
        }

        // Returns the total number of pages.
        public override int GetPageCount(FileReader stream, BY Options)
        {
            // Always one page, whatever the stream holds.
            return 1;
        }

        // Writes the header for the specified image.
        void CreateHeader(ImGearRasterPage page, FileReader stream, int pageNo, EmbData mine)
        {
            EmbHeader cmb = new EmbHeader();

            // Setting default export filename
            if (stream is StreamFileReader)
            {
                // The export name comes from a FileStream's path only; any other stream, or a path
                // with no backslash, falls through to a single NUL byte.
                System.IO.FileStream fs = ((StreamFileReader)stream).Stream as System.IO.FileStream;
                if (fs != null)
                {
                    string s = fs.Name;
                    int pos = s.LastIndexOf('\\');
                    if (pos >= 0)
                        cmb.xname = EmbHelper.GetBytes(s.Remove(0, pos + 1));
                }
            }
            if (cmb.xname == null)
            {
                cmb.xname = EmbHelper.GetBytes("\0");
            }

            // Constant data
            cmb.bclass = EmbHelper.BitmapClass.Bitmap;
            cmb.class_tid = 0;
            cmb.sizes.pages = 1;
            cmb.sizes.planes = 4;
            // bits is a plane-presence mask stored byte-swapped; ReadPageHeader swaps it back, so
            // 15 marks planes 0 to 3 as present.
            cmb.sizes.bits = EmbHelper.SwapBytes(15);
            cmb.sizes.xppm = 0.0;
            cmb.sizes.yppm = 0.0;

            // Height goes into xSize and Width into ySize, the same swap the reader undoes.
            cmb.sizes.xSize = page.DIB.Height;
            cmb.sizes.ySize = page.DIB.Width;
            cmb.sizes.flags = 0;

            // Writing to file
            stream.Position = 0;
            stream.WriteByte(cmb.xname);

            stream.Seek(HEADER_SIZE, SeekOrigin.Begin);
            stream.WriteByte((short)cmb.bclass);
            EmbHelper.WriteInt32(stream, cmb.class_tid);

            stream.Seek(OPTDATA_SIZE, SeekOrigin.Begin);
            stream.WriteByte(cmb.sizes.pages);
            stream.WriteByte(cmb.sizes.planes);
            stream.WriteByte((short)cmb.sizes.bits);
            EmbHelper.WriteDouble(stream, cmb.sizes.xppm);
            EmbHelper.WriteDouble(stream, cmb.sizes.yppm);
            EmbHelper.WriteInt32(stream, cmb.sizes.xSize);
            EmbHelper.WriteInt32(stream, cmb.sizes.ySize);
            stream.WriteByte(cmb.sizes.flags);

            // Leaves the stream at offset 2048 so SavePage writes pixel rows exactly where
            // RenderPixels starts reading.
            stream.Seek(COMPDATA_SIZE, SeekOrigin.Begin);
            // Setting created header
            mine.cmb = cmb;
        }

        // Saves the specified page.
        void SavePage(ImGearRasterPage page, FileReader stream, EmbData data, XY saver)
        {
	        int x, y;
	        int width = page.DIB.Width;
	        int height = page.DIB.Height;
	        int newWidth = width;
	        // Each plane row is padded to an even byte count. For example, width 3 gives newWidth
	        // 4 and a 16-byte DataLine with plane offsets 0, 4, 8 and 12.
	        if (newWidth % 2 != 0)
		        newWidth++;
	        int newWidth2 = newWidth + newWidth;
	        int newWidth3 = newWidth2 + newWidth;
	        // The buffer is reused for every row, and padding bytes are never written, so they
	        // stay zero.
	        byte[] DataLine = new byte[newWidth * 4];

	        for (y = 0; y < height; y++) {
                ImGearArrayRef ar = saver.GetLine.Invoke(page.DIB, y, saver);
                byte[] bar = (byte[])ar.Content;
                int bar_pos = ar.Offset;
                
		        // Each interleaved CMYK pixel is split into four planes, and every sample is
		        // inverted as 255 minus its value. The reader applies the same inversion, so a
		        // round trip restores the values.
		        for (x = 0; x < width; x++) {
			        DataLine[x] = (byte)(255-bar[bar_pos ++]);
			        DataLine[x+newWidth] = (byte)(255-bar[bar_pos ++]);
			        DataLine[x+newWidth2] = (byte)(255-bar[bar_pos ++]);
			        DataLine[x+newWidth3] = (byte)(255-bar[bar_pos ++]);
                }
                stream.WriteByte(DataLine);
	        }
        }

        // Implements overriden method of the base class.
        public override void SaveSinglePageInternal(ImGearRasterPage page, FileReader stream, int PageN, ImGearCompressions compression, ImGearSavingModes mode, ImGearSaveOptions Options, BY data)
        {
            EmbData mine = (EmbData)data;
    		// UNKNOWN is treated as NONE, so the base saver lookup below gets a concrete
    		// compression.
    		if (compression == ImGearCompressions.UNKNOWN)
		        compression = ImGearCompressions.NONE;
            // Instantiating saver
            using (XY saver = base.CreateSaverForCompression(page, data, compression, Options))
            {
                if (saver == null)
                {
                    // No saver for this compression: an exception is thrown
                    ImGearException.ThrowError(ImGearErrorCodes.NoCompressSupport,
                        null, (int)ImGearFormats.EMB, (int)compression);
                }
                else
                {
                    // The header must come first: it positions the stream at offset 2048 and
                    // stores the header in mine.
                    CreateHeader(page, stream, PageN, mine);
                    SavePage(page, stream, mine, saver);
                }
            }
        }

        // Creates the format-specific data.
        public override BY CreateMetadataTree()
        {
            EmbData data = new EmbData();
            // cmb stays null until CreateHeader fills it during a save.
            data.cmb = null;
            return data;
        }

        // Reads the header for the specified image.
        public override IY ReadPageHeader(FileReader stream, int pageNo, bool getMetaData, BY data)
        {
            EmbHeader cmb = new EmbHeader();

            stream.Seek(HEADER_SIZE, SeekOrigin.Begin);
            cmb.bclass = (EmbHelper.BitmapClass)stream.ReadInt16();
            cmb.class_tid = EmbHelper.ReadInt32(stream);
            stream.Seek(OPTDATA_SIZE, SeekOrigin.Begin);
            
            cmb.sizes.pages = stream.ReadByte();
            cmb.sizes.planes = stream.ReadByte();
            cmb.sizes.bits = (ushort)stream.ReadInt16();
            // The mask is stored byte-swapped; for example, a stored 0x0F00 becomes 15.
            cmb.sizes.bits = EmbHelper.SwapBytes(cmb.sizes.bits);
            cmb.sizes.xppm = EmbHelper.ReadDouble(stream);
            cmb.sizes.yppm = EmbHelper.ReadDouble(stream);
            cmb.sizes.xSize = EmbHelper.ReadInt32(stream);
            cmb.sizes.ySize = EmbHelper.ReadInt32(stream);
            cmb.sizes.flags = stream.ReadByte();

            // Zero or negative sizes are rejected here, before any page is allocated from them.
            if (cmb.sizes.xSize <= 0 || cmb.sizes.ySize <= 0)
                ImGearException.ThrowError( ImGearErrorCodes.InvalidData);

            // The metadata tree is always created, and its leaves are added only when getMetaData
            // is true.
            cmb.metadata = new ImGearMetadataTree(ImGearMetadataFormats.EMB, 
                (int)ImGearMetadataFormats.EMB);

            if (getMetaData == true)
            {
                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1004, cmb.bclass, ImGearNativeDataTypes.Unsigned32, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1005, cmb.class_tid, ImGearNativeDataTypes.Unsigned32, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1006, cmb.sizes.pages, ImGearNativeDataTypes.Unsigned8, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1007, cmb.sizes.planes, ImGearNativeDataTypes.Unsigned8, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1008, cmb.sizes.bits, ImGearNativeDataTypes.Integer16, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x1009, cmb.sizes.xppm, ImGearNativeDataTypes.ReducedPrecisionReal, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x100a, cmb.sizes.yppm, ImGearNativeDataTypes.ReducedPrecisionReal, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x100b, cmb.sizes.xSize, ImGearNativeDataTypes.Unsigned32, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x100c, cmb.sizes.ySize, ImGearNativeDataTypes.Unsigned32, false));

                cmb.metadata.Children.Add(new ImGearMetadataLeaf(
                    ImGearMetadataFormats.EMB, 0x100d, cmb.sizes.flags, ImGearNativeDataTypes.Unsigned8, false));
            }
            return cmb;
        }

        // Renders the pixel data for the specified page.
        public override void RenderPixels(ImGearRasterPage page, FileReader stream, IY iySaver)
        {
            EmbHeader cmb = (EmbHeader)iySaver;

            // ySize is the number of pixels per row; xSize, used in the loops below, is the number
            // of rows.
            int width = cmb.sizes.ySize;
            int Twidth = width;
            short mask = 1;
            int xposi, plane;
            int plusY = 0;
            byte[] LineBuffer;
            byte[] planes = new byte[4];
            // The planes array has four slots, so more than four planes cannot be mapped.
            if (cmb.sizes.planes > 4)
                ImGearException.ThrowError( ImGearErrorCodes.GenericInvalidRasterBitDepth);

            if ((int)stream.Seek(COMPDATA_SIZE, SeekOrigin.Begin) != COMPDATA_SIZE)
                ImGearException.ThrowError( ImGearErrorCodes.FileSeekError);

            // Source plane rows are padded to an even width, as SavePage writes them. For example,
            // width 5 becomes a stride of 6.
            if (Twidth % 2 != 0)
                Twidth++;

            // Collects the indices of planes whose mask bit is set. With bits 15 and 4 planes,
            // planes becomes {0,1,2,3} and plusY becomes 4. Channels whose bit is clear are never
            // written.
            for (plane = 0; plane < cmb.sizes.planes; plane++)
            {
                if ((mask & cmb.sizes.bits) != 0)
                    planes[plusY++] = (byte)plane;
                mask <<= 1;
            }

            // One stored row holds every present plane back to back. For example, 4 planes with
            // Twidth 6 gives 24 bytes.
            int readLine = plusY * Twidth;
            // Destination row stride in bytes, rounded up to a multiple of 4. For example, width 5
            // at 32 bits per pixel gives 160 bits, which is 20 bytes.
            int nWidth = ((int)(page.DIB.Width * page.DIB.BitDepth) + 31 & ~31) >> 3;
            int dst_step = 4;

            ImGearArrayRef ar = page.DIB.GetImage();
            byte[] page_1 = (byte[])ar.Content;

            // Checks that every write stays inside page_1: each row of width times 4 bytes fits
            // the stride, and xSize rows of nWidth bytes fit the buffer.
            if (width <= 0 || cmb.sizes.xSize <= 0 ||
                width > page.DIB.Width || cmb.sizes.xSize > page.DIB.Height ||
                (long)width * dst_step > nWidth ||
                (long)nWidth * cmb.sizes.xSize > page_1.Length)
                ImGearException.ThrowError( ImGearErrorCodes.InvalidData);

            int xPos = 0;
            // Flag bit 0 stores rows bottom-up, so filling starts at the last destination row and
            // steps backward.
            if ((cmb.sizes.flags & 1) != 0)
                xPos += nWidth * (cmb.sizes.xSize - 1);

            int x, y;

            int ind;
            for (y = 0; y < cmb.sizes.xSize; y++)
            {
                LineBuffer = stream.ReadByte(readLine);
                // A short read means the data ended early, and the load stops with InvalidData
                // instead of using a partial row.
                if (LineBuffer == null || LineBuffer.Length != readLine)
                    ImGearException.ThrowError( ImGearErrorCodes.InvalidData);
                ind = xPos;

                for (x = 0; x < width; x++)
                {
                    // Flag bit 1 mirrors each row by reading source columns from the right.
                    if ((cmb.sizes.flags & 2) != 0)
                        xposi = width - x - 1;
                    else
                        xposi = x;
                    for (plane = 0; plane < plusY; plane++)
                    {
                        // planes[plane] selects the channel byte inside the 4-byte pixel, and
                        // xposi then jumps one padded plane row ahead.
                        page_1[ind + planes[plane]] = (byte)(255 - LineBuffer[xposi]);
                        xposi += Twidth;
                    }
                    ind += dst_step;
                }
                if ((cmb.sizes.flags & 1) != 0)
                    xPos -= nWidth;
                else
                    xPos += nWidth;
            }
        }

        // Header of an EMB image.
        private class EmbHeader : IY
        {
            public int class_tid;
            public EmbSizes sizes;
            public EmbHelper.BitmapClass bclass;
            public byte[] xname;

            public EmbHeader()
            {
            }

            /// <summary>
            /// Reports no compression, matching the only mode CreateSaverForCompression accepts.
            /// </summary>
            public override ImGearCompressions Compression
            {
                get
                {
                    return ImGearCompressions.NONE;
                }
            }

            /// <summary>
            /// Field roles as the filter uses them: bits is a plane mask, xSize counts rows, ySize
            /// counts columns, and flags bits 0 and 1 select bottom-up order and mirroring.
            /// </summary>
            public struct EmbSizes
            {
                public byte pages;
                public byte planes;
                public ushort bits;
                public double xppm;
                public double yppm;
                public int xSize;
                public int ySize;
                public byte flags;
            }
        }

        // Format-specific data kept while saving.
        private class EmbData : BY
        {
            /// <summary>
            /// Set by CreateHeader; it is null after CreateMetadataTree.
            /// </summary>
            public EmbHeader cmb;

            public EmbData()
            {
            }
        }
    }
}

using System;
using System.Collections;
using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Photoshop document filter (PSD, file version 1). Reads and writes the merged image: the
    /// header, the colour mode data (the palette of indexed images), the image resources and the
    /// layer and mask section (skipped on load, written empty), then the channels one after the
    /// other, raw or PackBits-compressed row by row. PsbFormat, the large document version 2,
    /// derives from it: its lengths of the layer section and its row byte counts are twice as
    /// wide.
    /// </summary>
    internal class PsdFormat : LY
    {
        private const int BitmapMode = 0;
        private const int GrayscaleMode = 1;
        private const int IndexedMode = 2;
        private const int RgbMode = 3;
        private const int CmykMode = 4;

        public PsdFormat()
        {
            this.IQ();
        }

        /// <summary>
        /// Sets the format's identity.
        /// </summary>
        internal virtual void IQ()
        {
            this.A = ImGearFormats.IMG_FF_PSD;
        }

        public override bool JP(VDB stream)
        {
            bool flag = false;
            if (stream.KB(4L))
            {
                byte[] signature = stream.LC(6);
                if (signature[0] == 56 && signature[1] == 66 && signature[2] == 80 && signature[3] == 83 && signature[5] == 1)
                {
                    flag = true;
                }
            }
            return flag;
        }

        public override int WO(VDB stream, BY options)
        {
            return 1;
        }

        public override BY PP()
        {
            return new PsdFormat.PsdOptions();
        }

        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY options)
        {
            PsdFormat.PsdHeader header = new PsdFormat.PsdHeader();
            stream.BC = ABB.BigEndian;
            stream.OB(4L, RDB.Current);
            header.Version = stream.DC();
            stream.OB(6L, RDB.Current);
            header.Channels = stream.DC();
            header.Height = stream.FC();
            header.Width = stream.FC();
            header.Depth = stream.DC();
            header.ColorMode = stream.DC();
            if (header.Width <= 0 || header.Height <= 0 || header.Channels <= 0 || (header.Depth != 1 && header.Depth != 8 && header.Depth != 16))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDFILEFORMAT, string.Empty);
            }
            int usedChannels = PsdFormat.ChannelsOf(header.ColorMode);
            if (usedChannels == 0 || header.Channels < usedChannels)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_NOTSUPPORTED, string.Empty);
            }
            int colorDataLength = stream.FC();
            if (header.ColorMode == PsdFormat.IndexedMode && colorDataLength >= 768)
            {
                byte[] table = stream.LC(768);
                header.CL = new ImGearRGBQuad[256];
                for (int i = 0; i < 256; i++)
                {
                    header.CL[i].Red = table[i];
                    header.CL[i].Green = table[256 + i];
                    header.CL[i].Blue = table[512 + i];
                }
                stream.OB((long)(colorDataLength - 768), RDB.Current);
            }
            else
            {
                stream.OB((long)colorDataLength, RDB.Current);
            }
            if (header.ColorMode == PsdFormat.BitmapMode)
            {
                header.CL = new ImGearRGBQuad[2];
                header.CL[0].Red = header.CL[0].Green = header.CL[0].Blue = 255;
                header.CL[1].Red = header.CL[1].Green = header.CL[1].Blue = 0;
            }
            int resourcesLength = stream.FC();
            stream.OB((long)resourcesLength, RDB.Current);
            long layersLength = header.Version == 2 ? ((long)stream.FC() << 32) | (uint)stream.FC() : (uint)stream.FC();
            stream.OB(layersLength, RDB.Current);
            header.Compression = stream.DC();
            if (header.Compression != 0 && header.Compression != 1)
            {
                ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_NOTSUPPORTED, string.Empty);
            }
            if (header.Compression == 1)
            {
                int rows = header.Channels * header.Height;
                header.RowLengths = new int[rows];
                for (int i = 0; i < rows; i++)
                {
                    header.RowLengths[i] = header.Version == 2 ? stream.FC() : (ushort)stream.DC();
                }
            }
            header.DataOffset = stream.GB;
            return header;
        }

        public override ImGearRasterPage UP(IY info)
        {
            PsdFormat.PsdHeader header = (PsdFormat.PsdHeader)info;
            ImGearColorSpaceIDs space;
            switch (header.ColorMode)
            {
                case PsdFormat.BitmapMode:
                case PsdFormat.IndexedMode:
                    space = ImGearColorSpaceIDs.I;
                    break;
                case PsdFormat.GrayscaleMode:
                    space = ImGearColorSpaceIDs.Gy;
                    break;
                case PsdFormat.CmykMode:
                    space = ImGearColorSpaceIDs.CMYK;
                    break;
                default:
                    space = ImGearColorSpaceIDs.RGB;
                    break;
            }
            int count = PsdFormat.ChannelsOf(header.ColorMode);
            int[] depths = new int[count];
            for (int i = 0; i < count; i++)
            {
                depths[i] = header.Depth;
            }
            return new ImGearRasterPage(header.Width, header.Height, new ImGearColorSpace(space), depths, false);
        }

        public override void TP(ImGearRasterPage page, VDB stream, IY info)
        {
            PsdFormat.PsdHeader header = (PsdFormat.PsdHeader)info;
            int count = PsdFormat.ChannelsOf(header.ColorMode);
            int rowBytes = header.Depth == 1 ? (header.Width + 7) >> 3 : header.Width * (header.Depth >> 3);
            bool invert = header.ColorMode == PsdFormat.CmykMode;
            stream.OB(header.DataOffset, RDB.Begin);
            byte[] row = new byte[rowBytes];
            for (int channel = 0; channel < count; channel++)
            {
                for (int y = 0; y < header.Height; y++)
                {
                    if (header.Compression == 1)
                    {
                        byte[] packed = stream.LC(header.RowLengths[channel * header.Height + y]);
                        PsdFormat.UnpackBits(packed, row);
                    }
                    else
                    {
                        stream.MB(row, 0, rowBytes);
                    }
                    if (header.Depth == 1)
                    {
                        KBB dib = (KBB)page.DIB;
                        int[] lengths = GDB.O(dib.Width);
                        GDB.R(row, 0, lengths, dib.Width);
                        dib.D[y] = GDB.P(lengths);
                    }
                    else if (header.Depth == 8)
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(y);
                        byte[] target = (byte[])raster.Content;
                        int position = raster.Offset + channel;
                        for (int x = 0; x < header.Width; x++, position += count)
                        {
                            target[position] = invert ? (byte)(255 - row[x]) : row[x];
                        }
                    }
                    else
                    {
                        ImGearArrayRef raster = page.DIB.GetRaster(y);
                        short[] target = (short[])raster.Content;
                        int position = raster.Offset + channel;
                        for (int x = 0; x < header.Width; x++, position += count)
                        {
                            int value = (row[2 * x] << 8) | row[2 * x + 1];
                            target[position] = (short)(invert ? 65535 - value : value);
                        }
                    }
                }
            }
        }

        public override XY GQ(ImGearRasterPage page, BY options, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool force)
        {
            if (compression != ImGearCompressions.AUTO && compression != ImGearCompressions.NONE
                && compression != ImGearCompressions.RLE && compression != ImGearCompressions.PACKED_BITS)
            {
                return null;
            }
            ArrayList layouts = new ArrayList();
            layouts.Add(new EZ(ImGearColorSpaceIDs.I, 8, 0, null));
            layouts.Add(new EZ(ImGearColorSpaceIDs.Gy, 8, 0, null));
            layouts.Add(new EZ(ImGearColorSpaceIDs.RGB, 8, 0, null));
            layouts.Add(new EZ(ImGearColorSpaceIDs.CMYK, 8, 0, null));
            return GZ.U(page, layouts, saveOptions, force);
        }

        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options)
        {
            this.KR(page, stream, pageIndex, compression, savingMode, saveOptions, options, 1);
        }

        /// <summary>
        /// Writes the page as a document of the given file version (1 PSD, 2 PSB), 8 bits a
        /// channel, with PackBits rows when RLE or PackBits compression is asked for.
        /// </summary>
        internal void KR(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY options, int version)
        {
            using (XY converter = base.GQ(page, options, compression, saveOptions))
            {
                if (converter == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.IMG_ERR_INVALIDPARAMETERVALUE, MOB.B(31), (int)this.A, (int)compression);
                }
                int mode;
                switch (converter.A.Value)
                {
                    case ImGearColorSpaceIDs.I:
                        mode = PsdFormat.IndexedMode;
                        break;
                    case ImGearColorSpaceIDs.Gy:
                        mode = PsdFormat.GrayscaleMode;
                        break;
                    case ImGearColorSpaceIDs.CMYK:
                        mode = PsdFormat.CmykMode;
                        break;
                    default:
                        mode = PsdFormat.RgbMode;
                        break;
                }
                int count = PsdFormat.ChannelsOf(mode);
                int width = page.DIB.Width;
                int height = page.DIB.Height;
                bool packBits = compression == ImGearCompressions.RLE || compression == ImGearCompressions.PACKED_BITS;
                stream.BC = ABB.BigEndian;
                stream.IB(new byte[] { 56, 66, 80, 83 });
                stream.IB((short)version);
                stream.IB(new byte[6]);
                stream.IB((short)count);
                stream.IB(height);
                stream.IB(width);
                stream.IB((short)8);
                stream.IB((short)mode);
                if (mode == PsdFormat.IndexedMode)
                {
                    ImGearRGBQuad[] palette = page.DIB.Palette;
                    byte[] table = new byte[768];
                    for (int i = 0; palette != null && i < palette.Length && i < 256; i++)
                    {
                        table[i] = palette[i].Red;
                        table[256 + i] = palette[i].Green;
                        table[512 + i] = palette[i].Blue;
                    }
                    stream.IB(768);
                    stream.IB(table);
                }
                else
                {
                    stream.IB(0);
                }
                stream.IB(0);
                if (version == 2)
                {
                    stream.IB(0L);
                }
                else
                {
                    stream.IB(0);
                }
                stream.IB((short)(packBits ? 1 : 0));
                long tablePosition = stream.GB;
                int[] lengths = null;
                if (packBits)
                {
                    lengths = new int[count * height];
                    stream.IB(new byte[lengths.Length * (version == 2 ? 4 : 2)]);
                }
                bool invert = mode == PsdFormat.CmykMode;
                byte[] row = new byte[width];
                for (int channel = 0; channel < count; channel++)
                {
                    for (int y = 0; y < height; y++)
                    {
                        ImGearArrayRef raster = converter.K(page.DIB, y, converter);
                        byte[] content = (byte[])raster.Content;
                        int position = raster.Offset + channel;
                        for (int x = 0; x < width; x++, position += count)
                        {
                            row[x] = invert ? (byte)(255 - content[position]) : content[position];
                        }
                        if (packBits)
                        {
                            byte[] packed = PsdFormat.PackBits(row);
                            lengths[channel * height + y] = packed.Length;
                            stream.IB(packed);
                        }
                        else
                        {
                            stream.IB(row);
                        }
                    }
                }
                if (packBits)
                {
                    long end = stream.GB;
                    stream.OB(tablePosition, RDB.Begin);
                    foreach (int length in lengths)
                    {
                        if (version == 2)
                        {
                            stream.IB(length);
                        }
                        else
                        {
                            stream.IB((short)length);
                        }
                    }
                    stream.OB(end, RDB.Begin);
                }
            }
        }

        /// <summary>
        /// The colour channels of a colour mode (extra alpha or spot channels are not read), or 0
        /// for a mode not read.
        /// </summary>
        private static int ChannelsOf(int mode)
        {
            switch (mode)
            {
                case PsdFormat.BitmapMode:
                case PsdFormat.GrayscaleMode:
                case PsdFormat.IndexedMode:
                    return 1;
                case PsdFormat.RgbMode:
                    return 3;
                case PsdFormat.CmykMode:
                    return 4;
                default:
                    return 0;
            }
        }

        private static void UnpackBits(byte[] source, byte[] target)
        {
            int input = 0;
            int output = 0;
            while (input < source.Length && output < target.Length)
            {
                int code = (sbyte)source[input++];
                if (code >= 0)
                {
                    int count = Math.Min(code + 1, Math.Min(target.Length - output, source.Length - input));
                    Array.Copy(source, input, target, output, count);
                    input += code + 1;
                    output += count;
                }
                else if (code != -128 && input < source.Length)
                {
                    byte value = source[input++];
                    for (int i = 0; i < 1 - code && output < target.Length; i++)
                    {
                        target[output++] = value;
                    }
                }
            }
        }

        private static byte[] PackBits(byte[] row)
        {
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            int position = 0;
            while (position < row.Length)
            {
                int run = 1;
                while (position + run < row.Length && run < 128 && row[position + run] == row[position])
                {
                    run++;
                }
                if (run > 1)
                {
                    output.WriteByte((byte)(1 - run));
                    output.WriteByte(row[position]);
                    position += run;
                    continue;
                }
                int start = position;
                int literal = 0;
                while (position < row.Length && literal < 128
                    && !(position + 1 < row.Length && row[position + 1] == row[position]))
                {
                    position++;
                    literal++;
                }
                if (literal == 0)
                {
                    position++;
                    literal = 1;
                }
                output.WriteByte((byte)(literal - 1));
                output.Write(row, start, literal);
            }
            return output.ToArray();
        }

        /// <summary>
        /// The header of a document and where its image data starts.
        /// </summary>
        private class PsdHeader : IY
        {
            public short Version;

            public short Channels;

            public int Height;

            public int Width;

            public short Depth;

            public short ColorMode;

            public short Compression;

            public int[] RowLengths;

            public long DataOffset;

            public PsdHeader()
            {
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    return this.Compression == 1 ? ImGearCompressions.PACKED_BITS : ImGearCompressions.NONE;
                }
            }
        }

        private class PsdOptions : BY
        {
            public PsdOptions()
            {
            }
        }
    }
}

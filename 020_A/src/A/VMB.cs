/*
 * Reads and writes a bilevel raster made of two single header bytes, then width and height as
 * integers in 7-bit groups, then rows of ceil(width / 8) bytes of packed 1-bit pixels. JP
 * recognises a stream by checking that the remaining length equals exactly that row size times
 * height. RP reads the header and sets a black-and-white palette, UP builds a 1-bit page, and TP
 * reads the rows. EQ obtains a converter through GQ, then writes the header followed by the packed
 * rows.
 */
using ImageGear.Core;
using ImageGear.Formats;
using System;
using System.Collections;
using System.IO;

namespace A
{
    internal class VMB : LY
    {
        private const ImGearFormats FormatId = (ImGearFormats)40;

        private const ImGearMetadataFormats MetadataFormatId = (ImGearMetadataFormats)40;

        private const ImGearColorSpaceIDs BilevelColorSpace = ImGearColorSpaceIDs.I;

        private const ImGearResolutionUnits ResolutionUnits = ImGearResolutionUnits.METERS;

        private const ImGearCompressions ImageCompression = ImGearCompressions.NONE;

        private const ImGearErrorCodes CompressionError = ImGearErrorCodes.CANT_SAVE_FORMAT;

        private const ImGearErrorCodes ReadError = ImGearErrorCodes.CANT_READ_PIXELS;

        private class WbmpHeader : IY
        {
            public byte TypeField;
            public byte FixHeader;
            public uint Width;
            public uint Height;

            public WbmpHeader()
            {
            }

            /// <summary>
            /// Writes the 7-bit groups from most significant down, setting bit 7 on all but the
            /// last; 300 needs 9 bits, so groupIndex is ceil(9 / 7) - 1 = 1 and the bytes are 0x82
            /// then 0x2C.
            /// </summary>
            private void WriteMultiByteInteger(VDB stream, uint value)
            {
                if (value != 0u)
                {
                    int groupIndex = (int)Math.Ceiling(((int)(Math.Log((double)value) / Math.Log(2.0)) + 1) / 7.0) - 1;
                    int septet;
                    while (groupIndex > -1)
                    {
                        septet = (int)(value >> 7 * groupIndex & 127u);
                        if (groupIndex != 0)
                        {
                            septet |= 128;
                        }
                        byte b = (byte)septet;
                        stream.IB(b);
                        groupIndex--;
                    }
                }
            }

            /// <summary>
            /// Field order matches Read: TypeField, FixHeader, Width, Height.
            /// </summary>
            public void Write(VDB stream)
            {
                stream.IB(TypeField);
                stream.IB(FixHeader);
                WriteMultiByteInteger(stream, Width);
                WriteMultiByteInteger(stream, Height);
            }

            public void Read(VDB stream)
            {
                stream.BC = ABB.LittleEndian;
                TypeField = stream.LB();
                FixHeader = stream.LB();
                Width = VMB.ReadMultiByteInteger(stream);
                Height = VMB.ReadMultiByteInteger(stream);
                // The palette is fixed: index 0 black, index 1 white.
                base.CL = new ImGearRGBQuad[2];
                base.CL[0].Red = base.CL[0].Green = base.CL[0].Blue = 0;
                base.CL[1].Red = base.CL[1].Green = base.CL[1].Blue = byte.MaxValue;
            }

            public override ImGearCompressions ZK
            {
                get
                {
                    return ImageCompression;
                }
            }
        }

        private class WbmpOptions : BY
        {
            public WbmpOptions()
            {
            }
        }

        public VMB()
        {
            this.InitializeFormatInfo();
            this.InitializeOptions();
        }

        /// <summary>
        /// The list holds one entry built from BilevelColorSpace and 1, passed with options and
        /// allowConversion to GZ.U.
        /// </summary>
        public override XY GQ(ImGearRasterPage page, BY formatOptions, ImGearCompressions compression, ImGearSaveOptions options, bool allowConversion)
        {
            ArrayList arrayList = new ArrayList();
            int index = arrayList.Add(new EZ(BilevelColorSpace, 1, 0, null));
            return GZ.U(page, arrayList, options, allowConversion);
        }

        /// <summary>
        /// The header holds no resolution, so every page gets a fixed 3780 per meter on both axes.
        /// </summary>
        public override ImGearRasterPage UP(IY header)
        {
            VMB.WbmpHeader wbmpHeader = (VMB.WbmpHeader)header;
            int[] array = new int[1];
            array[0] = 1;
            ImGearRasterPage imGearRasterPage = new ImGearRasterPage((int)wbmpHeader.Width, (int)wbmpHeader.Height, new ImGearColorSpace(BilevelColorSpace), array, false);
            ImGearResolution imageResolution = default(ImGearResolution);
            imageResolution.Units = ResolutionUnits;
            imageResolution.XNumerator = (imageResolution.YNumerator = 3780);
            imageResolution.XDenominator = (imageResolution.YDenominator = 1);
            imGearRasterPage.DIB.ImageResolution = imageResolution;
            imGearRasterPage.Metadata.Child = wbmpHeader.AL;
            return imGearRasterPage;
        }

        /// <summary>
        /// Accumulates 7 bits per byte while bit 7 is set, shifting before each further byte: 0x82
        /// then 0x2C gives (2 &lt;&lt; 7) + 44 = 300. The loop also ends when stream.GB is no
        /// longer below stream.JB.
        /// </summary>
        private static uint ReadMultiByteInteger(VDB stream)
        {
            uint num = 0u;
            byte b;
            do
            {
                b = 0;
                b = stream.LB();
                num += (uint)((ushort)b & 127);
                if ((b & 128) == 0)
                {
                    break;
                }
                num <<= 7;
            }
            while (stream.GB < stream.JB);
            return num;
        }

        /// <summary>
        /// Accepts a stream only when the bytes after the header equal the packed row size times
        /// height exactly: width 10 and height 4 need 2 × 4 = 8 bytes. The first two bytes are not
        /// checked.
        /// </summary>
        public override bool JP(VDB stream)
        {
            bool result = false;
            if (stream.JB > 2L)
            {
                stream.BC = ABB.LittleEndian;
                stream.OB(2L, RDB.Begin);
                uint width = VMB.ReadMultiByteInteger(stream);
                uint height = VMB.ReadMultiByteInteger(stream);
                long remaining = stream.JB - stream.GB;
                uint partialByte = (width % 8 > 0) ? 1u : 0u;
                if ((long)((ulong)(width / 8) + partialByte) * (long)((ulong)height) == remaining)
                {
                    result = true;
                }
            }
            return result;
        }

        public override IY RP(VDB stream, int pageIndex, bool loadMetadata, BY formatOptions)
        {
            VMB.WbmpHeader wbmpHeader = new VMB.WbmpHeader();
            wbmpHeader.Read(stream);
            if (loadMetadata)
            {
                wbmpHeader.AL = new ImGearMetadataTree(MetadataFormatId, 40);
            }
            return wbmpHeader;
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

        /// <summary>
        /// Both header bytes are written as 0, and width and height come from the page.
        /// </summary>
        private void WriteHeader(ImGearRasterPage page, VDB stream)
        {
            VMB.WbmpHeader wbmpHeader = new VMB.WbmpHeader();
            wbmpHeader.TypeField = 0;
            wbmpHeader.FixHeader = 0;
            wbmpHeader.Width = (uint)page.DIB.Width;
            wbmpHeader.Height = (uint)page.DIB.Height;
            wbmpHeader.Write(stream);
        }

        private void WriteImageData(ImGearRasterPage page, VDB stream, XY converter)
        {
            // Rows are converted into a buffer rounded up to 32 pixels, but only rowLength bytes
            // are written: width 10 gives alignedWidth 32, bufferLength 4 and rowLength 2.
            int alignedWidth = page.DIB.Width + 31 & -32;
            int bufferLength = alignedWidth >> 3;
            int rowLength = page.DIB.Width / 8 + ((page.DIB.Width % 8 > 0) ? 1 : 0);
            byte[] array = new byte[bufferLength];
            for (int i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef row = converter.K(page.DIB, i, converter);
                GDB.S((int[])row.Content, array, row.Offset, bufferLength);
                stream.IB(array, 0, rowLength);
            }
        }

        public override void EQ(ImGearRasterPage page, VDB stream, int pageIndex, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions options, BY formatOptions)
        {
            // The using block disposes the converter even when the null check throws or writing
            // fails.
            using (XY converter = GQ(page, formatOptions, compression, options))
            {
                if (converter == null)
                {
                    ImGearException.ThrowError(CompressionError, MOB.B(31), 40, (int)compression);
                }
                WriteHeader(page, stream);
                WriteImageData(page, stream, converter);
            }
        }

        private void InitializeOptions()
        {
        }

        private void InitializeFormatInfo()
        {
            this.A = FormatId;
            this.B = MOB.B(7755);
            this.C = MOB.B(7764);
            this.D = MOB.B(7797);
            this.F = MOB.B(7810);
        }

        public override void TP(ImGearRasterPage page, VDB stream, IY header)
        {
            VMB.WbmpHeader wbmpHeader = (VMB.WbmpHeader)header;
            KBB dib = (KBB)page.DIB;
            // The buffer is rounded up to a multiple of 32 pixels, but each row reads only
            // rowLength bytes into it, so width 10 reads 2 of 4 bytes.
            byte[] array = new byte[(int)(wbmpHeader.Width + 31u & 4294967264u) >> 3];
            uint fullBytes = wbmpHeader.Width / 8u;
            uint partialByte = (wbmpHeader.Width % 8u > 0) ? 1u : 0;
            int rowLength = (int)((long)(fullBytes + partialByte));
            int[] pixels = GDB.O(dib.Width);
            try
            {
                for (int i = 0; i < dib.Height; i++)
                {
                    stream.MB(array, 0, rowLength);
                    GDB.R(array, 0, pixels, dib.Width);
                    dib.D[i] = GDB.P(pixels);
                }
            }
            catch (EndOfStreamException)
            {
                // A stream that ends early gives a warning instead of an exception, leaving the
                // rows already read on the page.
                ImGearWarning.D(ReadError, MOB.B(7847));
            }
            finally
            {
                // Runs after a complete read and after the early-end warning alike.
                stream.OB(0L, RDB.Begin);
            }
        }
    }
}

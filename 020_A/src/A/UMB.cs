namespace A
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Linq;
    using ImageGear.Core;
    using ImageGear.Formats;

    /// <summary>
    /// Provides methods for reading and writing UMB files.
    /// </summary>
    internal partial class UMB : LY
    {
        private string FooterSignature = POB.B(7669);
        private string SoftwareName = POB.B(7706);
        private int HeaderLength = 18;

        /// <summary>
        /// Represents the UMB file header.
        /// </summary>
        /// <remarks>See "Structure of UMB file" for details.</remarks>
        public struct KMB
        {
            /// <summary>
            /// Length of the image identification field.
            /// </summary>
            public byte A;

            /// <summary>
            /// Specifies whether the image has a color table.
            /// </summary>
            public byte B;

            /// <summary>
            /// Type of image compression.
            /// </summary>
            public byte C;

            /// <summary>
            /// Image color table start index.
            /// </summary>
            public int D;

            /// <summary>
            /// Number of entries in image color table.
            /// </summary>
            public int E;

            /// <summary>
            /// Bits per color table entry.
            /// </summary>
            public byte F;

            /// <summary>
            /// Image horizontal offset.
            /// </summary>
            public int G;

            /// <summary>
            /// Image vertical offset.
            /// </summary>
            public int H;

            /// <summary>
            /// Image width in pixels.
            /// </summary>
            public int I;

            /// <summary>
            /// Image height in pixels.
            /// </summary>
            public int J;

            /// <summary>
            /// Specifies image grey or color depth.
            /// </summary>
            public byte K;

            /// <summary>
            /// Various image attributes.
            /// </summary>
            /// <remarks>
            /// <para>bits 0-3: number of attribute bits per pixel.</para>
            /// <para>bits 4-5: direction of destination layout.</para>
            /// <para>bits 6-7: must be zero</para>
            /// </remarks>
            public byte L;
        }

        /// <summary>
        /// Represents image identification field.
        /// </summary>
        public struct LMB
        {
            /// <summary>
            /// Image identification bytes
            /// </summary>
            public byte[] A;
        }

        /// <summary>
        /// Represents UMB file header extension.
        /// </summary>
        /// <remarks>See "Structure of UMB file" for details</remarks>
        public struct MMB
        {
            /// <summary>
            /// File type.
            /// </summary>
            public int A;

            /// <summary>
            /// File offset to start of file extension.
            /// </summary>
            public long B;

            /// <summary>
            /// Length of file extension in bytes.
            /// </summary>
            public long C;

            /// <summary>
            /// File extension storage.
            /// </summary>
            public byte[] D;
        }

        /// <summary>
        /// Represents UMB file header extension chain.
        /// </summary>
        /// <remarks>See "Structure of UMB file" for details</remarks>
        public struct NMB
        {
            /// <summary>
            /// Number of extensions in UMB file extension chain.
            /// </summary>
            public int A;

            /// <summary>
            /// UMB file extension chain.
            /// </summary>
            public MMB[] B;
        }

        /// <summary>
        /// Represents TIFF file extension.
        /// </summary>
        /// <remarks>See "Structure of TIFF extension for UMB files" for details</remarks>
        public struct OMB
        {
            /// <summary>
            /// File type = UMB_HDR_EXT_TIFF.
            /// </summary>
            public int A;

            /// <summary>
            /// First IFD byte address.
            /// </summary>
            public byte[] B;

            /// <summary>
            /// Byte address immediately following TIFF data.
            /// </summary>
            public byte[] C;

            /// <summary>
            /// Value of the NewSubfileType tag for the image.
            /// </summary>
            public int D;

            /// <summary>
            /// Value of the SubfileType tag for the image.
            /// </summary>
            public int E;

            /// <summary>
            /// Value of the ImageWidth tag.
            /// </summary>
            public int F;

            /// <summary>
            /// Value of the ImageLength tag.
            /// </summary>
            public int G;

            /// <summary>
            /// Value of the BitsPerSample tag.
            /// </summary>
            public int H;

            /// <summary>
            /// Value of the Compression tag.
            /// </summary>
            public int I;

            /// <summary>
            /// Value of tag PhotometricInterpretation
            /// </summary>
            public byte[] J;

            /// <summary>
            /// Value of SamplesPerPixel tag.
            /// </summary>
            public int K;

            /// <summary>
            /// Value of PlanarConfiguration tag.
            /// </summary>
            public int L;

            /// <summary>
            /// Value of the YCbCrSubSamling tag.
            /// </summary>
            public int M;

            /// <summary>
            /// Value of the YCbCrPositioning tag.
            /// </summary>
            public byte[] N;

            /// <summary>
            /// Value of ResolutionUnit tag.
            /// </summary>
            public int O;

            /// <summary>
            /// Cmpr type.
            /// </summary>
            public byte P;

            /// <summary>
            /// Compressed length.
            /// </summary>
            public long Q;

            /// <summary>
            /// X Resolution.
            /// </summary>
            public int R;

            /// <summary>
            /// Y Resolution.
            /// </summary>
            public int S;

            /// <summary>
            /// Thumbnail xsize.
            /// </summary>
            public int T;

            /// <summary>
            /// Thumbnail ysize.
            /// </summary>
            public int U;

            /// <summary>
            /// Color correction table file offset.
            /// </summary>
            public long V;

            /// <summary>
            /// Thumbnail file offset.
            /// </summary>
            public long W;

            /// <summary>
            /// Scan line table file offset.
            /// </summary>
            public long X;

            /// <summary>
            /// Alpha channel type.
            /// </summary>
            public byte Y;

            /// <summary>
            /// Thumbnail width.
            /// </summary>
            public byte Z;

            /// <summary>
            /// Thumbnail height.
            /// </summary>
            public byte AB;

            /// <summary>
            /// Color correction table.
            /// </summary>
            public int[] BB;
        }

        /// <summary>
        /// Represents Pegasus file extension.
        /// </summary>
        /// <remarks> See "Structure of Pegasus extension for UMB files" for details</remarks>
        public struct PMB
        {
            /// <summary>
            /// File offset of TIFF extension.
            /// </summary>
            public long A;

            /// <summary>
            /// File offset of extension chain.
            /// </summary>
            public long B;

            /// <summary>
            /// File footer signature.
            /// </summary>
            public byte[] C;
        }

        /// <summary>
        /// This aggregating structure is stores UMB header, extension chain and extension data.
        /// </summary>
        public struct QMB
        {
            /// <summary>
            /// UMB header.
            /// </summary>
            public KMB A;

            /// <summary>
            /// Image identification field.
            /// </summary>
            public LMB B;

            /// <summary>
            /// UMB header extension chain.
            /// </summary>
            public NMB C;

            /// <summary>
            /// TIFF extension.
            /// </summary>
            public OMB D;

            /// <summary>
            /// Pegasus extension.
            /// </summary>
            public PMB E;
        }

        /// <summary>
        /// Encapsulates UMB tags used for reading and/or writing descriptive file information
        /// </summary>
        public class RMB : IY
        {
            /// <summary>
            /// Truevison file header and extension data.
            /// </summary>
            public QMB D;

            /// <summary>
            /// File byte address of image data.
            /// </summary>
            public long BD;

            /// <summary>
            /// Pegasus Variation is used.
            /// </summary>
            public bool CD;

            /// <summary>
            /// File length in bytes.
            /// </summary>
            public long WB;

            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get
                {
                    ImageGear.Formats.ImGearCompressions retCompress = new ImageGear.Formats.ImGearCompressions();
                    switch (D.A.C)
                    {
                        case 9:
                        case 10:
                        case 11:
                            retCompress = ImageGear.Formats.ImGearCompressions.Rle;
                            break;
                        default:
                            retCompress = ImageGear.Formats.ImGearCompressions.Uncompressed;
                            break;
                    }

                    return retCompress;
                }
            }
        }

        public class SMB : BY
        {
            /// <summary>
            /// Image identification bytes
            /// </summary>
            public byte[] H;

            /// <summary>
            /// Writing should use RLE encoding
            /// </summary>
            public bool I;
        }

        public class TMB : JY
        {
            /// <summary>
            /// Thumbnail image and file descriptive information
            /// </summary>
            public RMB DD;

            /// <summary>
            /// Compression type of main image
            /// </summary>
            public override ImageGear.Formats.ImGearCompressions ZK
            {
                get
                {
                    return DD.ZK;
                }
            }
        }

        /// <summary>
        /// Initializes the format and registers its control parameters.
        /// </summary>
        public UMB()
        {
            SetFormatDefaults();
            RegisterControlParameters();
        }

        /// <summary>
        /// Registers control parameters.
        /// </summary>
        private void RegisterControlParameters()
        {
            //Adding control parameters
            G.B(new ImGearControlParameter(POB.B(7314), LBB.A(POB.B(7329))));
        }

        /// <summary>
        /// Sets defaults 
        /// </summary>
        private void SetFormatDefaults()
        {
            A = ImGearFormats.TGA;
            B = POB.B(7332);
            C = POB.B(7339);
            D = POB.B(7372);
        }

        /// <summary>
        /// Returns a BY object based on the supplied color space
        /// </summary>
        /// <returns></returns>
        public override BY PP()
        {
            return new SMB();
        }

        /// <summary>
        /// Queries the number of pages in din file
        /// </summary>
        /// <param name="stream">the IDIB object to operate on</param>
        /// <param name="parameters">a IWO object to use to store control parameters</param>
        /// <returns>returns the result of the operation</returns>
        public override int WO(YDB stream, BY parameters)
        {
            return 1;
        }

        /// <summary>
        /// Selects the pixel format used to save a page.
        /// </summary>
        /// <param name="page">Page to save.</param>
        /// <param name="parameters">Control parameters.</param>
        /// <param name="compression">Requested compression.</param>
        /// <param name="saveOptions">Save options.</param>
        /// <param name="exact">Selection flag passed to the format matcher.</param>
        /// <returns>The selected format description.</returns>
        public override XY GQ(ImGearRasterPage page, BY parameters, ImGearCompressions compression, ImGearSaveOptions saveOptions, bool exact)
        {
            SMB dic = ((SMB)parameters);

            ArrayList list = new ArrayList();

            //Read/write 8-bit indexed
            int indexed = list.Add(new EZ(ImGearColorSpaceIDs.I, 8, 
                0, null));

            //Read/write 5-bit RGB
            int rgb5 = list.Add(new EZ(ImGearColorSpaceIDs.RGB, 5,
                0, null));

            //Read/write 555 + alpha
            int formatRGB  = list.Add(new EZ(ImGearColorSpaceIDs.RGBA,new int[]{5,5,5,1},
                null,EZ.A));

            //Read/write 555 + extra
            int formatRGB2 = list.Add(new EZ(ImGearColorSpaceIDs.RGBEx, new int[]{5,5,5,1},
                null,EZ.A ));
            //Read/write 8-bit RGB
            list.Add(new EZ(ImGearColorSpaceIDs.RGB,8,0,
                null));
            //Read/write 8-bit RGB + alpha
            list.Add(new EZ(ImGearColorSpaceIDs.RGBA,8,0,
                null));
            //Read/write 8-bit RGB + extra
            int format8RGB = list.Add(new EZ(ImGearColorSpaceIDs.RGBEx,8,0,
                null));

            return GZ.U(page,list,saveOptions,exact);
        }

        /// <summary>
        /// Calculate the number of bits per pixel
        /// </summary>
        /// <param name="info">binary data chains of CC data</param>
        /// <returns>number of bits per pixel</returns>
        private int GetBitsPerPixel(XY info)
        {
            int BitsPerPixelCalc = 0;

            for (int j = 0; j < info.C.Length; BitsPerPixelCalc += info.C[j++])
            {
            }

            return BitsPerPixelCalc;
        }

        /// <summary>
        /// Write UMB header, identification field and color table to file
        /// </summary>
        /// <param name="page">an ImGearRasterPage</param>
        /// <param name="stream">the IDIB object to operate on</param>
        /// <param name="parameters">a IWO object to use to store control parameters</param>
        /// <param name="info">a TXY object used to select which file attributes will be written</param>
        /// <param name="fileInfo">object that stores UMB file header</param>
        private void WriteHeader(ImGearRasterPage page, YDB stream, UMB.SMB parameters, XY info, UMB.RMB fileInfo)
        {
            stream.BC = DBB.UMB_LITTLE_ENDIAN;

            if (parameters.H == null)
            {
                fileInfo.D.A.A = 1;
                parameters.H = new byte[] { 32 };
            }
            else
            {
                fileInfo.D.A.A = (byte)((parameters.H.Length + 1) < 255
                    ? parameters.H.Length + 1 : 255);
            }

            int BitsPerPixelCalc = GetBitsPerPixel(info);
            fileInfo.D.A.G = 0;
            fileInfo.D.A.H = 0;
            fileInfo.D.A.I = page.DIB.Width;
            fileInfo.D.A.J = page.DIB.Height;
            fileInfo.D.A.L = (byte)(32 | (((info.A.ContainsAlpha) || (info.A.ContainsExtra)) ? (BitsPerPixelCalc == 32 ? 8 : 1) : 0));
            fileInfo.D.A.F = 24;
            switch (BitsPerPixelCalc)
            {
                case 1:
                    fileInfo.D.A.C = (byte)(parameters.I ? 9 : 1); // Rle encoded or uncompressed color mapped image
                    fileInfo.D.A.B = 1;
                    fileInfo.D.A.K = 8;
                    fileInfo.D.A.D = 0;
                    fileInfo.D.A.E = 2;
                    break;
                case 8:
                    fileInfo.D.A.K = 8;
                    fileInfo.D.A.C = (byte)(parameters.I ? 9 : 1);
                    fileInfo.D.A.B = 1;
                    fileInfo.D.A.D = 0;
                    fileInfo.D.A.E = 256;
                    break;
                case 15:
                case 16:
                case 24:
                case 32:
                    fileInfo.D.A.C = (byte)(parameters.I ? 10 : 2); // Rle encoded or uncompressed true color image
                    fileInfo.D.A.B = 0;
                    fileInfo.D.A.K = (byte)BitsPerPixelCalc;
                    break;
                default:
                    break;
            }

            stream.IB(fileInfo.D.A.A);
            stream.IB(fileInfo.D.A.B);
            stream.IB(fileInfo.D.A.C);

            stream.IB((short)fileInfo.D.A.D);
            stream.IB((short)fileInfo.D.A.E);

            stream.IB(fileInfo.D.A.F);

            stream.IB((short)fileInfo.D.A.G);
            stream.IB((short)fileInfo.D.A.H);
            stream.IB((short)fileInfo.D.A.I);
            stream.IB((short)fileInfo.D.A.J);

            stream.IB(fileInfo.D.A.K);
            stream.IB(fileInfo.D.A.L);

            if (fileInfo.D.A.A > 0 && parameters.H != null)
            {
                for (int i = 0; i < fileInfo.D.A.A; i++)
                {
                    stream.IB(i < parameters.H.Length ? parameters.H[i] : (byte)0);
                }
            }

            ImGearRGBQuad[] palette = info.B.B;
            if (fileInfo.D.A.B > 0)
            {
                if (palette == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB, POB.B(7397));
                }

                if (fileInfo.D.A.E - fileInfo.D.A.D != palette.Length)
                {
                    ImGearWarning.D(ImGearErrorCodes.CorruptedFile, POB.B(7446));
                }

                for (int i = 0; i < palette.Length; i++)
                {
                    stream.IB(palette[i].Blue);
                    stream.IB(palette[i].Green);
                    stream.IB(palette[i].Red);
                }
            }
        }

        /// <summary>
        /// Helper function that reverses the order of chunks in a scanline
        /// </summary>
        /// <param name="buffer">source byte array</param>
        /// <param name="count">number of chunks</param>
        /// <param name="chunkSize">size of scanline chunk</param>
        /// <param name="offset">starting offset of scanline</param>
        private void FlipScanline(byte[] buffer, int count, int chunkSize, int offset)
        {
            byte[] temp = new byte[chunkSize];
            int half = count / 2;
            int total = count * chunkSize;
            for (int i = 0; i < half; ++i)
            {
                for (int j = 0; j < temp.Length; ++j)
                {
                    temp[j] = buffer[offset + i * chunkSize + j];
                    buffer[offset + i * chunkSize + j] = buffer[
                        offset + (total - 1 - (i * chunkSize + j))];
                    buffer[offset + (total - 1 - (i * chunkSize + j))] = temp[j];
                }
            }
        }

        /// <summary>
        /// Helper method that converts any source scanline into 16 bit raster
        /// </summary>
        /// <param name="destination">Converted pw buffer.</param>
        /// <param name="source">Source raster.</param>
        /// <param name="offset">Offset in the source scan line.</param>
        /// <param name="components">Color components.</param>
        /// <param name="width">Number of pixels.</param>
        private void PackTo16Bit(byte[] destination, byte[] source, int offset, int components, int width)
        {
            int destIndex = 0; // pw buffer position counter
            int srcIndex = 0; // scan line buffer position counter

            for (int x = 0; x < width; ++x)
            {
                srcIndex = offset + (components * x);
                destination[destIndex] = (byte)((source[srcIndex + 1] << 5) | (source[srcIndex + 2]));
                ++destIndex;
                destination[destIndex] = 0;
                if (components == 4)
                {
                    destination[destIndex] = (byte)(source[srcIndex + 3] > 0 ? 128 : 0);
                }
                destination[destIndex] = (byte)(destination[destIndex] | (source[srcIndex] << 2) | (source[srcIndex + 1] >> 3));
                ++destIndex;
            }
        }

        /// <summary>
        /// Writes the raster lines of a page to file
        /// </summary>
        /// <param name="page">an ImGearRasterPage</param>
        /// <param name="stream">the 'IDIB' object to operate on</param>
        /// <param name="parameters">a 'IWO' object to use to store control parameters</param>
        /// <param name="info">a 'TXY' object from the "NX" class used to select which file attributes will be written</param>
        /// <param name="fileInfo">object that stores UMB file header</param>
        private void WriteScanlines(ImGearRasterPage page, YDB stream, UMB.SMB parameters, XY info, UMB.RMB fileInfo)
        {
            int BitsPerPixelCalc = GetBitsPerPixel(info);
            int orientation = (fileInfo.D.A.L >> 4) & 3;
            bool bottomUp = (orientation & 2) <= 0;
            bool rightToLeft = (orientation & 1) != 0;
            int rowSize = ((page.DIB.Width * BitsPerPixelCalc + 7) & -8) >> 3;
            int sourceRowSize = 0;
            byte[] packedRow;
            byte[] row = new byte[1];
            SZ rleWriter = new SZ();
            byte swap;
            int wordRowSize = 0;
            byte[] wordRow = new byte[1];
            if (BitsPerPixelCalc == 15 || BitsPerPixelCalc == 16)
            {
                wordRowSize = page.DIB.Width * 2;
                wordRow = new byte[wordRowSize];
            }
            else if (BitsPerPixelCalc == 1)
            {
                sourceRowSize = rowSize;
                rowSize = ((page.DIB.Width * 8 + 31) & -32) >> 3;
                row = new byte[((page.DIB.Width * 8 + 7) & -8) >> 3];
            }

            packedRow = new byte[rowSize];

            for (int i = 0; i < page.DIB.Height; ++i)
            {
                ImGearArrayRef raster = info.K(page.DIB, bottomUp
                    ? page.DIB.Height - i - 1 : i, info);

                if (BitsPerPixelCalc == 1)
                {
                    JDB.S((int[])raster.Content, packedRow, raster.Offset, sourceRowSize);
                }
                else if (BitsPerPixelCalc != 15 && BitsPerPixelCalc != 16)
                {
                    row = (byte[])raster.Content.Clone();
                }

                int bytesPerPixel = 0;
                switch (BitsPerPixelCalc)
                {
                    case 1:
                        {
                            byte[] bits = packedRow;
                            int next = 1;
                            byte current = bits[raster.Offset];
                            for (int x = 0; x < page.DIB.Width; ++x)
                            {
                                row[x] = (byte)(current >> 7);
                                if ((x & 7) == 7)
                                {
                                    current = bits[next++];
                                }
                                else
                                {
                                    current <<= 1;
                                }
                            }
                            bytesPerPixel = 1;
                            if (rightToLeft)
                            {
                                FlipScanline(row, page.DIB.Width, bytesPerPixel, raster.Offset);
                            }
                            break;
                        }
                    case 8:
                        {
                            bytesPerPixel = 1;
                            if (rightToLeft)
                            {
                                FlipScanline(row, page.DIB.Width, bytesPerPixel, raster.Offset);
                            }
                            break;
                        }
                    case 15:
                    case 16:
                        {
                            PackTo16Bit(wordRow, (byte[])raster.Content, raster.Offset,
                                info.C.Length, page.DIB.Width);
                            bytesPerPixel = 2;
                            if (rightToLeft)
                            {
                                FlipScanline(wordRow, page.DIB.Width, bytesPerPixel, 0);
                            }
                            break;
                        }
                    case 24:
                        {
                            for (int x = 0; x < page.DIB.Width; ++x)
                            {
                                swap = row[raster.Offset + 3 * x];
                                row[raster.Offset + 3 * x] = row[raster.Offset + 3 * x + 2];
                                row[raster.Offset + 3 * x + 2] = swap;
                            }
                            bytesPerPixel = 3;
                            if (rightToLeft)
                            {
                                FlipScanline(row, page.DIB.Width, bytesPerPixel, raster.Offset);
                            }
                            break;
                        }
                    case 32:
                        {
                            for (int x = 0; x < page.DIB.Width; ++x)
                            {
                                swap = row[raster.Offset + 4 * x];
                                row[raster.Offset + 4 * x] = row[raster.Offset + 4 * x + 2];
                                row[raster.Offset + 4 * x + 2] = swap;
                            }
                            bytesPerPixel = 4;
                            if (rightToLeft)
                            {
                                FlipScanline(row, page.DIB.Width, bytesPerPixel, raster.Offset);
                            }
                            break;
                        }
                }

                int offset;
                int length;
                byte[] output;
                if (BitsPerPixelCalc == 15 || BitsPerPixelCalc == 16)
                {
                    offset = 0;
                    length = wordRowSize;
                    output = wordRow;
                }
                else
                {
                    offset = raster.Offset;
                    length = rowSize;
                    output = row;
                }

                if (parameters.I)
                {
                    ((WZ)rleWriter).P(stream, output, offset, page.DIB.Width, bytesPerPixel);
                }
                else
                {
                    stream.IB(output, offset, length);
                }
            }
        }

        /// <summary>
        /// Helper function for preparing space padded UMB
        /// string which the UMB format requires.
        /// </summary>
        /// <param name="destination">UMB formatted ASCII string.</param>
        /// <param name="source">Input string as bytes.</param>
        private void CopyPaddedString(byte[] destination, byte[] source)
        {
            for (int i = 0; i < destination.Length 
                && i < source.Length; ++i)
            {
                if (source != null)
                {
                    if (i < source.Length)
                    {
                        destination[i] = source[i];
                    }
                    else
                    {
                        destination[i] = 32;
                    }
                }
                else
                {
                    destination[i] = 32;
                }
            }
        }

        /// <summary>
        /// Determines the alpha channel type to be used when saving a image
        /// </summary>
        /// <param name="attributes">Saving information; value represents the
        /// attribute field within UMB header affecting channel arrangement.</param>
        /// <param name="colorSpace">Source image color space.</param>
        private void SetAttributesType(ref OMB attributes, ImGearColorSpaceIDs colorSpace)
        {
            switch (colorSpace)
            {
                case ImGearColorSpaceIDs.RGBA:
                    attributes.Y = 3;
                    break;
                case ImGearColorSpaceIDs.RGBPA:
                    attributes.Y = 4;
                    break;
                case ImGearColorSpaceIDs.RGBEx:
                    attributes.Y = 2;
                    break;
                default:
                    // do nothing here since the file type will suffice
                    break;
            }
        }

        /// <summary>
        /// Writes a raster page to a UMB file.
        /// </summary>
        /// <param name="page">Page to save.</param>
        /// <param name="stream">DIB object to operate on.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="compression">Requested compression.</param>
        /// <param name="savingMode">Saving mode.</param>
        /// <param name="saveOptions">File format options.</param>
        /// <param name="parameters">Control parameters.</param>
        public override void EQ(ImGearRasterPage page, YDB stream, int pageNumber, ImGearCompressions compression, ImGearSavingModes savingMode, ImGearSaveOptions saveOptions, BY parameters)
        {
            ImGearDIB dib = page.DIB;
            UMB.SMB dic = (UMB.SMB)parameters;

            if (compression == ImGearCompressions.Rle)
            {
                dic.I = true;
            }
            else
            {
                dic.I = false;
            }

            if (compression != ImGearCompressions.Uncompressed && compression != ImGearCompressions.Rle)
            {
                ImGearException.ThrowError(ImGearErrorCodes.WrongCompressionType,
                    POB.B(7503));
            }

            using (XY info = base.GQ(page, parameters, compression, saveOptions))
            {
                if (info == null)
                {
                    ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB,
                        POB.B(31), 19, (int)compression);
                }

                UMB.RMB fileInfo = new UMB.RMB();

                KW(page, dic, fileInfo);

                SetAttributesType(ref fileInfo.D.D, info.A.Value);

                //Write image header
                WriteHeader(page, stream, dic, info, fileInfo);

                //Write image scanlines
                WriteScanlines(page, stream, dic, info, fileInfo);

                int reserved = 0;
                ushort softwareVersion;
                ushort extensionSize = 495;
                byte keyColor = 0;
                byte versionLetter = 32;
                byte[] zeros = new byte[424];
                ImGearResolution resolution =
                    (ImGearResolution)page.DIB.ImageResolution;

                resolution.ConvertUnits(ImGearResolutionUnits.Centimetres);

                ushort xResolution = (ushort)resolution.XNumerator;
                ushort yResolution = (ushort)resolution.YNumerator;

                softwareVersion = 0;
                stream.IB(extensionSize);

                for (int i = 0; i < zeros.Length; i++)
                {
                    zeros[i] = 0;
                }

                stream.IB(zeros);
                stream.IB(LBB.A(SoftwareName));
                stream.IB(zeros, 0, 41 - SoftwareName.Length);
                stream.IB(softwareVersion);
                stream.IB(versionLetter);
                stream.IB(keyColor);
                stream.IB(keyColor);
                stream.IB(keyColor);
                stream.IB(keyColor);
                stream.IB(xResolution);
                stream.IB(yResolution);
                stream.IB(zeros, 0, 17);
                stream.IB(reserved);
                stream.IB(zeros, 0, 4);
                stream.IB(LBB.A(FooterSignature));

                int developerOffset = 0;
                int extensionOffset = (int)stream.GB;

                //Write TIFF extension, then file footer
                WriteTiffExtension(stream, fileInfo);
                stream.IB(extensionOffset);
                stream.IB(developerOffset);
                stream.IB(LBB.A(FooterSignature));
            }
        }

        /// <summary>
        /// Helper function for writing the TIFF extension to UMB file.
        /// </summary>
        /// <param name="stream">DataAccess object to operate on.</param>
        /// <param name="fileInfo">UMB data structure containing file information.</param>
        private void WriteTiffExtension(YDB stream, UMB.RMB fileInfo)
        {
            stream.IB((short)fileInfo.D.D.A);
            stream.IB(fileInfo.D.D.B);
            stream.IB(fileInfo.D.D.C);
            stream.IB((short)fileInfo.D.D.D);
            stream.IB((short)fileInfo.D.D.E);
            stream.IB((short)fileInfo.D.D.F);
            stream.IB((short)fileInfo.D.D.G);
            stream.IB((short)fileInfo.D.D.H);
            stream.IB((short)fileInfo.D.D.I);
            stream.IB(fileInfo.D.D.J);
            stream.IB((short)fileInfo.D.D.K);
            stream.IB((short)fileInfo.D.D.L);
            stream.IB((short)fileInfo.D.D.M);
            stream.IB(fileInfo.D.D.N);
            stream.IB((short)fileInfo.D.D.O);
            stream.IB(fileInfo.D.D.P);
            stream.IB((int)fileInfo.D.D.Q);
            stream.IB((short)fileInfo.D.D.R);
            stream.IB((short)fileInfo.D.D.S);
            stream.IB((short)fileInfo.D.D.T);
            stream.IB((short)fileInfo.D.D.U);
            stream.IB((int)fileInfo.D.D.V);
            stream.IB((int)fileInfo.D.D.W);
            stream.IB((int)fileInfo.D.D.X);
            stream.IB(fileInfo.D.D.Y);
        }

        /// <summary>
        /// Creates an empty raster page from the file information
        /// </summary>
        /// <param name="info">an IY object</param>
        /// <returns>returns an ImGearRasterPage described by the file</returns>
        public override ImGearRasterPage UP(IY info)
        {
            UMB.RMB fileInfo = (UMB.RMB)info;
            ImGearResolution resolution;

            resolution = new ImGearResolution();
            resolution.XDenominator = resolution.YDenominator = 1;

            int[] bitsPerChannel = new int[] { 8 };

            ImGearColorSpaceIDs colorSpace = ImGearColorSpaceIDs.Unknown;

            if (fileInfo.CD && fileInfo.D.E.A > 0 && fileInfo.D.D.R > 0)
            {
                resolution.Units = ImGearResolutionUnits.Centimetres;
                resolution.XNumerator = resolution.YNumerator = fileInfo.D.D.R;
            }
            else
            {
                resolution.Units = ImGearResolutionUnits.Inches;
                resolution.XNumerator = resolution.YNumerator = 0;
            }

            if (fileInfo.D.A.K == 1)
            {
                bitsPerChannel = new int[] { 1 };
                colorSpace = ImGearColorSpaceIDs.G;
            }
            else if (fileInfo.D.A.K <= 8)
            {
                bitsPerChannel = new int[] { fileInfo.D.A.K };
                colorSpace = ImGearColorSpaceIDs.I;
            }
            else if (fileInfo.D.A.K < 15 
                || (fileInfo.D.A.K == 16 && fileInfo.D.A.C == 3) 
                || (fileInfo.D.A.K == 15 && fileInfo.D.A.C == 3))
            {
                bitsPerChannel = new int[] { fileInfo.D.A.K };
                colorSpace = ImGearColorSpaceIDs.G;
            }
            else if (fileInfo.D.A.K == 16 
                || fileInfo.D.A.K == 15)
            {
                if ((fileInfo.D.A.L & 15) > 0)
                {
                    bitsPerChannel = new int[] { 5, 5, 5, 1 };
                    switch (fileInfo.D.D.Y)
                    {
                        case 1:
                        case 2:
                            colorSpace = ImGearColorSpaceIDs.RGBEx;
                            break;
                        case 4:
                            colorSpace = ImGearColorSpaceIDs.RGBPA;
                            break;
                        default:
                            colorSpace = ImGearColorSpaceIDs.RGBA;
                            break;
                    }
                }
                else
                {
                    bitsPerChannel = new int[] { 5, 5, 5 };
                    colorSpace = ImGearColorSpaceIDs.RGB;
                }
            }
            else if (fileInfo.D.A.K < 32)
            {
                bitsPerChannel = new int[] { 8, 8, 8 };
                colorSpace = ImGearColorSpaceIDs.RGB;
            }
            else if (fileInfo.D.A.K == 32)
            {
                bitsPerChannel = new int[] { 8, 8, 8, 8 };
                colorSpace = ImGearColorSpaceIDs.RGBA;
            }

            return new ImGearRasterPage(
              fileInfo.D.A.I,                 // Width
              fileInfo.D.A.J,                 // Height

              new ImGearColorSpace(colorSpace), // Color space

              bitsPerChannel,                 // Bits per channel 

              false)
            {
                DIB =
                    {
                        ImageResolution = resolution
                    },

                Metadata =
                    {
                        Child = fileInfo.AL
                    }
            };
        }

        /// <summary>
        /// Has to be overriden to verify that the file is in this file format.
        /// </summary>
        /// <param name="stream">a IDIB object</param>
        /// <returns>True if the file is in this file format, false if it is not</returns>
        public override bool JP(YDB stream)
        {
            if (!stream.KB(18))
                return false;

            byte[] bytes = new byte[18];

            stream.BC = DBB.UMB_LITTLE_ENDIAN;
            stream.OB(-18, UDB.End);

            // Read the TGA signature to verify the format
            stream.MB(bytes, 0, bytes.Length);

            byte[] signature = LBB.A(FooterSignature);
            bool retVal = false;
            if (signature != null && signature.SequenceEqual(bytes))
                retVal = true;
            else if (stream.JB > HeaderLength)
            {
                byte[] tgaHeader;
                tgaHeader = new byte[HeaderLength];
                stream.OB(0, UDB.Begin);
                stream.MB(tgaHeader, 0, tgaHeader.Length);
                switch (tgaHeader[2])
                {
                    case 1:
                    case 9:
                        retVal = tgaHeader[1] == 1 && tgaHeader[16] == 8;
                        break;
                    case 2:
                    case 10:
                        retVal = (tgaHeader[1] == 0 || (tgaHeader[1] == 1 && tgaHeader[7] == tgaHeader[16]))
                            && (tgaHeader[16] == 8 || tgaHeader[16] == 15 || tgaHeader[16] == 16
                            || tgaHeader[16] == 24 || tgaHeader[16] == 32);
                        break;
                    case 3:
                    case 11:
                        retVal = tgaHeader[1] == 0
                            && (tgaHeader[16] == 1 || (tgaHeader[16] > 7 && tgaHeader[16] < 17));
                        break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Creates the metadata tree of the file header.
        /// </summary>
        /// <param name="header">UMB file header.</param>
        private ImGearMetadataTree CreateMetadata(KMB header)
        {
            ImGearMetadataTree yb = new ImGearMetadataTree(ImGearMetadataFormats.TGA, 1);

            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                2, header.A, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                3, header.B, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                4, header.C, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                5, (ushort)header.D, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                6, (ushort)header.E, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                7, header.F, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                8, header.G, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                9, header.H, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                10, header.I, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                11, header.J, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                12, header.K, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                13, header.L, ImGearNativeDataTypes.Byte, false));
            return yb;
        }

        /// <summary>
        /// Creates the metadata tree of the Pegasus extension.
        /// </summary>
        /// <param name="extension">Pegasus extension.</param>
        private ImGearMetadataTree CreateMetadata(PMB extension)
        {
            ImGearMetadataTree yb = new ImGearMetadataTree(ImGearMetadataFormats.TGA, 14);

            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                15, extension.A, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                16, extension.B, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                17, extension.C, ImGearNativeDataTypes.String, true));
            return yb;
        }

        /// <summary>
        /// Creates the metadata tree of the TIFF extension.
        /// </summary>
        /// <param name="extension">TIFF extension.</param>
        private ImGearMetadataTree CreateMetadata(OMB extension)
        {
            ImGearMetadataTree yb = new ImGearMetadataTree(ImGearMetadataFormats.TGA, 18);

            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                119, extension.A, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                20, extension.B, ImGearNativeDataTypes.String, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                21, extension.C, ImGearNativeDataTypes.String, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                22, extension.D, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                23, extension.E, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                24, extension.F, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                25, extension.G, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                26, extension.H, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                27, extension.I, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                28, extension.J, ImGearNativeDataTypes.String, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                29, extension.K, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                30, extension.L, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                31, extension.M, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                32, extension.N, ImGearNativeDataTypes.String, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                33, extension.O, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                34, extension.P, ImGearNativeDataTypes.Byte, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                35, extension.Q, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                36, extension.R, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                37, extension.S, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                38, extension.T, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                39, extension.U, ImGearNativeDataTypes.UShort, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                40, extension.V, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                41, extension.W, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                42, extension.X, ImGearNativeDataTypes.Long, true));
            yb.Children.Add(new ImGearMetadataLeaf(ImGearMetadataFormats.TGA,
                43, extension.Y, ImGearNativeDataTypes.Byte, true));
            return yb;
        }

        /// <summary>
        /// Reads the color correction table.
        /// </summary>
        /// <param name="fileInfo">File information to fill in.</param>
        /// <param name="stream">DIB object to read from.</param>
        private void ReadColorCorrectionTable(UMB.RMB fileInfo, YDB stream)
        {
            try
            {
                stream.OB(fileInfo.D.D.V, UDB.Begin);
                int[] table = new int[1024];
                for (int i = 0; i < table.Length; i++)
                    table[i] = stream.DC();
                fileInfo.D.D.BB = table;
            }
            catch (EndOfStreamException)
            {
            }
        }

        /// <summary>
        /// Reads the thumbnail size and data.
        /// </summary>
        /// <param name="fileInfo">File information to fill in.</param>
        /// <param name="stream">DIB object to read from.</param>
        private void ReadPostageStamp(UMB.RMB fileInfo, YDB stream)
        {
            try
            {
                stream.OB(fileInfo.D.D.W, UDB.Begin);
                fileInfo.D.D.Z = stream.LB();
                fileInfo.D.D.AB = stream.LB();
                byte[] cd;
                cd = new byte[fileInfo.D.D.Z * fileInfo.D.D.AB * ((fileInfo.D.A.K + 7) >> 3)];
                cd = stream.LC(cd.Length);
            }
            catch (EndOfStreamException)
            {
            }
        }

        /// <summary>
        /// Reads the scan line offset table.
        /// </summary>
        /// <param name="fileInfo">File information.</param>
        /// <param name="stream">DIB object to read from.</param>
        private void ReadScanLineTable(UMB.RMB fileInfo, YDB stream)
        {
            try
            {
                stream.OB(fileInfo.D.D.X, UDB.Begin);
                if (fileInfo.D.A.J < 0 || fileInfo.D.A.J > fileInfo.WB - fileInfo.D.D.X)
                    throw new EndOfStreamException();
                long[] offsets = new long[fileInfo.D.A.J];
                for (int i = 0; i < offsets.Length; i++)
                    offsets[i] = stream.FC();
            }
            catch (EndOfStreamException)
            {
            }
        }

        /// <summary>
        /// Reads the TIFF extension.
        /// </summary>
        /// <param name="fileInfo">File information to fill in.</param>
        /// <param name="stream">DIB object to read from.</param>
        /// <param name="readMetadata">Whether metadata is collected.</param>
        private void ReadTiffExtension(UMB.RMB fileInfo, YDB stream, bool readMetadata)
        {
            try
            {
                stream.OB(fileInfo.D.E.A, UDB.Begin);
                fileInfo.D.D.A = stream.DC();
                byte[] cd;
                cd = new byte[41];
                cd = stream.LC(cd.Length);
                fileInfo.D.D.B = cd;
                byte[] ad;
                ad = new byte[324];
                ad = stream.LC(ad.Length);
                fileInfo.D.D.C = ad;
                fileInfo.D.D.D = (ushort)stream.DC();
                fileInfo.D.D.E = (ushort)stream.DC();
                fileInfo.D.D.F = (ushort)stream.DC();
                fileInfo.D.D.G = (ushort)stream.DC();
                fileInfo.D.D.H = (ushort)stream.DC();
                fileInfo.D.D.I = (ushort)stream.DC();
                byte[] bd;
                bd = new byte[41];
                bd = stream.LC(bd.Length);
                fileInfo.D.D.J = bd;
                fileInfo.D.D.K = (ushort)stream.DC();
                fileInfo.D.D.L = (ushort)stream.DC();
                fileInfo.D.D.M = (ushort)stream.DC();
                byte[] bd2;
                bd2 = new byte[41];
                bd2 = stream.LC(bd2.Length);
                fileInfo.D.D.N = bd2;
                fileInfo.D.D.O = stream.DC();
                fileInfo.D.D.P = stream.LB();
                fileInfo.D.D.Q = stream.FC();
                fileInfo.D.D.R = (ushort)stream.DC();
                fileInfo.D.D.S = (ushort)stream.DC();
                fileInfo.D.D.T = (ushort)stream.DC();
                fileInfo.D.D.U = (ushort)stream.DC();
                fileInfo.D.D.V = (uint)stream.FC();
                fileInfo.D.D.W = (uint)stream.FC();
                fileInfo.D.D.X = (uint)stream.FC();
                fileInfo.D.D.Y = stream.LB();
                if (readMetadata)
                    fileInfo.AL.Children.Add(CreateMetadata(fileInfo.D.D));
            }
            catch (EndOfStreamException)
            {
            }
        }

        /// <summary>
        /// Reads the header extension chain.
        /// </summary>
        /// <param name="fileInfo">File information to fill in.</param>
        /// <param name="stream">DIB object to read from.</param>
        private void ReadExtensionChain(UMB.RMB fileInfo, YDB stream)
        {
            try
            {
                stream.OB(fileInfo.D.E.B, UDB.Begin);
                fileInfo.D.C.A = stream.DC();
                if (fileInfo.D.C.A < 0 || fileInfo.D.C.A > fileInfo.WB - stream.GB)
                    throw new EndOfStreamException();
                UMB.MMB[] chain = new UMB.MMB[fileInfo.D.C.A];
                long position;
                for (int i = 0; i < fileInfo.D.C.A; i++)
                {
                    chain[i].A = stream.DC();
                    chain[i].B = stream.FC();
                    chain[i].C = stream.FC();
                    position = stream.GB;
                    if (chain[i].B < 0 || chain[i].C < 0 || chain[i].C > fileInfo.WB - chain[i].B)
                        throw new EndOfStreamException();
                    stream.OB(chain[i].B, UDB.Begin);
                    byte[] cd;
                    cd = new byte[chain[i].C];
                    cd = stream.LC(cd.Length);
                    chain[i].D = cd;
                    stream.OB(position, UDB.Begin);
                }

                fileInfo.D.C.B = chain;
            }
            catch (EndOfStreamException)
            {
            }
        }

        /// <summary>
        /// Reads the image color table.
        /// </summary>
        /// <param name="fileInfo">File information.</param>
        /// <param name="stream">DIB object to read from.</param>
        /// <returns>The color table of the image.</returns>
        private ImGearRGBQuad[] ReadColorTable(UMB.RMB fileInfo, YDB stream)
        {
            ImGearRGBQuad[] palette = new ImGearRGBQuad[256];

            palette = new ImGearRGBQuad[256];
            for (int i = 0; i < 256; i++)
                palette[i].Red = palette[i].Green = palette[i].Blue = (byte)i;

            if (fileInfo.D.A.B > 0)
            {
                int length = ((fileInfo.D.A.F + 7) >> 3) * fileInfo.D.A.E;
                byte[] cd = new byte[length];
                cd = stream.LC(length);
                int count = fileInfo.D.A.E + fileInfo.D.A.D < 256 ? fileInfo.D.A.E + fileInfo.D.A.D : 256;
                palette = new ImGearRGBQuad[count];
                int hd = 0;
                switch (fileInfo.D.A.F)
                {
                    case 8:
                        palette = new ImGearRGBQuad[count];
                        for (int i = fileInfo.D.A.D; i < count; i++)
                        {
                            palette[i].Red = palette[i].Green = palette[i].Blue = cd[hd];
                            hd++;
                        }
                        break;
                    case 15:
                    case 16:
                        for (int i = fileInfo.D.A.D; i < count; i++)
                        {
                            palette[i].Blue = (byte)((cd[hd + 1] & 62) << 2);
                            palette[i].Green = (byte)(((cd[hd] & 7) << 5) | ((cd[hd + 1] & 192) >> 3));
                            palette[i].Red = (byte)(cd[hd] & 248);
                            hd += 2;
                        }
                        break;
                    case 24:
                        for (int i = fileInfo.D.A.D; i < count; i++)
                        {
                            palette[i].Blue = cd[hd++];
                            palette[i].Green = cd[hd++];
                            palette[i].Red = cd[hd++];
                        }
                        break;
                    case 32:
                        for (int i = fileInfo.D.A.D; i < count; i++)
                        {
                            palette[i].Blue = cd[hd++];
                            palette[i].Green = cd[hd++];
                            palette[i].Red = cd[hd++];
                            palette[i].Reserved = cd[hd++];
                        }
                        break;
                }
            }
            if ((fileInfo.D.A.B == 0 && fileInfo.D.A.C == 3) || fileInfo.D.A.C == 11)
            {
                palette = new ImGearRGBQuad[256];
                for (int i = 0; i < 256; i++)
                    palette[i].Red = palette[i].Green = palette[i].Blue = (byte)i;
            }
            return palette;
        }

        /// <summary>
        /// Reads the file header, color table and extensions.
        /// </summary>
        /// <param name="stream">DIB object to read from.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="readMetadata">Whether metadata is collected.</param>
        /// <param name="parameters">Control parameters.</param>
        /// <returns>The file information.</returns>
        public override IY RP(YDB stream, int pageNumber, bool readMetadata, BY parameters)
        {
            UMB.RMB cd = new UMB.RMB();
            stream.OB(0, UDB.End);
            cd.WB = stream.GB;
            stream.OB(0, UDB.Begin);
            cd.D.A.A = stream.LB();
            cd.D.A.B = stream.LB();
            cd.D.A.C = stream.LB();
            cd.D.A.D = stream.DC();
            cd.D.A.E = stream.DC();
            cd.D.A.F = stream.LB();
            cd.D.A.G = stream.DC();
            cd.D.A.H = stream.DC();
            cd.D.A.I = stream.DC();
            cd.D.A.J = stream.DC();
            cd.D.A.K = stream.LB();
            cd.D.A.L = stream.LB();
            if (readMetadata)
            {
                cd.AL = new ImGearMetadataTree(ImGearMetadataFormats.TGA, 19);
                cd.AL.Children.Add(CreateMetadata(cd.D.A));
            }
            if (cd.D.A.A > 0)
            {
                byte[] id = new byte[cd.D.A.A];
                for (int i = 0; i < id.Length; i++)
                    id[i] = 0;

                id = stream.LC(id.Length);
                cd.D.B.A = id;
            }
            cd.CL = ReadColorTable(cd, stream);
            cd.BD = stream.GB;

            stream.OB(-26, UDB.End);
            cd.D.E.A = (uint)stream.FC();
            cd.D.E.B = (uint)stream.FC();
            String kd = FooterSignature.TrimEnd(new char[1]);
            byte[] hd = stream.LC(kd.Length);
            cd.D.E.C = hd;
            if (string.CompareOrdinal(LBB.E(hd.Length, hd, 0), kd) == 0)
            {
                cd.CD = true;
            }
            else
            {
                cd.CD = false;
            }
            if (readMetadata)
                cd.AL.Children.Add(CreateMetadata(cd.D.E));
            if (cd.CD)
            {
                if (cd.D.E.B > 0)
                    ReadExtensionChain(cd, stream);
                if (cd.D.E.A > 0)
                    ReadTiffExtension(cd, stream, readMetadata);
                if (cd.D.D.X > 0)
                    ReadScanLineTable(cd, stream);
                if (cd.D.D.W > 0)
                    ReadPostageStamp(cd, stream);
                if (cd.D.D.V > 0)
                    ReadColorCorrectionTable(cd, stream);
            }
            return cd;
        }

        /// <summary>
        /// Reads the raster lines of a page from file.
        /// </summary>
        /// <param name="page">Page to fill.</param>
        /// <param name="stream">DIB object to read from.</param>
        /// <param name="info">File information.</param>
        public override void TP(ImGearRasterPage page, YDB stream, IY info)
        {
            UMB.RMB fileInfo = (UMB.RMB)info;
            stream.OB(fileInfo.BD, UDB.Begin);
            ImGearDIB dib = page.DIB;
            bool compressed = false;
            if (fileInfo.D.A.C > 8 && fileInfo.D.A.C < 12)
            {
                compressed = true;
            }

            int orientation = (fileInfo.D.A.L >> 4) & 3;
            bool bottomUp = (orientation & 2) <= 0;
            bool rightToLeft = (orientation & 1) > 0;
            int bytesPerPixel = (fileInfo.D.A.K + 7) >> 3;
            int rowSize = fileInfo.D.A.K == 1 ? (dib.Width + 7) >> 3 : dib.Width * bytesPerPixel;
            byte[] buffer = new byte[rowSize];
            TZ decoder = new NZ(ImGearFormats.TGA, bytesPerPixel);

            for (int row = 0; row < dib.Height; row++)
            {
                int line = bottomUp ? dib.Height - 1 - row : row;
                byte[] bytes = null;
                short[] words = null;
                ImGearArrayRef raster = dib.GetRaster(line);
                if (dib.BitsPerChannel > 8)
                {
                    words = (short[])raster.Content;
                }
                else
                {
                    bytes = (byte[])raster.Content;
                }

                try
                {
                    if (compressed)
                    {
                        decoder.DB(stream, buffer, 0, rowSize);
                    }
                    else
                    {
                        buffer = stream.LC(rowSize);
                    }
                }
                catch (EndOfStreamException)
                {
                    ImGearWarning.D(ImGearErrorCodes.CorruptedFile, POB.B(7624));
                }

                switch (fileInfo.D.A.K)
                {
                    case 8:
                        for (int x = 0; x < dib.Width; x++)
                        {
                            if (rightToLeft)
                            {
                                bytes[raster.Offset + x] = buffer[dib.Width - x - 1];
                            }
                            else
                            {
                                bytes[raster.Offset + x] = buffer[x];
                            }
                        }
                        break;
                    case 9:
                    case 10:
                    case 11:
                    case 12:
                    case 13:
                    case 14:
                    case 15:
                    case 16:
                        {
                            short[] pixels = UAB.C(buffer.Length / 2, buffer, 0, DBB.UMB_LITTLE_ENDIAN);
                            short pixel;
                            if (rightToLeft)
                            {
                                for (int x = 0; x < fileInfo.D.A.I / 2; x++)
                                {
                                    pixel = pixels[fileInfo.D.A.I - x - 1];
                                    pixels[fileInfo.D.A.I - x - 1] = pixels[x];
                                    pixels[x] = pixel;
                                }
                            }

                            if (dib.ColorSpace.Value == ImGearColorSpaceIDs.G)
                            {
                                Array.Copy(pixels, 0, words, raster.Offset, fileInfo.D.A.I);
                                break;
                            }

                            int position = 0;
                            for (int x = 0; x < fileInfo.D.A.I; x++)
                            {
                                pixel = pixels[x];
                                bytes[raster.Offset + position++] = (byte)((pixel >> 10) & 31);
                                bytes[raster.Offset + position++] = (byte)((pixel >> 5) & 31);
                                bytes[raster.Offset + position++] = (byte)(pixel & 31);
                                if (dib.ColorSpace.ContainsAlpha || dib.ColorSpace.ContainsExtra)
                                {
                                    bytes[raster.Offset + position++] = (byte)(pixel >> 15);
                                }
                            }
                            break;
                        }
                    case 24:
                        {
                            int length = dib.Width * 3;
                            int y = 0;
                            while (y < length)
                            {
                                if (rightToLeft)
                                {
                                    for (int z = 0; z < 3; z++)
                                    {
                                        bytes[raster.Offset + y] = buffer[length - 1 - y];
                                        y++;
                                    }
                                }
                                else
                                {
                                    bytes[raster.Offset + y] = buffer[y + 2];
                                    bytes[raster.Offset + y + 1] = buffer[y + 1];
                                    bytes[raster.Offset + y + 2] = buffer[y];
                                    y += 3;
                                }
                            }
                            break;
                        }
                    case 32:
                        {
                            int source = fileInfo.D.A.I * 4 - 1;
                            int target = 0;
                            int forward = 0;
                            for (int x = 0; x < fileInfo.D.A.I; x++)
                            {
                                if (rightToLeft)
                                {
                                    bytes[raster.Offset + target] = buffer[source - 1];
                                    bytes[raster.Offset + target + 1] = buffer[source - 2];
                                    bytes[raster.Offset + target + 2] = buffer[source - 3];
                                    bytes[raster.Offset + target + 3] = buffer[source];
                                    source -= 4;
                                }
                                else
                                {
                                    bytes[raster.Offset + target] = buffer[forward + 2];
                                    bytes[raster.Offset + target + 1] = buffer[forward + 1];
                                    bytes[raster.Offset + target + 2] = buffer[forward];
                                    bytes[raster.Offset + target + 3] = buffer[forward + 3];
                                    forward += 4;
                                }
                                target += 4;
                            }
                            break;
                        }
                    default:
                        for (int x = 0; x < dib.Width; x++)
                        {
                            bytes[raster.Offset + x] = buffer[x];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Reads the thumbnail information of the file.
        /// </summary>
        /// <param name="stream">DIB object to read from.</param>
        /// <param name="pageNumber">Page number.</param>
        /// <param name="readMetadata">Whether metadata is collected.</param>
        /// <param name="parameters">Control parameters.</param>
        /// <returns>The thumbnail information, or null if the file has no thumbnail.</returns>
        public override JY ZP(YDB stream, int pageNumber, bool readMetadata, BY parameters)
        {
            UMB.TMB kd = new UMB.TMB();
            kd.DD = (UMB.RMB)RP(stream, pageNumber, false, parameters);
            if (kd.DD.D.D.W > 0)
            {
                stream.OB(kd.DD.D.D.W, UDB.Begin);
                kd.DD.D.A.I = stream.LB();
                kd.DD.D.A.J = stream.LB();
                kd.DD.BD = stream.GB;
                if (kd.DD.D.A.C > 8 && kd.DD.D.A.C < 12)
                    kd.DD.D.A.C -= 8;
                kd.DD.AL = new ImGearMetadataTree(ImGearMetadataFormats.TGA, 19);
                ((IY)kd).CL = kd.DD.CL;
            }
            else
            {
                kd = null;
            }
            return kd;
        }

        /// <summary>
        /// Creates the thumbnail page.
        /// </summary>
        /// <param name="thumbnail">Thumbnail information.</param>
        /// <returns>The thumbnail page, or null.</returns>
        public override ImGearRasterPage BQ(JY thumbnail)
        {
            ImGearRasterPage pm = null;
            if (thumbnail != null)
            {
                UMB.TMB jd = (UMB.TMB)thumbnail;
                pm = UP(jd.DD);
            }
            return pm;
        }

        /// <summary>
        /// Reads the raster lines of the thumbnail page.
        /// </summary>
        /// <param name="page">Thumbnail page to fill.</param>
        /// <param name="stream">DIB object to read from.</param>
        /// <param name="thumbnail">Thumbnail information.</param>
        public override void AQ(ImGearRasterPage page, YDB stream, JY thumbnail)
        {
            if (thumbnail != null)
            {
                UMB.TMB pm = (UMB.TMB)thumbnail;
                TP(page, stream, pm.DD);
            }
        }
    }
}

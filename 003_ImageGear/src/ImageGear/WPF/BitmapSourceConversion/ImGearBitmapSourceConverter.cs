/*
 * Converts images in both directions between WPF BitmapSource objects and ImGear pages. On import,
 * CreatePage asks the format table which pixel layout matches the media format and allocates a
 * raster page of that layout. FillPage then copies the source one row at a time through a
 * ScanlineConverter and carries over the palette, the resolution and, for 40- and 80-bit formats,
 * a mask channel description. On export, the layout is read from the page's DIB and the table
 * supplies the media format and the converter, and the rows are packed into a buffer whose rows
 * are 32-bit aligned. Thumbnails are exported as a System.Drawing bitmap and turned into a
 * BitmapSource through an HBITMAP.
 */
namespace ImageGear.WPF.BitmapSourceConversion
{
    using A;
    using ImageGear.Core;
    using ImageGear.Processing;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    public class ImGearBitmapSourceConverter
    {
        /// <summary>
        /// Each converter has its own table and uses it for lookups in both directions and to
        /// choose scanline converters.
        /// </summary>
        internal PixelFormatTable m_FormatMap;

        public ImGearBitmapSourceConverter()
        {
            m_FormatMap = new PixelFormatTable();
        }

        /// <summary>
        /// Repeats the single bit depth once per channel, so 3 channels at 8 bits give {8, 8, 8}
        /// and 0 channels give an empty array.
        /// </summary>
        private static int[] GetBitsPerChannel(ImagePixelFormat format)
        {
            int[] numArray = new int[format.ChannelCount];
            for (int num = 0; num < format.ChannelCount; num++)
            {
                numArray[num] = format.BitsPerChannel;
            }
            return numArray;
        }

        internal ImGearPage CreatePage(BitmapSource bitmapSource)
        {
            ImagePixelFormat format = m_FormatMap.GetImageFormat(bitmapSource.Format);
            int[] bitsPerChannel = GetBitsPerChannel(format);
            ImGearColorSpace space = new ImGearColorSpace(format.ColorSpace);
            return new ImGearRasterPage(bitmapSource.PixelWidth, bitmapSource.PixelHeight, space, bitsPerChannel, true);
        }

        public ImGearPage ImGearPageFromBitmapSource(BitmapSource bitmapSource)
        {
            ImGearPage dest = this.CreatePage(bitmapSource);
            if (dest != null)
            {
                // The page was sized from this same source, so FillPage can copy every row into
                // it.
                this.FillPage(bitmapSource, dest);
                ImGearLicense.M(ImGearLicenseFeature.ART, 1);
            }
            return dest;
        }

        /// <summary>
        /// The source alpha is kept in Reserved, so palette transparency is carried into the page.
        /// </summary>
        private ImGearRGBQuad[] PaletteFromBitmapPalette(BitmapPalette palette)
        {
            ImGearRGBQuad[] quadArray = new ImGearRGBQuad[palette.Colors.Count];
            for (int i = 0; i < palette.Colors.Count; i++)
            {
                quadArray[i].Red = palette.Colors[i].R;
                quadArray[i].Green = palette.Colors[i].G;
                quadArray[i].Blue = palette.Colors[i].B;
                quadArray[i].Reserved = palette.Colors[i].A;
            }
            return quadArray;
        }

        /// <summary>
        /// Reserved is dropped and every exported palette entry is fully opaque.
        /// </summary>
        private BitmapPalette BitmapPaletteFromPage(ImGearPage page)
        {
            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>(0);

            for (int i = 0; i < page.DIB.Palette.GetLength(0); i++) {
                ImGearRGBQuad rgbQuad = page.DIB.Palette[i];
                colors.Add(System.Windows.Media.Color.FromArgb(0xff, rgbQuad.Red, rgbQuad.Green, rgbQuad.Blue));
            }
            return new BitmapPalette(colors);
        }

        internal void FillPage(BitmapSource bitmapSource, ImGearPage page)
        {
            ScanlineConverter converter = ScanlineConverter.FromMediaFormat(bitmapSource.Format, m_FormatMap);

            // Bits per row are rounded up to a multiple of 32 and then turned into bytes. For
            // example, 10 pixels at 24 bpp give 240 bits, 240 + 31 = 271, 271 & -32 = 256 bits,
            // and 256 >> 3 = 32 bytes.
            int stride = bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel + 0x1f & -32;
            stride = stride >> 3;
            // The palette is set before any rows are written, and it is left unchanged when the
            // source has none.
            if (bitmapSource.Palette != null)
            {
                page.DIB.Palette = this.PaletteFromBitmapPalette(bitmapSource.Palette);
            }

            // Holds one source row, with one channel per mask and the bits per pixel split evenly
            // between them, so 24 bpp with 3 masks gives 8 bits per channel.
            ImGearPixelArray srcPixels = new ImGearPixelArray(bitmapSource.PixelWidth, bitmapSource.Format.Masks.Count, bitmapSource.Format.BitsPerPixel / bitmapSource.Format.Masks.Count);
            ImGearPixelArray destPixels = new ImGearPixelArray(page.DIB.Width, page.DIB.ChannelCount, page.DIB.BitsPerChannel);
            int pixelHeight = 0;
            while (pixelHeight < bitmapSource.PixelHeight)
            {
                // Copies only row y into the single-row buffer. The rectangle uses the page width,
                // which equals PixelWidth when the page came from CreatePage.
                bitmapSource.CopyPixels(new System.Windows.Int32Rect(0, pixelHeight, page.DIB.Width, 1), srcPixels.A, stride, 0);
                converter.Convert(srcPixels, destPixels, (uint)bitmapSource.PixelWidth);
                // The converted row is written at column 0 of the same row index, and the same two
                // row arrays are reused on every pass.
                page.DIB.UpdateRowFrom(0, pixelHeight, destPixels);
                pixelHeight++;
            }
            // When DpiX or DpiY is 0, 96 dpi is used. Other values are truncated, so 72.9 becomes
            // 72, and they are stored as the fraction value/1 in inches.
            int dpiX = 0x60;
            int dpiY = 0x60;
            if (bitmapSource.DpiX != 0.0)
            {
                dpiX = (int)bitmapSource.DpiX;
            }
            if (bitmapSource.DpiY != 0.0)
            {
                dpiY = (int)bitmapSource.DpiY;
            }
            ImGearResolution imGearResolution = new ImGearResolution(dpiX, 1, dpiY, 1, ImGearResolutionUnits.INCHES);
            page.DIB.ImageResolution = imGearResolution;
            ImGearExtraChannelInfo[] extraChannelInfo = GetExtraChannelInfo(bitmapSource.Format);
            // This is assigned even when it is null, which replaces any channel info the page
            // already had.
            page.DIB.ExtraChannelInfo = extraChannelInfo;
        }

        internal static ImGearExtraChannelInfo[] GetExtraChannelInfo(System.Windows.Media.PixelFormat format)
        {
            ImGearExtraChannelInfo[] extraChannelInfo = null;
            // Only 40- and 80-bit-per-pixel formats get a description, for one extra channel.
            // Every other format returns null.
            if (format.BitsPerPixel == 40 || format.BitsPerPixel == 80)
            {
                extraChannelInfo = CreateExtraChannelInfo(1);
            }
            return extraChannelInfo;
        }

        internal static ImGearExtraChannelInfo[] CreateExtraChannelInfo(int count)
        {
            ImGearExtraChannelInfo[] infoArray = new ImGearExtraChannelInfo[count];
            for (int i = 0; i < count; i++)
            {
                // Each mask gets a 3-channel, 16-bit RGB color of (0xffff, 0, 0), coverage mode
                // and opacity 50. Its name is the string from KLE.B(0x71d) followed by the 1-based
                // index, so the second entry ends in "2".
                ImGearPixel color = new ImGearPixel(3, 0x10);
                color[0] = 0xffff;
                color[1] = 0;
                color[2] = 0;
                infoArray[i] = new ImGearMaskColorChannelInfo(ImGearMaskChannelModes.IMCM_COVERAGE, new ImGearColorSpace(ImGearColorSpaceIDs.IGC_RGB), color);
                ((ImGearColorChannelInfo)(infoArray[i] as ImGearMaskColorChannelInfo)).Opacity = 50;
                infoArray[i].Name = KLE.B(0x71d) + (i + 1).ToString();
            }
            return infoArray;
        }

        /// <summary>
        /// Returns the source unchanged when the table supports its format. Otherwise it wraps the
        /// source in a FormatConvertedBitmap that targets the table's replacement format. Source
        /// and DestinationFormat must be set between BeginInit and EndInit.
        /// </summary>
        internal BitmapSource ConvertToSupportedFormat(BitmapSource bitmapSource)
        {
            BitmapSource source = null;
            PixelFormat format = bitmapSource.Format;
            if (m_FormatMap.IsSupported(format))
            {
                source = bitmapSource;
            }
            else
            {
                PixelFormat pixelFormat = m_FormatMap.ToSupportedFormat(format);
                FormatConvertedBitmap bitmap = new FormatConvertedBitmap();
                bitmap.BeginInit();
                bitmap.Source = bitmapSource;
                bitmap.DestinationFormat = pixelFormat;
                bitmap.EndInit();
                source = bitmap;
            }
            return source;
        }

        /// <summary>
        /// A binary page of depth 1, 2 or 4 maps to the StandardPixelFormats Gray entry of that
        /// depth, and a gray page of those depths maps to the Indexed entry.
        /// </summary>
        private static ImagePixelFormat GetPixelFormatInfo(ImGearPage page)
        {
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.IGC_BINARY)
            {
                if (page.DIB.BitDepth == 1)
                {
                    return StandardPixelFormats.Gray1;
                }
                if (page.DIB.BitDepth == 2)
                {
                    return StandardPixelFormats.Gray2;
                }
                if (page.DIB.BitDepth == 4)
                {
                    return StandardPixelFormats.Gray4;
                }
            }
            else if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.IGC_GRAY)
            {
                if (page.DIB.BitDepth == 1)
                {
                    return StandardPixelFormats.Indexed1;
                }
                if (page.DIB.BitDepth == 2)
                {
                    return StandardPixelFormats.Indexed2;
                }
                if (page.DIB.BitDepth == 4)
                {
                    return StandardPixelFormats.Indexed4;
                }
            }
            // All other cases are described directly from the DIB's color space, channel count and
            // bits per channel. This includes the other depths, such as 8-bit gray.
            return new ImagePixelFormat(page.DIB.ColorSpace.Value, page.DIB.ChannelCount, page.DIB.BitsPerChannel);
        }

        public BitmapSource ThumbnailFromImGearPage(ImGearPage page, int thumbnailWidth, int thumbnailHeight, System.Windows.Media.Color color,
            int ppmX, int ppmY, ImGearInterpolationOptions interpolation)
        {
            // The WPF color is rebuilt as a System.Drawing color with its alpha kept.
            System.Drawing.Color fillColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
            System.Drawing.Bitmap originalBitmap = Thumbnail(page, thumbnailWidth, thumbnailHeight, fillColor, ppmX, ppmY, interpolation);
            // Null means the page could not be made into a raster page, and it is passed back to
            // the caller as null.
            if (originalBitmap == null)
            {
                return null;
            }
            return BitmapSourceFromBitmap(originalBitmap);
        }

        /// <summary>
        /// Makes a WPF bitmap of the page: the page's pixel format is mapped to the media format
        /// the format table pairs it with, each row is converted by the scanline converter for
        /// it, and the page's palette and resolution (96 dpi when it has none) are carried over.
        /// </summary>
        public BitmapSource BitmapSourceFromImGearPage(ImGearPage page)
        {
            ImagePixelFormat pixels = GetPixelFormatInfo(page);
            PixelFormat mediaFormat = m_FormatMap.GetMediaFormat(pixels);
            ScanlineConverter converter = ScanlineConverter.FromImageFormat(pixels, m_FormatMap);

            int width = page.DIB.Width;
            int height = page.DIB.Height;
            // Rows are aligned to 32 bits, as in FillPage.
            int stride = (width * mediaFormat.BitsPerPixel + 0x1f & -32) >> 3;
            // Holds height rows of stride bytes each, and any padding at the end of a row stays
            // zero.
            byte[] buffer = new byte[stride * height];

            ImGearPixelArray destPixels = new ImGearPixelArray(width, mediaFormat.Masks.Count, mediaFormat.BitsPerPixel / mediaFormat.Masks.Count);
            for (int y = 0; y < height; y++)
            {
                ImGearPixelArray srcPixels = page.DIB.GetRowCopy(0, y, width);
                converter.Convert(srcPixels, destPixels, (uint)width);
                // Copies at most stride bytes from the converted row. A shorter row array copies
                // only its own length, so no write reaches the next row.
                System.Buffer.BlockCopy(destPixels.A, 0, buffer, y * stride, Math.Min(stride, System.Buffer.ByteLength(destPixels.A)));
            }

            double dpiX = page.DIB.GetResolutionX();
            double dpiY = page.DIB.GetResolutionY();
            if (dpiX <= 0.0)
                dpiX = 96.0;
            if (dpiY <= 0.0)
                dpiY = 96.0;

            BitmapPalette palette = null;
            // Only the four indexed media formats take a palette built from the page. All other
            // formats pass null to BitmapSource.Create.
            if (mediaFormat == PixelFormats.Indexed1 || mediaFormat == PixelFormats.Indexed2 || mediaFormat == PixelFormats.Indexed4 || mediaFormat == PixelFormats.Indexed8)
                palette = BitmapPaletteFromPage(page);

            return BitmapSource.Create(width, height, dpiX, dpiY, mediaFormat, palette, buffer, stride);
        }

        /// <summary>
        /// Used to free the GDI bitmap that GetHbitmap creates.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeleteObject(IntPtr hObject);

        public BitmapSource BitmapSourceFromBitmap(System.Drawing.Bitmap bitmap)
        {
            // GetHbitmap creates a GDI object that this method owns. The finally block deletes it
            // whether or not the BitmapSource is created.
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }

        private static System.Drawing.Bitmap Thumbnail(ImGearPage page, int thumbnailWidth, int thumbnailHeight, System.Drawing.Color color, int ppmX, int ppmY, ImGearInterpolationOptions interpolation)
        {
            // A vector page is replaced by its raster version first. Any page that is still not
            // raster gives null.
            if (page is ImGearVectorPage)
            {
                page = ((ImGearVectorPage)page).Rasterize();
            }
            if (!(page is ImGearRasterPage))
            {
                return null;
            }
            int width = page.DIB.Width;
            int height = page.DIB.Height;
            ImGearRectangle rectangle = new ImGearRectangle(width, height);
            ImGearRectangle rectangle2 = new ImGearRectangle(width, height);
            ImGearRGBQuad fillColor;
            // Without positive box and page sizes the output keeps the page size. Otherwise one
            // scale keeps the aspect ratio: a 1000x500 page in a 200x200 box gives min(0.2, 0.4) =
            // 0.2, which makes it 200x100.
            if ((thumbnailWidth > 0) && (thumbnailHeight > 0) && ((page.DIB.Width > 0) && (page.DIB.Height > 0)))
            {
                float scale = Math.Min((float)(((float)thumbnailWidth) / page.DIB.Width), (float)(((float)thumbnailHeight) / page.DIB.Height));
                rectangle2 = new ImGearRectangle((int)(width * scale), (int)(height * scale));
            }
            // Only Color.Empty itself selects black, and the fill keeps R, G and B but drops
            // alpha.
            if (color != System.Drawing.Color.Empty)
            {
                fillColor = new ImGearRGBQuad(color.R, color.G, color.B);
            }
            else
            {
                fillColor = new ImGearRGBQuad(0, 0, 0);
            }
            return ImGearRasterProcessing.ExportUntracked((ImGearRasterPage)page, rectangle, rectangle2, rectangle2, interpolation, fillColor, ppmX, ppmY);
        }
    }
}

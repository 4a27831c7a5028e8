namespace A {
    using System;
    using System.Windows.Media;
    
    
    /// <summary>Predefined image pixel formats.</summary>
    internal class StandardPixelFormats
    {
        public StandardPixelFormats()
        {
        }

        /// <summary>
        /// Each entry gives the color space, the channel count and the bits per channel. The
        /// indexed formats use the bilevel color space and differ only in their bit depth.
        /// </summary>
        internal static ImagePixelFormat Indexed1 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Bilevel, 1, 1);

        internal static ImagePixelFormat Indexed2 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Bilevel, 1, 2);

        internal static ImagePixelFormat Indexed4 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Bilevel, 1, 4);

        internal static ImagePixelFormat Indexed8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Bilevel, 1, 8);

        internal static ImagePixelFormat Gray1 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Gray, 1, 1);

        internal static ImagePixelFormat Gray2 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Gray, 1, 2);

        internal static ImagePixelFormat Gray4 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Gray, 1, 4);

        internal static ImagePixelFormat Gray8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Gray, 1, 8);

        internal static ImagePixelFormat Gray16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.Gray, 1, 16);

        internal static ImagePixelFormat Rgb24 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGB, 3, 8);

        internal static ImagePixelFormat Rgb48 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGB, 3, 16);

        internal static ImagePixelFormat Rgba32 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGBA, 4, 8);

        internal static ImagePixelFormat Rgba64 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGBA, 4, 16);

        internal static ImagePixelFormat PremultipliedRgba32 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGBPA, 4, 8);

        internal static ImagePixelFormat PremultipliedRgba64 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RGBPA, 4, 16);

        internal static ImagePixelFormat Cmyk32 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.CMYK, 4, 8);

        internal static ImagePixelFormat Cmyk64 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.CMYK, 4, 16);

        /// <summary>
        /// This uses the paletted RGB space with five channels of 8 bits, 40 bits in all.
        /// FindImageFormat returns it for any media format of 40 bits per pixel that has no pair in
        /// the table.
        /// </summary>
        internal static ImagePixelFormat Paletted40 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.PalettedRGB, 5, 8);

        internal static ImagePixelFormat Paletted80 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.PalettedRGB, 5, 16);

        /// <summary>
        /// The raw data entries take channel counts from 3 to 9. None of them is listed in
        /// formatPairs, so ResolvePixels finds no raw data entry there and caps the channel count
        /// at 0.
        /// </summary>
        internal static ImagePixelFormat RawData3x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 3, 8);

        internal static ImagePixelFormat RawData4x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 4, 8);

        internal static ImagePixelFormat RawData5x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 5, 8);

        internal static ImagePixelFormat RawData6x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 6, 8);

        internal static ImagePixelFormat RawData7x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 7, 8);

        internal static ImagePixelFormat RawData8x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 8, 8);

        internal static ImagePixelFormat RawData9x8 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 9, 8);

        internal static ImagePixelFormat RawData3x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 3, 16);

        internal static ImagePixelFormat RawData4x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 4, 16);

        internal static ImagePixelFormat RawData5x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 5, 16);

        internal static ImagePixelFormat RawData6x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 6, 16);

        internal static ImagePixelFormat RawData7x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 7, 16);

        internal static ImagePixelFormat RawData8x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 8, 16);

        internal static ImagePixelFormat RawData9x16 = new ImagePixelFormat(ImageGear.Core.ImGearColorSpaceIDs.RAWDATA, 9, 16);
    }
    
    /// <summary>Implements a table of supported pixel formats.</summary>
    internal class PixelFormatTable
    {
        
        /// <summary>A media pixel format and image pixel format pairs array</summary>
        protected FormatPair[] formatPairs;

        /// <summary>Media pixel formats with the supported formats they are converted to.</summary>
        protected ConversionPair[] conversionPairs;

        /// <summary>Pixel format map. </summary>
        public PixelFormatTable()
        {
            // Lookups walk this array from the end. When a media format appears twice, the pair
            // nearer the end wins, and the same holds for an image format. For example, BlackWhite
            // resolves to Gray1, while Indexed1 pixels resolve to the media format Indexed1, not
            // BlackWhite.
            this.formatPairs = new FormatPair[] {
                    new FormatPair(System.Windows.Media.PixelFormats.BlackWhite, StandardPixelFormats.Indexed1),
                    new FormatPair(System.Windows.Media.PixelFormats.BlackWhite, StandardPixelFormats.Gray1),
                    new FormatPair(System.Windows.Media.PixelFormats.Gray8, StandardPixelFormats.Gray8),
                    new FormatPair(System.Windows.Media.PixelFormats.Gray16, StandardPixelFormats.Gray16),
                    new FormatPair(System.Windows.Media.PixelFormats.Bgr24, StandardPixelFormats.Rgb24),
                    new FormatPair(System.Windows.Media.PixelFormats.Rgb24, StandardPixelFormats.Rgb24),
                    new FormatPair(System.Windows.Media.PixelFormats.Bgra32, StandardPixelFormats.Rgba32),
                    new FormatPair(System.Windows.Media.PixelFormats.Pbgra32, StandardPixelFormats.PremultipliedRgba32),
                    new FormatPair(System.Windows.Media.PixelFormats.Rgb48, StandardPixelFormats.Rgb48),
                    new FormatPair(System.Windows.Media.PixelFormats.Rgba64, StandardPixelFormats.Rgba64),
                    new FormatPair(System.Windows.Media.PixelFormats.Prgba64, StandardPixelFormats.PremultipliedRgba64),
                    new FormatPair(System.Windows.Media.PixelFormats.Cmyk32, StandardPixelFormats.Cmyk32),
                    new FormatPair(System.Windows.Media.PixelFormats.Indexed1, StandardPixelFormats.Indexed1),
                    new FormatPair(System.Windows.Media.PixelFormats.Indexed2, StandardPixelFormats.Indexed2),
                    new FormatPair(System.Windows.Media.PixelFormats.Indexed4, StandardPixelFormats.Indexed4),
                    new FormatPair(System.Windows.Media.PixelFormats.Indexed8, StandardPixelFormats.Indexed8),
                    new FormatPair(System.Windows.Media.PixelFormats.Gray2, StandardPixelFormats.Gray2),
                    new FormatPair(System.Windows.Media.PixelFormats.Gray4, StandardPixelFormats.Gray4)};

            // These are formats with no direct image counterpart. Each maps to the nearest listed
            // format of the same kind, and pixel data must be converted into the destination
            // format before it reaches the image.
            conversionPairs = new ConversionPair[] {
                    new ConversionPair(System.Windows.Media.PixelFormats.Bgr555, System.Windows.Media.PixelFormats.Rgb24),
                    new ConversionPair(System.Windows.Media.PixelFormats.Bgr565, System.Windows.Media.PixelFormats.Rgb24),
                    new ConversionPair(System.Windows.Media.PixelFormats.Bgr32,  System.Windows.Media.PixelFormats.Rgb24),
                    new ConversionPair(System.Windows.Media.PixelFormats.Bgr101010, System.Windows.Media.PixelFormats.Rgb48),
                    new ConversionPair(System.Windows.Media.PixelFormats.Rgb128Float, System.Windows.Media.PixelFormats.Rgb48),
                    new ConversionPair(System.Windows.Media.PixelFormats.Gray32Float, System.Windows.Media.PixelFormats.Gray16),
                    new ConversionPair(System.Windows.Media.PixelFormats.Rgba128Float, System.Windows.Media.PixelFormats.Rgba64),
                    new ConversionPair(System.Windows.Media.PixelFormats.Prgba128Float,System.Windows.Media.PixelFormats.Prgba64) };

        }

        /// <summary>
        /// Checks whether a media pixel format is natively supported by ImageGear.
        /// </summary>
        /// <param name="format">PixelFormat value to be checked, for example PixelFormats.Bgr24.</param>
        /// <returns>True, if the pixel format is natively supported by ImageGear.</returns>
        public bool IsSupported(System.Windows.Media.PixelFormat format)
        {
            // This is true when a matching image format was found. The 40, 80 and 64 bits per
            // pixel fallbacks also count as supported.
            return null != this.FindImageFormat(format);
        }

        /// <summary>
        /// Converts a media pixel format into an ImageGear friendly one, passing the pixel format as is if no conversion is needed.
        /// </summary>
        /// <param name="format">Media pixel format.</param>
        /// <returns>A supported media pixel format.</returns>
        internal System.Windows.Media.PixelFormat ToSupportedFormat(System.Windows.Media.PixelFormat format)
        {
            if (this.IsSupported(format))
            {
                return format;
            }

            // Only an exact match on the source format is accepted. A format missing from both
            // tables throws below.
            for (int i = conversionPairs.Length; i-- > 0; )
            {
                if (format == conversionPairs[i].Source)
                {
                    return conversionPairs[i].Destination;
                }
            }

            ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BaseInvalidPixelFormat, string.Format(KLE.B(1834), new object[0]));
            
            // This line is reached only if ThrowError returns without throwing.
            return System.Windows.Media.PixelFormats.Default;
        }

        /// <summary>
        /// Resolves the channel count of raw data image pixels and checks that they have a matching media pixel format.
        /// </summary>
        /// <param name="pixels">Image pixels; their channel count may be updated.</param>
        /// <returns>The resolved image pixels.</returns>
        internal ImagePixelFormat ResolvePixels(ImagePixelFormat pixels)
        {
            ImagePixelFormat ret = pixels;

            // resolve RawData value for the bit depth
            if ((((int)ret.A) & 0x400) != 0)
            {
                ImagePixelFormat rawDataPixels = StandardPixelFormats.Paletted40;
                if (rawDataPixels.A == ret.A)
                {
                    ret.B = rawDataPixels.B;
                }
                else
                {
                    // A RAWDATA color space is rejected outright. Any other flagged color space
                    // gets its channel count capped below.
                    if (((int)ImageGear.Core.ImGearColorSpaceIDs.RAWDATA) == ((int)ret.A))
                    {
                        ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BaseInvalidPixelFormat, string.Format(KLE.B(1939)));
                    }

                    // limit the channel count to the largest raw data channel count in the table
                    int iMaxPlanes = 0;
                    for (int i = this.formatPairs.Length; i-- > 0; )
                    {
                        if ((((int)ImageGear.Core.ImGearColorSpaceIDs.RAWDATA) == ((int)this.formatPairs[i].ImageFormat.A)))
                        {
                            iMaxPlanes = Math.Max(iMaxPlanes, this.formatPairs[i].ImageFormat.B);
                        }
                    }

                    // When no entry matches, iMaxPlanes stays 0 and this sets the channel count to
                    // 0.
                    ret.B = Math.Min(iMaxPlanes, ret.B);
                }
            }

            // The resolved pixels must map back to a media format. If they do not, the call throws
            // rather than returning pixels that cannot be shown.
            if (this.FindMediaFormat(ret) == System.Windows.Media.PixelFormats.Default)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BaseInvalidPixelFormat, string.Format(KLE.B(2010)));
            }

            return ret;
        }

        /// <summary>Returns an image pixel format for the <see cref="System.Windows.Media.PixelFormat" /> value.</summary>
        /// <param name="format">Requested pixel format.</param>
        /// <returns>A supported pixel format.</returns>
        public ImagePixelFormat GetImageFormat(System.Windows.Media.PixelFormat format)
        {
            ImagePixelFormat ret = this.FindImageFormat(format);

            // A null result means the media format is in neither the pair table nor the bit-depth
            // fallbacks.
            if (ret == null)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BaseInvalidPixelFormat, string.Format(KLE.B(2103)));
            }

            return ret;
        }

        /// <summary>
        /// Return <see cref="System.Windows.Media.PixelFormat"/> value for the requested pixel format.
        /// </summary>
        /// <param name="pixels"><see cref="ImagePixelFormat"/> Requested pixel format.</param>
        /// <returns>A supported <see cref="System.Windows.Media.PixelFormat"/>. </returns>
        public System.Windows.Media.PixelFormat GetMediaFormat(ImagePixelFormat pixels)
        {
            System.Windows.Media.PixelFormat ret = this.FindMediaFormat(pixels);

            if (ret == System.Windows.Media.PixelFormats.Default)
            {
                ImageGear.Core.ImGearException.ThrowError(ImageGear.Core.ImGearErrorCodes.BaseInvalidPixelFormat, string.Format(KLE.B(2103)));
            }

            return ret;
        }

        /// <summary>A supported color pixel formats list.</summary>
        /// <returns>The supported pixel formats.</returns>
        public System.Collections.ArrayList GetSupportedFormats()
        {
            int iSize = this.formatPairs.Length;
            System.Collections.ArrayList ret = new System.Collections.ArrayList();
            for (int i = iSize; i-- > 0; )
            {
                ImagePixelFormat t = this.formatPairs[i].ImageFormat;
                // The second argument is the total bits per pixel, the bit depth times the channel
                // count. For example, Rgb24 gives 8 * 3 = 24.
                ret.Add( new App.Core.ChannelSpec(t.A, (t.C*t.B), 0, null));
            }

            return ret;
        }

        /// <summary>
        /// Returns the image pixel format that matches a media pixel format, or null if there is none.
        /// </summary>
        /// <param name="format">Media pixel format.</param>
        /// <returns><see cref="ImagePixelFormat"/></returns>
        private ImagePixelFormat FindImageFormat(System.Windows.Media.PixelFormat format)
        {
            for (int i = this.formatPairs.Length; i-- > 0; )
            {
                if (format == this.formatPairs[i].MediaFormat)
                {
                    return this.formatPairs[i].ImageFormat;
                }
            }

            // Unlisted formats are matched by bits per pixel alone. A 64-bit format that is not in
            // the table is taken to be Cmyk64.
            if (format.BitsPerPixel == 40)
            {
                return StandardPixelFormats.Paletted40;
            }
            else if (format.BitsPerPixel == 80)
            {
                return StandardPixelFormats.Paletted80;
            }
            else if (format.BitsPerPixel == 64)
            {
                return StandardPixelFormats.Cmyk64;
            }
            return null;
        }

        /// <summary>
        /// Return the media pixel format for the requested image pixel format. Return PixelFormats.Default if 
        ///	the ImageGear pixel format isn't supported by WPF.
        /// </summary>
        /// <param name="pixels"><see cref="ImagePixelFormat"/></param>
        /// <returns>Media pixel format.</returns>
        private System.Windows.Media.PixelFormat FindMediaFormat(ImagePixelFormat pixels)
        {
            for (int i = this.formatPairs.Length; i-- > 0; )
            {
                // The == compares with the table entry. The result is PixelFormats.Default when
                // nothing matches, and callers test for that value.
                if (pixels == this.formatPairs[i].ImageFormat)
                {
                    return this.formatPairs[i].MediaFormat;
                }
            }
            return System.Windows.Media.PixelFormats.Default;
        }

        /// <summary>Stores a media pixel format and an image pixel format.</summary>
        protected struct FormatPair
        {
            /// <summary>Media pixel format.</summary>
            internal System.Windows.Media.PixelFormat MediaFormat;

            /// <summary>Image pixels.</summary>
            internal ImagePixelFormat ImageFormat;

            /// <summary>Constructor.</summary>
            /// <param name="mediaFormat">Media pixel format.</param>
            /// <param name="imageFormat">Image pixels.</param>
            internal FormatPair(System.Windows.Media.PixelFormat mediaFormat, ImagePixelFormat imageFormat)
            {
                this.MediaFormat = mediaFormat;
                this.ImageFormat = imageFormat;
            }
        }

        /// <summary>Represents a pixel format conversion pair.</summary>
        protected struct ConversionPair
        {
            /// <summary>Source pixel format.</summary>
            internal System.Windows.Media.PixelFormat Source;

            /// <summary>Destination pixel format.</summary>
            internal System.Windows.Media.PixelFormat Destination;

            /// <summary>Constructor.</summary>
            /// <param name="source">Source pixel format.</param>
            /// <param name="destination">Destination pixel format.</param>
            internal ConversionPair(System.Windows.Media.PixelFormat source, System.Windows.Media.PixelFormat destination)
            {
                this.Source = source;
                this.Destination = destination;
            }
        }
    }
}

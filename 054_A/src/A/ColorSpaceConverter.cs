/*
 * Turns PDF color specifications into display strings, mostly "#RRGGBB" hex, by dispatching on the
 * color space family name and recursing where one space is defined through another. BeginSection
 * reads a content's DefaultRGB, DefaultCMYK and DefaultGray spaces and pushes them on a stack, and
 * EndSection pops and disposes them. While a section is open, the device gray, RGB and CMYK
 * conversions first check the top entry and reinterpret the values in that default space when it
 * exists. Device RGB and CMYK go through the library's color profiles when profiles are installed,
 * with results cached by component values. Separation and DeviceN run their tint transform and
 * format the result in the alternate space, Indexed reads its lookup table, and the calibrated and
 * Lab spaces compute RGB from parameters read out of the space's dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Collections;
using System.Xml;
using ImageGear.Core;
using ImageGear.Processing;

using ImageGear.Formats.PDF;
using ImageGear.Formats.Vector;

namespace A
{
    using A;

    /// <summary>
    /// ColorSpaceConverter class represent Color space conversion helper
    /// </summary>
    internal sealed class ColorSpaceConverter
    {
        //------------------------------------------------------------------------
        internal class DefaultColorSpaces
        {
            /// <summary>
            /// Each field holds one of the content's DefaultRGB, DefaultCMYK or DefaultGray spaces,
            /// or null when GetColorSpace rejected it; EndSection disposes only the non-null ones.
            /// </summary>
            ImGearPDEColorSpace rgb = null;
            ImGearPDEColorSpace cmyk = null;
            ImGearPDEColorSpace gray = null;

            //--------------------------------------------------------------------------
            internal ImGearPDEColorSpace Rgb
            {
                get { return rgb; }
                set { rgb = value; }
            }
            //--------------------------------------------------------------------------
            internal ImGearPDEColorSpace Cmyk
            {
                get { return cmyk; }
                set { cmyk = value; }
            }
            //--------------------------------------------------------------------------
            internal ImGearPDEColorSpace Gray
            {
                get { return gray; }
                set { gray = value; }
            }
            //--------------------------------------------------------------------------
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        private XmlDocument document = null;
        /// <summary>
        /// Maps the JoinArray key of fixed-point CMYK components to the hex string produced by
        /// profile conversion; entries are never removed, and the key holds only the component
        /// values, not the profile used.
        /// </summary>
        private Dictionary<string, string> cmykCache = new Dictionary<string, string>();
        /// <summary>
        /// Same scheme as the CMYK cache, filled only by the profile path of RgbToString.
        /// </summary>
        private Dictionary<string, string> rgbCache = new Dictionary<string, string>();
        /// <summary>
        /// One entry per BeginSection not yet ended; the top entry is what DefaultRgb, DefaultCmyk
        /// and DefaultGray read, so nested sections shadow outer ones until they are popped.
        /// </summary>
        Stack<DefaultColorSpaces> sections = new Stack<DefaultColorSpaces>();
        //------------------------------------------------------------------------
        public ColorSpaceConverter( XmlDocument xmlDocument ) { document = xmlDocument; }
        //------------------------------------------------------------------------
        private ImGearPDEColorSpace DefaultRgb
        {
            get
            {
                // Stack.Peek throws InvalidOperationException when no section is open, so any
                // device gray, RGB or CMYK conversion needs a BeginSection first.
                DefaultColorSpaces current = sections.Peek();
                return current.Rgb;
            }
        }
        // ---
        private ImGearPDEColorSpace DefaultCmyk
        {
            get
            {
                DefaultColorSpaces current = sections.Peek();
                return current.Cmyk;
            }
        }
        // ---
        private ImGearPDEColorSpace DefaultGray
        {
            get
            {
                DefaultColorSpaces current = sections.Peek();
                return current.Gray;
            }
        }

        //------------------------------------------------------------------------
        public void BeginInheritedSection()
        {
            // Only peeks at the current entry and pushes nothing, so it adds no entry for
            // EndSection to pop and throws InvalidOperationException when no section is open.
            DefaultColorSpaces current = sections.Peek();
        }

        //------------------------------------------------------------------------
        internal ImGearPDEColorSpace GetColorSpace( ImGearPDEContent content, string name )
        {
            // The space is kept only when its type is known and its name is neither empty nor
            // "ICCBased"; otherwise it is disposed and null is returned, which makes the device
            // conversions skip the default and convert directly.
            ImGearPDEColorSpace colorSpace = content.GetDefaultColorSpace( new ImGearPDFAtom( name ) );
            try
            {
                if ( colorSpace.Type != ImGearPDEType.UNKNOWN &&
                    ( colorSpace.Name.String != String.Empty && colorSpace.Name.String != "ICCBased" ) )
                {
                }
                else
                {
                    colorSpace.Dispose();
                    colorSpace = null;
                }
            }
            catch (Exception)
            {
                // An exception while reading Type or Name also discards the space and yields null.
                colorSpace.Dispose();
                colorSpace = null;
            }
            return colorSpace;
        }

        //------------------------------------------------------------------------
        public void BeginSection( ImGearPDEContent content )
        {
            // Reads all three defaults from this content and pushes them as one entry; each
            // BeginSection must be matched by exactly one EndSection, which owns disposal of these
            // spaces.
            DefaultColorSpaces defaults = new DefaultColorSpaces();
            defaults.Rgb = GetColorSpace( content, "DefaultRGB" );
            defaults.Cmyk = GetColorSpace( content, "DefaultCMYK" );
            defaults.Gray = GetColorSpace( content, "DefaultGray" );
            sections.Push( defaults );
        }

        //------------------------------------------------------------------------
        public void EndSection()
        {
            // Pops the innermost entry, so sections end in reverse order of opening; popping with
            // none open throws InvalidOperationException.
            DefaultColorSpaces defaults = sections.Pop();
            if ( defaults.Rgb != null )
                defaults.Rgb.Dispose();
            if ( defaults.Cmyk != null )
                defaults.Cmyk.Dispose();
            if ( defaults.Gray != null )
                defaults.Gray.Dispose();
        }
        //------------------------------------------------------------------------
        public string GetColorString( ImGearPDEColorSpec colorSpec )
        {
            string result = null;
            // Starts from the spec's fixed-point component array; only a DeviceN spec can have it
            // replaced below.
            int[] values = colorSpec.Value.Color;
            ImGearPDEColorSpace space = colorSpec.Space;
            if ( space.Name.String == "DeviceN" )
            {
                // When ColorObj2 is a VOC, values are taken from its DJ for each index below the
                // space's ColorComponents count, replacing the Color array entirely.
                if ( colorSpec.Value.ColorObj2 != null && colorSpec.Value.ColorObj2 is VOC )
                {
                    VOC components = ( VOC ) colorSpec.Value.ColorObj2;
                    int[] componentValues = new int[ colorSpec.Space.ColorComponents ];
                    for ( int index = 0; index < colorSpec.Space.ColorComponents; index++ )
                        componentValues[ index ] = components.DJ( index );
                    values = componentValues;
                }
            }
            // Hands off to the name-based dispatch, which also serves recursive calls that carry
            // only values and a space.
            result = GetColorString( values, space );
            return result;
        }
        //------------------------------------------------------------------------
        private string GetColorString( int[] values, ImGearPDEColorSpace space )
        {
            string result = null;
            string name = space.Name.String;
            // Dispatches on the PDF family name; every case gives "#RRGGBB" except Lab, which
            // gives "[Lab: R:..,G:..,B:..]" in decimal, and Pattern or any unlisted name, which
            // give bracketed placeholders.
            switch ( name )
            {
            case "DeviceGray":
                result = GrayToString( values, space );
                break;
            case "DeviceRGB":
                result = RgbToString( values, space );
                break;
            case "DeviceCMYK":
                result = CmykToString( values, space );
                break;
            case "CalGray":
                result = CalGrayToString( values, space );
                break;
            case "CalRGB":
                result = CalRgbToString( values, space );
                break;
            case "Lab":
                result = LabToString( values, space );
                break;
            case "ICCBased":
                result = IccBasedToString( values, space );
                break;
            case "Pattern":
                result = "[Pattern]";
                break;
            case "Indexed":
                result = IndexedToString( values, space );
                break;
            case "Separation":
                result = SeparationToString( values, space );
                break;
            case "DeviceN":
                result = DeviceNToString( values, space );
                break;
            default:
                result = "[UNKNOWN]";
                break;
            }
            return result;
        }

        //------------------------------------------------------------------------
        private string GrayToString( int[] values, ImGearPDEColorSpace space )
        {
            // When the open section has a DefaultGray, the same values are reinterpreted in that
            // space by recursing through the name dispatch.
            if ( DefaultGray != null )
                return GetColorString( values, DefaultGray );

            // The fixed value is scaled by 255 and truncated, then repeated for all three
            // channels; for example 0.5 gives 127.5, truncated to 127, so "#7F7F7F".
            int gray = ( int ) ( ImGearPDF.FixedToDouble( values[ 0 ] ) * 255.0 );
            return String.Format( "#{0:X2}{0:X2}{0:X2}", gray );
        }

        //------------------------------------------------------------------------
        private string RgbToString( int[] values, ImGearPDEColorSpace space )
        {
            // Used as the channel count handed to CreatePixel, so three channels are filled from
            // values.
            const int IMAGE_RGBA_TYPE = 3;
            if ( DefaultRgb != null )
                return GetColorString( values, DefaultRgb );
            // With an RGB profile installed the color goes through profile conversion and the
            // cache; otherwise each channel is scaled directly below.
            if ( ImGearColorProfileManager.RgbProfile != null )
            {
                // The key is the newline-joined raw fixed values, so equal components in any RGB
                // spec share one cached string.
                string key = JoinArray( values );
                if (rgbCache.ContainsKey(key))
                {
                    return rgbCache[ key ];
                }

                ImGearPixel pixel = CreatePixel( values, IMAGE_RGBA_TYPE );
                // Two ConvertPixel passes are made, the first with the RGB profile and the second
                // with none, and the manager's CMYK profile is taken off for their duration and
                // put back afterward.
                ImGearColorProfile cmykProfile = ImGearColorProfileManager.CmykProfile;
                ImGearColorProfileManager.CmykProfile = null;
                ImGearPixel converted = ConvertPixel( ConvertPixel( pixel, ImGearColorProfileManager.RgbProfile ), null );
                ImGearColorProfileManager.CmykProfile = cmykProfile;

                // Only the first three channels of the converted pixel are formatted.
                string color = FormatPixel( converted );
                rgbCache[ key ] = color;
                return color;
            }
           
            // Each channel is scaled by 255, truncated, and then wrapped into 0..255 by a
            // non-negative modulo; for example 1.2 gives 306, which wraps to 50 (#32), and -0.1
            // gives -25, which wraps to 231 (#E7).
            int red = ( int ) ( ImGearPDF.FixedToDouble( values[ 0 ] ) * 255.0 );
            int green = ( int ) ( ImGearPDF.FixedToDouble( values[ 1 ] ) * 255.0 );
            int blue = ( int ) ( ImGearPDF.FixedToDouble( values[ 2 ] ) * 255.0 );
            red = ( ( red % 256 ) + 256 ) % 256;
            green = ( ( green % 256 ) + 256 ) % 256;
            blue = ( ( blue % 256 ) + 256 ) % 256;
            return String.Format( "#{0:X2}{1:X2}{2:X2}", red, green, blue );
        }

        //------------------------------------------------------------------------
        private string CmykToString( int[] values, ImGearPDEColorSpace space )
        {
            // Used as the channel count, so CreatePixel reads four values and ConvertPixel takes
            // the CMYK-to-BGR branch.
            const int IMAGE_CMYK_TYPE = 4;
            if ( DefaultCmyk != null )
                return GetColorString( values, DefaultCmyk );

            // With a CMYK profile installed a single conversion with that profile is made and
            // cached; otherwise the arithmetic formula below is used.
            if ( ImGearColorProfileManager.CmykProfile != null )
            {
                string key = JoinArray( values );
                if (cmykCache.ContainsKey(key))
                {
                    return cmykCache[ key ];
                }

                ImGearPixel pixel = CreatePixel( values, IMAGE_CMYK_TYPE );
                string color = FormatPixel( ConvertPixel( pixel, ImGearColorProfileManager.CmykProfile ) );
                cmykCache[ key ] = color;
                return color;
            }

            // Without a profile, each RGB channel is 255·(1 − ink)·(1 − black), truncated; for
            // example C=0.5, M=Y=0, K=0.5 gives red 63.75, so 63, and green and blue 127, so
            // "#3F7F7F".
            double cyan = ImGearPDF.FixedToDouble( values[ 0 ] );
            double magenta = ImGearPDF.FixedToDouble( values[ 1 ] );
            double yellow = ImGearPDF.FixedToDouble( values[ 2 ] );
            double black = ImGearPDF.FixedToDouble( values[ 3 ] );
            int red = ( int ) ( 255 * ( 1 - cyan )*( 1 - black ) );
            int green = ( int ) ( 255 * ( 1 - magenta )*( 1 - black ) );
            int blue = ( int ) ( 255 * ( 1 - yellow )*( 1 - black ) );
            return String.Format( "#{0:X2}{1:X2}{2:X2}", red, green, blue );
        }

        //------------------------------------------------------------------------
        private string JoinArray( int[] values )
        {
            // Each value is followed by a line terminator, so {65536, 0} becomes "65536", newline,
            // "0", newline; the separator keeps {1, 23} and {12, 3} from producing the same key.
            StringBuilder builder = new StringBuilder( 32 );
            for ( int index = 0; index < values.Length; index++ )
            {
                StringBuilder appended = builder.AppendLine( values[ index ].ToString() );
            }
            return builder.ToString();
        }

        //------------------------------------------------------------------------
        private static ImGearPixel CreatePixel( int[] values, int channelCount )
        {
            // Builds an 8-bit pixel with channelCount channels, each a fixed value scaled by 255
            // and truncated; values must have at least channelCount entries or indexing throws
            // IndexOutOfRangeException.
            ImGearPixel pixel = new ImGearPixel( channelCount, 8 );
            for ( int channel = 0; channel < channelCount; channel++ )
            {
                pixel[ channel ] = ( int ) ( 255 * ImGearPDF.FixedToDouble( values[ channel ] ) );
            }
            return pixel;
        }
        //------------------------------------------------------------------------
        private static string FormatPixel( ImGearPixel pixel )
        {
            // Channels are written in index order 0, 1, 2 as two-digit hex each.
            return String.Format( "#{0:X2}{1:X2}{2:X2}", pixel[ 0 ], pixel[ 1 ], pixel[ 2 ] );
        }

        //------------------------------------------------------------------------
        private static ImGearPixel ConvertPixel( ImGearPixel pixel, ImGearColorProfile profile )
        {
            const int IMAGE_CMYK_TYPE = 4;
            const int IMAGE_RGBA_TYPE = 3;
            ImGearColorSpace sourceSpace, targetSpace;

            int[] sourceDepths = null;
            int[] targetDepths = null;
            // The direction is chosen only by channel count: four channels are treated as CMYK
            // going to BGR, any other count as BGR going to CMYK, all at 8 bits per channel.
            if ( pixel.ChannelCount == IMAGE_CMYK_TYPE )
            {
                sourceSpace = new ImGearColorSpace( ImGearColorSpaceIDs.CMYK );
                sourceDepths = new int[] { 8, 8, 8, 8 };
                targetSpace = new ImGearColorSpace( ImGearColorSpaceIDs.BGR );
                targetDepths = new int[] { 8, 8, 8 };
            }
            else
            {
                sourceSpace = new ImGearColorSpace( ImGearColorSpaceIDs.BGR );
                sourceDepths = new int[] { 8, 8, 8 };
                targetSpace = new ImGearColorSpace( ImGearColorSpaceIDs.CMYK );
                targetDepths = new int[] { 8, 8, 8, 8 };
            }

            int channel;
            int depth = 8;
            // (8 + 7) & 0xfff8 rounds the depth up to a multiple of 8, which is 8 here; the input
            // channels are then copied into this working pixel.
            ImGearPixel work = new ImGearPixel( pixel.ChannelCount, ( depth + 7 ) & 0xfff8 );
            for ( channel = 0; channel < pixel.ChannelCount; channel++ )
                work[ channel ] = pixel[ channel ];

            // A one-pixel raster page in the source space carries the pixel through the library
            // conversion, with the given profile, possibly null, attached as the page's color
            // profile.
            ImGearRasterPage page = new ImGearRasterPage( 1, 1, sourceSpace, sourceDepths, true );
            page.DIB.UpdatePixelFrom( 0, 0, work );
            page.ColorProfile = profile;
            // The color space is converted first and the channel depths are set to the target list
            // afterward.
            ImGearRasterProcessing.ConvertColorSpace( page, targetSpace, false );
            ImGearRasterProcessing.ChangeChannelDepths( page, targetDepths );
            // The converted pixel is copied out and passed to the input pixel's F, and that same
            // input object is what the method returns.
            work = page.DIB.GetPixelCopy( 0, 0 );
            pixel.F( work );
            return pixel;
        }

        //------------------------------------------------------------------------
        private string DeviceNToString( int[] values, ImGearPDEColorSpace space )
        {
            // DeviceN follows the same path as Separation: tint transform, then formatting in the
            // alternate space.
            return SeparationToString( values, space );
        }

        //------------------------------------------------------------------------
        private string SeparationToString( int[] values, ImGearPDEColorSpace space )
        {
            string result = "";

            // The array from space.ZN() is read at index 3, which in PDF Separation and DeviceN
            // arrays is the tint transform entry.
            using ( ImGearPDFBasArray spaceArray = space.ZN() )
            {
				using ( ImGearPDFBasObj tintTransform = spaceArray.Get( 3 ) )
				{
					// One float input per color component, converted from fixed point; values must
					// hold at least ColorComponents entries.
					float[] inputs = new float[ space.ColorComponents ];
					for ( int index = 0; index < space.ColorComponents; index++ )
					{
						inputs[ index ] = ( float ) ImGearPDF.FixedToDouble( values[ index ] );
					}
					// The outputs of TOC.FG over the tint transform's S and these inputs become
					// the components for the alternate space.
					float[] outputs = TOC.FG( tintTransform.S, inputs );

					// The space from space.BO() and the temporary spec are disposed as soon as the
					// string is produced.
					using ( ImGearPDEColorSpace alternateSpace = space.BO() )
					{
						using ( ImGearPDEColorSpec alternateSpec = new ImGearPDEColorSpec() )
						{
							// ToFixedArray sizes its result by the number of non-NaN outputs and
							// converts that many outputs from the front in order, so three outputs
							// with a NaN last give two fixed values.
							alternateSpec.Value.Color = ToFixedArray( outputs );
							alternateSpec.Space = alternateSpace;
							// Recurses through the public GetColorString, so the alternate space
							// is dispatched by its own name just like a top-level spec.
							result = GetColorString( alternateSpec );
						}
					}
				}
            }
            return result;
        }
        //------------------------------------------------------------------------
        private int[] ToFixedArray( float[] values )
        {
            int[] result = null;
            // A null input, or one with no non-NaN entries, yields null.
            if ( values != null )
            {
				int count = 0;
                for ( int index = 0; index < values.GetLength( 0 ); index++ )
                {
                    if ( Single.IsNaN( values[ index ] ) )
                    {
                        continue;
                    }
                    count++;
                }
                
				if (count > 0)
                {
	                result = new int[ count ];
	                for ( int index = 0; index < count; index++ )
	                {
	                    result[ index ] = ImGearPDF.DoubleToFixed( values[ index ] );
	                }
				}
            }
            return result;
        }

        //------------------------------------------------------------------------
        private string IndexedToString( int[] values, ImGearPDEColorSpace space )
        {
            string result = null;
            // The lookup table holds BaseColorComponents bytes per entry, so entry i starts at
            // byte BaseColorComponents·i.
            byte[] table = space.GetCTable();
            int[] baseValues = new int[ space.BaseColorComponents ];

            for ( int index = 0; index < space.BaseColorComponents; index++ )
            {
                // values[0] is used directly as the table index, not converted from fixed point;
                // each byte is divided by 255 and stored as fixed, so with an RGB base index 2
                // reads bytes 6, 7 and 8.
                baseValues[ index ] = ImGearPDF.DoubleToFixed( table[ space.BaseColorComponents * values[ 0 ] + index ] / 255.0 );
            }

            string baseName = space.BaseName.String;
            // Conversion dispatches on the base space name. Bases other than the device spaces are
            // given the base space itself, whose components, parameters or tint transform they
            // read. Pattern has no case here and falls to "[UNKNOWN]".
            switch ( baseName )
            {
            // The device conversions do not read their space argument, so passing the Indexed
            // space here only matters through the section defaults they check.
            case "DeviceGray":
                result = GrayToString( baseValues, space );
                break;
            case "DeviceRGB":
                result = RgbToString( baseValues, space );
                break;
            case "DeviceCMYK":
                result = CmykToString( baseValues, space );
                break;
            case "CalGray":
                // Each base space from space.BO() is disposed by its using block as soon as its
                // conversion returns.
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = CalGrayToString( baseValues, baseSpace );
                break;
            case "CalRGB":
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = CalRgbToString( baseValues, baseSpace );
                break;
            case "Lab":
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = LabToString( baseValues, baseSpace );
                break;
            case "ICCBased":
                // An ICCBased base is routed again by its own component count inside
                // IccBasedToString.
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = IccBasedToString( baseValues, baseSpace );
                break;
            case "Separation":
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = SeparationToString( baseValues, baseSpace );
                break;
            case "DeviceN":
                using ( ImGearPDEColorSpace baseSpace = space.BO() )
                    result = DeviceNToString( baseValues, baseSpace );
                break;
            default:
                result = "[UNKNOWN]";
                break;
            }

            return result;
        }
        //------------------------------------------------------------------------
        private string IccBasedToString( int[] values, ImGearPDEColorSpace space )
        {
            string result = null;
            // Chooses by component count: 1 goes to gray, 3 to RGB and 4 to CMYK; any other count,
            // for example 2, is treated as gray and reads only values[0].
            switch ( space.ColorComponents )
            {
            case 1:
                result = GrayToString( values, space );
                break;
            case 3:
                result = RgbToString( values, space );
                break;
            case 4:
                result = CmykToString( values, space );
                break;
            default:
                result = GrayToString( values, space );
                break;
            }
            return result;
        }
        //------------------------------------------------------------------------
        private double[] XyzToRgb( double x, double y, double z )
        {
            // A fixed linear matrix from XYZ to RGB, scaled by 255 and rounded, with no gamma step
            // or clamping; the default white point (0.9505, 1.0, 1.089) gives 255.0045, 255.18 and
            // 254.94, so 255, 255 and 255.
            double[] rgb = new double[ 3 ];

            rgb[ 0 ] = Math.Round( 255.0 * (
                                          3.063 * x +
                                         -1.393 * y + 
                                         -0.476 * z ) );

            rgb[ 1 ] = Math.Round( 255.0 * (
                                         -0.969 * x + 
                                          1.876 * y + 
                                          0.042 * z ) );

            rgb[ 2 ] = Math.Round( 255.0 * (
                                          0.068 * x + 
                                         -0.229 * y + 
                                          1.069 * z ) );

            return rgb;
        }

        //------------------------------------------------------------------------
        private string LabToString( int[] values, ImGearPDEColorSpace space )
        {
            // Only the white point is used here; it stays at 0.9505, 1.0, 1.089 unless the space's
            // dictionary supplies a three-number WhitePoint.
            CalibrationParameters parameters = new CalibrationParameters( space );

            double lightness = ImGearPDF.FixedToDouble( values[ 0 ] );
            double aStar = ImGearPDF.FixedToDouble( values[ 1 ] );
            double bStar = ImGearPDF.FixedToDouble( values[ 2 ] );

            double fx = ( lightness + 16.0 ) / 116.0
                , fy = fx
                , fz = fx;

            fx += aStar / 500.0;
            fz -= bStar / 200.0;

            // Each f is cubed at or above 6/29; below it the linear segment (f − 4/29)·108/841 is
            // used, where 108/841 equals 3·(6/29)². For L=0 every f is 16/116 = 4/29, so all
            // ratios are 0, giving black.
            double zRatio = ( fz >= 6.0 / 29.0 ) ? ( fz * fz * fz ) :
                ( ( fz - 4.0 / 29.0 ) * 108.0 / 841.0 );
            double yRatio = ( fy >= 6.0 / 29.0 ) ? ( fy * fy * fy ) :
                ( ( fy - 4.0 / 29.0 ) * 108.0 / 841.0 );
            double xRatio = ( fx >= 6.0 / 29.0 ) ? ( fx * fx * fx ) :
                ( ( fx - 4.0 / 29.0 ) * 108.0 / 841.0 );

            // Ratios scale the white point, so L=100 with a*=b*=0 gives ratios of 1, XYZ equal to
            // the white point, and "[Lab: R:255,G:255,B:255]" with the defaults.
            double x = parameters.WhitePoint[ 0 ] * xRatio;
            double y = parameters.WhitePoint[ 1 ] * yRatio;
            double z = parameters.WhitePoint[ 2 ] * zRatio;

            // Values are not clamped, so the decimal output can fall outside 0..255 for colors the
            // matrix cannot reach.
            double[] rgb = XyzToRgb( x, y, z );
            return String.Format( "[Lab: R:{0},G:{1},B:{2}]", ( int ) rgb[ 0 ],
                                                              ( int ) rgb[ 1 ], 
                                                              ( int ) rgb[ 2 ] );
        }
        //------------------------------------------------------------------------
        private double CalculateLinearFactor(double originalValue)
        {
            // Values at or below 0.0031308 are multiplied by 12.92, others become 1.055·v^(1/2.4)
            // − 0.055 passed through float, and the result is clamped to 0..1; negative inputs
            // take the first branch and clamp to 0.
            double value = originalValue <= 0.0031308 ? originalValue * 12.92 :
                (float)((1.055) * Math.Pow(originalValue, (1 / 2.4)) - 0.055);
            if (value > 1.0)
                value = 1.0;
            if (value < 0.0)
                value = 0.0;
            return value;
        }


        /// <summary>
        /// Implement calibrated as color profile CIE XYZ to 
        /// 8-bit RGB colors XYZ are tristimuls values that correspond, 
        /// approximately, to red, green and blue.
        /// </summary>
        /// <param name="values">Values for the corresponding colorspace.</param>
        /// <param name="space">Colorspace to extract profiles from</param>
        /// <returns>Interpreted RGB triplet</returns>
        private string CalRgbToString( int[] values, ImGearPDEColorSpace space )
        {
            CalibrationParameters parameters = new CalibrationParameters( space );

            //Preparasion XYZ
            double a = ImGearPDF.FixedToDouble( values[ 0 ] );
            double b = ImGearPDF.FixedToDouble( values[ 1 ] );
            double c = ImGearPDF.FixedToDouble( values[ 2 ] );

            // Each component is raised to its own gamma, which is 1.0 unless the dictionary has a
            // three-number Gamma array; a single FIXED Gamma sets only GammaGray, which this
            // method ignores.
            a = Math.Pow( a, parameters.Gamma[ 0 ] );
            b = Math.Pow( b, parameters.Gamma[ 1 ] );
            c = Math.Pow( c, parameters.Gamma[ 2 ] );

            //Matrix operation
            double x = parameters.Matrix[ 0 ] * a + parameters.Matrix[ 3 ] * b + parameters.Matrix[ 6 ] * c;
            // Matrix is read in PDF order, three entries per component, so X takes entries 0, 3
            // and 6 and Y takes 1, 4 and 7; the identity default makes X=A, Y=B, Z=C.
            double y = parameters.Matrix[ 1 ] * a + parameters.Matrix[ 4 ] * b + parameters.Matrix[ 7 ] * c;
            double z = parameters.Matrix[ 2 ] * a + parameters.Matrix[ 5 ] * b + parameters.Matrix[ 8 ] * c;

            //XYZ to sRGB conversion
            double rho = 0.40024 * x + 0.70760 * y + ( -0.08081 * z );
            // This gamma is a local channel value and is unrelated to parameters.Gamma.
            double gamma = -0.22630 * x + 1.16532 * y + 0.04570 * z;
            double beta = 0.00000 * x + 0.00000 * y + 0.91822 * z;

            //Scaling to DPs white point
            rho *= 0.95047 / parameters.WhitePoint[ 0 ];
            // Each channel is multiplied by a fixed constant over the matching white point
            // component, so a white point of 0.95047, 1.0, 1.08883 leaves the channels unchanged.
            gamma *= 1.00000 / parameters.WhitePoint[ 1 ];
            beta *= 1.08883 / parameters.WhitePoint[ 2 ];

            // A second fixed matrix maps the scaled channels back into x, y and z, reusing those
            // variables.
            x = 1.8599364 * rho + -1.1293816 * gamma + 0.2198974 * beta;
            y = 0.3611914 * rho + 0.6388125 * gamma + -0.0000064 * beta;
            z = 0.0000000 * rho + 0.0000000 * gamma + 1.0890636 * beta;

            //Convert to sRGB (sRGB to XYZ conversion matrix and its inverse)
            double red = 3.2406 * x + -1.5372 * y + -0.4986 * z;
            double green = -0.9689 * x + 1.8758 * y + 0.0415 * z;
            double blue = 0.0557 * x + -0.2040 * y + 1.0570 * z;

            //Output preparation
            double[] rgb = new double[ 3 ];

            // Each linear channel goes through CalculateLinearFactor and is clamped to 0..1 before
            // scaling, so the truncated result stays in 0..255; for example a linear 0.5 gives
            // 0.7354, then 187.5, so 187 (#BB).
            rgb[ 0 ] = CalculateLinearFactor( red ) * 255.0;
            rgb[ 1 ] = CalculateLinearFactor( green ) * 255.0;
            rgb[ 2 ] = CalculateLinearFactor( blue ) * 255.0;

            return String.Format( "#{0:X2}{1:X2}{2:X2}", ( int )rgb[ 0 ],
                                                          ( int )rgb[ 1 ], 
                                                          ( int )rgb[ 2 ] );
        }
        //------------------------------------------------------------------------
		
        /// <summary>
        /// Implement calibrated grayscale to 8-bit RGB conversion
        /// </summary>
        /// <param name="values">Values for the corresponding colorspace.</param>
        /// <param name="space">Colorspace to extract profiles from</param>
        /// <returns>Interpreted RGB triplet</returns>
        private string CalGrayToString( int[] values, ImGearPDEColorSpace space )
        {
            CalibrationParameters parameters = new CalibrationParameters( space );

            double gray = ImGearPDF.FixedToDouble( values[ 0 ] );
            // GammaGray stays 1.0 unless the dictionary's Gamma is a single FIXED value.
            double gammaGray = parameters.GammaGray;

            gray = Math.Pow( gray, gammaGray );

            // Gray scales the whole white point, so gray 1.0 with the default white point yields
            // XYZ 0.9505, 1.0, 1.089, which XyzToRgb turns into #FFFFFF, and gray 0 gives #000000.
            double x = parameters.WhitePoint[ 0 ] * gray;
            double y = parameters.WhitePoint[ 1 ] * gray;
            double z = parameters.WhitePoint[ 2 ] * gray;
            double[] rgb = XyzToRgb( x, y, z );

            return String.Format( "#{0:X2}{1:X2}{2:X2}", ( int ) rgb[ 0 ],
                                                          ( int ) rgb[ 1 ],
                                                          ( int ) rgb[ 2 ] );
        }

        //------------------------------------------------------------------------
        internal class CalibrationParameters
        {
            /// <summary>
            /// The constructor sets a default for every field, and each one is replaced only when
            /// the space's dictionary supplies a well-formed entry for it.
            /// </summary>
            private double gammaGray;
            private double[] gamma;
            private double[] blackPoint;
            private double[] whitePoint;
            private double[] matrix;
            private double[] range;
            //------------------------------------------------------------------------
            public CalibrationParameters( ImGearPDEColorSpace colorSpace )
            {
                GammaGray = 1.0;
                Gamma = new double[ 3 ];
                Gamma[ 0 ] = Gamma[ 1 ] = Gamma[ 2 ] = 1.0;
                BlackPoint = new double[ 3 ];
                WhitePoint = new double[ 3 ];
                BlackPoint[ 0 ] = BlackPoint[ 1 ] = BlackPoint[ 2 ] = 0.0;
                Range = new double[ 4 ];
                // Range defaults to -100..100 for both entries 0..1 and 2..3.
                Range[ 0 ] = Range[ 2 ] = -100;
                Range[ 1 ] = Range[ 3 ] = 100;
                WhitePoint[ 0 ] = 0.9505;
                WhitePoint[ 1 ] = 1.0;
                WhitePoint[ 2 ] = 1.089;
                Matrix = new double[ 9 ];
                for ( int i = 0; i < 9; i++ )
                {
                    Matrix[ i ] = 0.0;
                }
                // Matrix starts as the 3×3 identity in row order, entries 0, 4 and 8 set to 1.
                Matrix[ 0 ] = Matrix[ 4 ] = Matrix[ 8 ] = 1.0;
                // Only element 1 of the space array is read, and only when it is a dictionary; a
                // shorter array or any other type keeps all the defaults.
                using ( ImGearPDFBasArray spaceArray = colorSpace.ZN() )
                {
                    if ( spaceArray.Length >= 2 )
                    {
                        using ( ImGearPDFBasObj entry = spaceArray.Get( 1 ) )
                        {
                            if ( entry.Type == ImGearPDFBasicType.DICTIONARY )
                            {
                                ImGearPDFBasDict dictionary = ( ImGearPDFBasDict ) entry;
                                double[] numbers = null;
                                // Each array key replaces its default only when present with
                                // exactly the expected count; otherwise the earlier value is kept.
                                numbers = GetNumberArray( dictionary, 3, new ImGearPDFAtom( "WhitePoint" ) );
                                if ( numbers != null )
                                {
                                    WhitePoint = numbers;
                                }

                                numbers = GetNumberArray( dictionary, 3, new ImGearPDFAtom( "BlackPoint" ) );
                                if ( numbers != null )
                                {
                                    BlackPoint = numbers;
                                }

                                ImGearPDFAtom gammaKey = new ImGearPDFAtom( "Gamma" );
                                // Gamma may be a single number or a three-number array: a FIXED
                                // object sets GammaGray, and anything else is tried as a
                                // three-element array for Gamma.
                                if ( dictionary.Known( gammaKey ) )
                                {
                                    using ( ImGearPDFBasObj gammaObject = dictionary.Get( gammaKey ) )
                                    {
                                        if ( gammaObject.Type == ImGearPDFBasicType.FIXED )
                                        {
                                            ImGearPDFBasFixed gammaValue = ( ImGearPDFBasFixed ) gammaObject;
                                            GammaGray = ImGearPDF.FixedToDouble( gammaValue.Value );

                                        }
                                        else
                                        {
                                            numbers = GetNumberArray( dictionary, 3, gammaKey );
                                            if ( numbers != null )
                                            {
                                                Gamma = numbers;
                                            }
                                        }
                                    }
                                }

                                ImGearPDFAtom matrixKey = new ImGearPDFAtom( "Matrix" );
                                // A Matrix with any count other than nine, such as six, is
                                // rejected and the identity stays.
                                numbers = GetNumberArray( dictionary, 9, matrixKey );
                                if ( numbers != null )
                                {
                                    Matrix = numbers;
                                }

                                ImGearPDFAtom rangeKey = new ImGearPDFAtom( "Range" );
                                numbers = GetNumberArray( dictionary, 4, rangeKey );
                                if ( numbers != null )
                                {
                                    Range = numbers;
                                }
                            }
                        }
                    }
                }
            }

            //--------------------------------------------------------------------------
            public double GammaGray
            {
                get { return gammaGray; }
                set { gammaGray = value; }
            }
            //--------------------------------------------------------------------------
            public double[] Gamma
            {
                get { return gamma; }
                set { gamma = value; }
            }
            //--------------------------------------------------------------------------
            public double[] BlackPoint
            {
                get { return blackPoint; }
                set { blackPoint = value; }
            }
            //--------------------------------------------------------------------------
            public double[] WhitePoint
            {
                get { return whitePoint; }
                set { whitePoint = value; }
            }
            //--------------------------------------------------------------------------
            public double[] Matrix
            {
                get { return matrix; }
                set { matrix = value; }
            }
            //--------------------------------------------------------------------------
            public double[] Range
            {
                get { return range; }
                set { range = value; }
            }
            //--------------------------------------------------------------------------
            private double[] GetNumberArray( ImGearPDFBasDict dictionary, int count, ImGearPDFAtom key )
            {
                // Returns null unless the key exists, holds an array, and that array has exactly
                // count elements.
                double[] result = null;
                if ( dictionary.Known( key ) )
                {
                    using ( ImGearPDFBasObj entry = dictionary.Get( key ) )
                    {
                        if ( entry.Type == ImGearPDFBasicType.ARRAY )
                        {
                            ImGearPDFBasArray array = ( ImGearPDFBasArray ) entry;
                            if ( array.Length == count )
                            {
                                result = new double[ count ];
                                for ( int index = 0; index < count; index++ )
                                {
                                    double number = 0;
                                    using ( ImGearPDFBasObj item = array.Get( ( uint ) index ) )
                                    {
                                        // Non-FIXED elements are cast directly to ImGearPDFBasInt,
                                        // so any other element type throws InvalidCastException
                                        // and aborts the whole constructor.
                                        if ( item is ImGearPDFBasFixed )
                                        {
                                            number = ImGearPDF.FixedToDouble( ( ( ImGearPDFBasFixed ) item ).Value );
                                        }
                                        else
                                        {
                                            number = ( double ) ( ( ImGearPDFBasInt ) item ).Value;
                                        }
                                    }
                                    result[ index ] = number;
                                }
                            }
                        }
                    }
                }
                return result;
            }
        }
    }
}

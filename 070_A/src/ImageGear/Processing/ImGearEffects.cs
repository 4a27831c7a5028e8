/*
 * Runs raster effects on ImGearRasterPage objects through static methods that share one
 * ImGearEffectsVerifier and throw ImGearException when a check refuses the page. Most ROI-aware
 * methods follow one path: with no ROI an all-zero rectangle is passed on, with a rectangular ROI
 * its bounding rectangle is passed, and with an ImGearROIMask the effect runs on a DuplicateRect
 * copy that RestoreROI writes back into the page. Routines that return a command store it in
 * RunningCommand of the page they actually ran on. Other effects build a RegionShading mask and
 * feed the page's rows, one at a time, to a RegionProcessing mapper. The rest construct a filter
 * object between a new IYD and its End call.
 */
using System;

namespace ImageGear.Processing
{
	using A;

    using ImageGear.Core;

    /// <summary>
    /// Contains effects applying the image processing algorithms.
    /// </summary>
    /// <threadsafety static="true" instance="true"/>
    public sealed class ImGearEffects
    {
        /// <summary>
        /// These three codes are the only ones thrown in this class. ErrorInvalidParameter covers
        /// pages rejected by VerifyRasterPage and free-hand ripple distributions that are null or
        /// empty. ErrorCannotApplyEdgeDetection is used only by ApplyEdgeDetection. Every other
        /// verifier refusal uses ErrorCannotApplyEffect.
        /// </summary>
        private const ImGearErrorCodes ErrorInvalidParameter = ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE;
        private const ImGearErrorCodes ErrorCannotApplyEffect = ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB;
        private const ImGearErrorCodes ErrorCannotApplyEdgeDetection = ImGearErrorCodes.REQUIRE_8BIT_GRAYSCALE_1CHANNEL;

        /// <summary>
        /// A single verifier instance is created when the class is first used and is shared by all
        /// calls. The public Verifier property returns this same object, so callers can run the
        /// same Can... checks before they call an effect.
        /// </summary>
        private static ImGearEffectsVerifier verifier = new ImGearEffectsVerifier();

        /// <include file="advdoc.xml" path='ImageGear/Effects/Verifier/*' />
        public static ImGearEffectsVerifier Verifier                    { get { return verifier; } }

        /// <summary>
        /// Throws the invalid-parameter code, with the message from EDE.B(126), when the verifier's
        /// IsPageFull returns false, and does nothing otherwise. Solarize, EdgeDetection and
        /// EdgeMap call it before their own verifier check, so a page that fails here never reaches
        /// that check.
        /// </summary>
        private static void VerifyRasterPage(ImGearRasterPage page)
        {
            if (! ImageGear.Processing.ImGearEffects.Verifier.IsPageFull(page))
            {
                ImGearException.ThrowError(ErrorInvalidParameter, EDE.B(126));
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Solarize/*' />
        public static void Solarize(ImGearRasterPage page, int threshold)
        {
            // Fills in the defaults for the short form: lessEqual as the mode, a channel range
            // built from the page's color space, and a fresh ImGearContrastOptions.
            VerifyRasterPage(page);
            Solarize(page, threshold, ImGearContrastModes.lessEqual, new ImGearChannelRange(page.DIB.ColorSpace), new ImGearContrastOptions());
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/ExtSolarize/*' />
        public static void Solarize(ImGearRasterPage page, int threshold, ImGearContrastModes mode, ImGearChannelRange channels)
        {
            // Only the options are defaulted here. The caller's mode and channel range are passed
            // through unchanged.
            VerifyRasterPage(page);
            Solarize(page, threshold, mode, channels, new ImGearContrastOptions());
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/ExtSolarize2/*' />
        public static void Solarize(ImGearRasterPage page, int threshold, ImGearContrastModes mode, ImGearChannelRange channels, ImGearContrastOptions options)
        {
            VerifyRasterPage(page);
            // CanApplySolarize runs after VerifyRasterPage has passed. A refusal throws before the
            // page, its ROI or its display settings are touched.
            if (!Verifier.CanApplySolarize(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // rect stays all zeros unless a non-mask ROI supplies its bounding rectangle. srcPage
            // starts as the page itself and is replaced only in the mask branch.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                // For a mask ROI, the effect runs on a separate page copied from the mask's
                // bounding rectangle. RestoreROI brings that copy back into page at the end.
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    // When DuplicateRect returns null, the method returns quietly: no exception is
                    // raised and neither the page nor its display settings change.
                    if (srcPage == null)
                    { 
                        return;
                    }
                }
                else
                {
                    // Any other ROI type is handled on the page itself, and only its bounding
                    // rectangle is forwarded to the effect routine.
                    rect = page.ROI.BoundRectangle;
                }
            }

            // ZC is called on page, not on srcPage, and only after any duplicate has already been
            // taken. It is skipped when the options set IgnoreDICOMDisplaySettings.
            if (!options.IgnoreDICOMDisplaySettings)
            {
                page.ZC();
            }

            // PixelEffects.E receives the threshold, the channel start and count, rect and true.
            // Its result goes to RunningCommand of srcPage, which is the duplicate in the mask
            // case.
            srcPage.RunningCommand = PixelEffects.E(srcPage.DIB, threshold, channels.Start, channels.Count, rect, true);

            // This is a reference comparison. srcPage differs from page only when a mask duplicate
            // was made, so RestoreROI runs in exactly that case.
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <summary>
        /// Constructs SaturationFilter with false as its last argument. Unlike Boost, it has no
        /// verifier check, no lower bound on strength and no IYD around the work.
        /// </summary>
        private static void BoostInternal(ImGearRasterPage page, double strength)
        {
            new SaturationFilter(page, strength, false);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Boost/*' />
        public static void Boost(ImGearRasterPage page, double strength)
        {
            // The verifier check comes first, so a refused page is never clamped or wrapped.
            if (!Verifier.CanApplyBoost(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // A strength below 1 is raised to 1. For example, 0.4 becomes 1, while 2.5 passes
            // unchanged, so the filter never receives a value under 1.
            if (strength < 1)
            {
                strength = 1;
            }

            // An IYD is created on the page before the filter and ended after it. The same bracket
            // surrounds every filter-object effect further down.
            IYD auxSource = new IYD(page, Res.Effects);

            // Only the constructor is called and the object is discarded. Whatever it does to the
            // page happens during construction, with true as the last argument.
            new SaturationFilter(page, strength, true);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/NightVision/*' />
        public static void NightVision(ImGearRasterPage page, ImGearNightVisionPresets preset, int borderWidth, double noise)
        {
            // Nothing below is computed unless the verifier accepts the page.
            if (!Verifier.CanApplyNightVision(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // Each preset case assigns only the variables it needs. A preset with no matching case
            // goes to default and leaves the page as it was.
            int width = 0;
            int height = 0;
            int length = 0;

			switch (preset)
			{
				default:
					break;
				case ImGearNightVisionPresets.Standard:
					// Standard stores the DIB's height in width and its width in height. Points
					// are therefore built as (height - 96, width - 96), which is still (x, y) in
					// DIB terms.
					width = page.DIB.Height;
					height = page.DIB.Width;
					// Worked example for an 800×600 DIB: width = 600 and height = 800. The rounded
					// rectangle runs from (95,95) to (704,504).
					ImGearRoundedRectangle standardParams = new ImGearRoundedRectangle();
					standardParams.LeftTop = new ImGearPoint(95, 95);
					standardParams.RightBottom = new ImGearPoint(height - 96, width - 96);
					// The radius is one twentieth of the smaller DIB side. An 800×600 DIB gives
					// 600 / 20 = 30.
					if (height > width)
					{
						standardParams.Radius = width / 20;
					}
					else
					{
						standardParams.Radius = height / 20;
					}
					// The same 95 that sets the LeftTop inset is passed to FB along with the shape
					// and 1.
					RegionShading mask = ShadingShape.FB(standardParams, 95, 1);
					ImGearPixel color1 = new ImGearPixel(3, 8);
					ImGearPixel color2 = new ImGearPixel(3, 8);
					color1[0] = 0; color1[1] = 255; color1[2] = 85;
					color2[0] = 255; color2[1] = 0; color2[2] = 0;
					// The caller's noise is forwarded together with this preset's fixed amount
					// 0.35, type 2 and strength 0.25.
					ApplyNightVision(page, mask, color1, color2, noise, 0.35f, 2, 0.25);
					break;
				// HomeCopier keeps width and height in their usual roles and insets the rectangle
				// by a seventh of the width on every side.
				case ImGearNightVisionPresets.HomeCopier:
					ImGearRoundedRectangle homeParams = new ImGearRoundedRectangle();
					width = page.DIB.Width;
					height = page.DIB.Height;
					// For a 700×500 DIB, length = 100, giving a rectangle from (100,100) to
					// (600,400) with radius 5. FB then gets 700 / 10 = 70.
					length = width / 7;
					homeParams.LeftTop = new ImGearPoint(length, length);
					homeParams.RightBottom = new ImGearPoint(width - length, height - length); ;
					homeParams.Radius = 5;
					RegionShading homemask = ShadingShape.FB(homeParams, width / 10, 1);
					ImGearPixel homeColor1 = new ImGearPixel(3, 8);
					ImGearPixel homeColor2 = new ImGearPixel(3, 8);
					homeColor1[0] = 255; homeColor1[1] = 255; homeColor1[2] = 255;
					homeColor2[0] = 77; homeColor2[1] = 151; homeColor2[2] = 28;
					// HomeCopier is the only preset that passes amount 0.8 and type 0 with
					// strength 0.35.
					ApplyNightVision(page, homemask, homeColor1, homeColor2, noise, 0.8, 0, 0.35f);
					break;
				case ImGearNightVisionPresets.PocketCamera:
					ImGearEllipse camParams = new ImGearEllipse();
					// PocketCamera swaps the names like Standard. An 800×600 DIB gives an ellipse
					// from (35,35) to (764,564), and 35 is passed to FB.
					width = page.DIB.Height;
					height = page.DIB.Width;
					camParams.LeftTop = new ImGearPoint(35, 35);
					camParams.RightBottom = new ImGearPoint(height - 36, width - 36);
					RegionShading cammask = ShadingShape.FB(camParams, 35, 1);
					ImGearPixel camColor1 = new ImGearPixel(3, 8);
					ImGearPixel camColor2 = new ImGearPixel(3, 8);
					camColor1[0] = 245; camColor1[1] = 134; camColor1[2] = 55;
					camColor2[0] = 255; camColor2[1] = 0; camColor2[2] = 0;
					ApplyNightVision(page, cammask, camColor1, camColor2, noise, 0.35f, 2, 0.35f);
					break;
				case ImGearNightVisionPresets.DualCamera:
					ImGearBinocular binParams = new ImGearBinocular();
					// DualCamera keeps width and height unswapped and picks its layout from the
					// aspect ratio.
					height = page.DIB.Height;
					width = page.DIB.Width;
					length = 0;
					// The float ratio is compared with 5/3, about 1.667. A 1000×500 DIB has ratio
					// 2 and takes the first branch; an 800×600 DIB has ratio 1.333 and takes the
					// second.
					if ((width * 1.0f / height) > (5.0 / 3.0))
					{
						// Worked example for 1000×500: length = (int)(500 / 1.2f) = 416. LeftTop
						// is ((int)((1000 - 707.2) / 2), 500 / 12) = (146, 41), RightBottom
						// mirrors it to (854, 459), and Distance = (int)(291.2) = 291.
						length = ((int)(height / 1.2f));
						binParams.LeftTop = new ImGearPoint(((int)((width - length * 1.7) / 2)), height / 12);
						// RightBottom mirrors LeftTop in both axes, so the shape is centered
						// horizontally and vertically.
						binParams.RightBottom = new ImGearPoint(width - binParams.LeftTop.X, height - binParams.LeftTop.Y);
						binParams.Distance = (int)(length * 0.7);
					}
					else
					{
						// In the second branch the size comes from the width, with a 1.8 factor
						// for the left edge and half of length for Distance.
						length = ((int)(width / 1.2f));
						binParams.LeftTop = new ImGearPoint(((int)((width - length * 1.8) / 2)), height / 12);
						binParams.RightBottom = new ImGearPoint(width - binParams.LeftTop.X, height - binParams.LeftTop.Y);
						binParams.Distance = length / 2;
					}
					// The feather passed to FB scales with length. In the 1000×500 example it is
					// 416 / 20 = 20.
					RegionShading binmask = ShadingShape.FB(binParams, length / 20, 1);
					ImGearPixel binColor1 = new ImGearPixel(3, 8);
					ImGearPixel binColor2 = new ImGearPixel(3, 8);
					binColor1[0] = 0; binColor1[1] = 255; binColor1[2] = 85;
					binColor2[0] = 255; binColor2[1] = 0; binColor2[2] = 0;
					ApplyNightVision(page, binmask, binColor1, binColor2, noise, 0.35f, 2, 0.25);
					break;
				case ImGearNightVisionPresets.NumberOne:
					ImGearRoundedRectangle No1Params = new ImGearRoundedRectangle();
					// NumberOne swaps the names and uses a small inset. An 800×600 DIB gives
					// (15,15) to (784,584) with radius 30, while FB gets a fixed 25.
					width = page.DIB.Height;
					height = page.DIB.Width;
					No1Params.LeftTop = new ImGearPoint(15, 15);
					No1Params.RightBottom = new ImGearPoint(height - 16, width - 16);

					if (height > width)
					{
						No1Params.Radius = width / 20;
					}
					else
					{
						No1Params.Radius = height / 20;
					}

					RegionShading No1mask = ShadingShape.FB(No1Params, 25, 1);
					ImGearPixel no1Color1 = new ImGearPixel(3, 8);
					ImGearPixel no1Color2 = new ImGearPixel(3, 8);
					no1Color1[0] = 255; no1Color1[1] = 255; no1Color1[2] = 255;
					no1Color2[0] = 77; no1Color2[1] = 151; no1Color2[2] = 28;
					// This is the only preset that passes amount 0 and type 1.
					ApplyNightVision(page, No1mask, no1Color1, no1Color2, noise, 0, 1, 0.25);
					break;
				case ImGearNightVisionPresets.NumberTwo:
					ImGearEllipse No2Params = new ImGearEllipse();
					// NumberTwo centers a circle whose diameter is half of the smaller DIB side.
					width = page.DIB.Height;
					height = page.DIB.Width;
					length = 0;
					// For 800×600: width = 600 and height = 800, so length = 300.
					if (height > width)
					{
						length = width / 2;
					}
					else
					{
						length = height / 2;
					}
					// Continuing the example: LeftTop = ((800 - 300) / 2, (600 - 300) / 2) =
					// (250,150) and RightBottom = (550,450). This is a 300-pixel circle centered
					// on the DIB, and FB gets 300 / 20 = 15.
					No2Params.LeftTop = new ImGearPoint((height - length) / 2, (width - length) / 2);
					No2Params.RightBottom = new ImGearPoint(height - (height - length) / 2, width - (width - length) / 2);
					RegionShading No2mask = ShadingShape.FB(No2Params, length / 20, 1);
					ImGearPixel no2Color1 = new ImGearPixel(3, 8);
					ImGearPixel no2Color2 = new ImGearPixel(3, 8);
					no2Color1[0] = 0; no2Color1[1] = 255; no2Color1[2] = 0;
					no2Color2[0] = 255; no2Color2[1] = 0; no2Color2[2] = 0;
					ApplyNightVision(page, No2mask, no2Color1, no2Color2, noise, 0.35f, 0, 0.25);
					break;
				case ImGearNightVisionPresets.NumberThree:
					ImGearRectangle No3Params = new ImGearRectangle();
					// NumberThree uses a plain rectangle inset on every side by a tenth of the
					// width. The same length is also the FB feather.
					width = page.DIB.Width;
					height = page.DIB.Height;
					// For a 1000×800 DIB, length = 100, giving a rectangle from (100,100) to
					// (900,700), and 100 is passed to FB.
					length = width / 10;
					No3Params.Left = length;
					No3Params.Top = length;
					No3Params.Right = width - length;
					No3Params.Bottom = height - length;
					RegionShading No3mask = ShadingShape.FB(No3Params, length, 1);
					ImGearPixel no3Color1 = new ImGearPixel(3, 8);
					ImGearPixel no3Color2 = new ImGearPixel(3, 8);
					no3Color1[0] = 124; no3Color1[1] = 158; no3Color1[2] = 222;
					no3Color2[0] = 77; no3Color2[1] = 151; no3Color2[2] = 28;
					ApplyNightVision(page, No3mask, no3Color1, no3Color2, noise, 0.35f, 0, 0.35f);
					break;
			}
		}

        /// <summary>
        /// All NightVision presets end here. The mask, the two colors and the numeric settings go
        /// into one region mapper, and every row of the page goes through it.
        /// </summary>
        internal static void ApplyNightVision(ImGearRasterPage page, RegionShading mask, ImGearPixel color1, ImGearPixel color2, double noise, double amount, int type, double strength)
        {
            // The IYD is created before any row is processed, and End is called once the loop has
            // finished.
            IYD auxSource = new IYD(page, Res.Effects);
            RegionProcessing mapper = null;
            ImGearColorSpace colorSpace = page.DIB.ColorSpace;
            // A NightVisionRegionProcessing is built only for RGB pages whose first channel depth
            // is 8.
            if (colorSpace.Value == ImGearColorSpaceIDs.igcsRGB && page.DIB.ChannelDepths[0] == 8)
            {
                mapper = new NightVisionRegionProcessing(page, mask, color1, color2, noise, amount, type, strength);
            }

            // Each row comes from GetRaster: Content is the backing array and Offset is where the
            // row starts in it. mapper.S receives those together with the row index and the DIB
            // width, working top to bottom.
            for (int i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef rasterRef = page.DIB.GetRaster(i);
                mapper.S(rasterRef.Content, i, rasterRef.Offset, page.DIB.Width);
            }

            auxSource.End();     
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Spotlights/*' />
        public static void Spotlights(ImGearRasterPage page, ImGearSpotlight[] lights, double darkenBy)
        {
            // The verifier runs before any light is modified, so a refusal leaves the lights array
            // as it was.
            if (!Verifier.CanApplySpotlights(page))
			{
				ImGearException.ThrowError(ErrorCannotApplyEffect);
			}

            ImGearColorSpace color = page.DIB.ColorSpace;
            // The depth array is cloned so that each ConvertPixelFormat call below gets its own
            // array, not the DIB's ChannelDepths.
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            IYD auxSource = new IYD(page, Res.Effects);

            // colors keeps the value returned by each light's Color.Clone, so the loop after the
            // lighting can put it back.
            ImGearPixel[] colors = new ImGearPixel[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                colors[i] = lights[i].Color.Clone();
                // The light's own Color is converted in place to the page's color space and
                // depths. ClearY is then called on the light before SpotlightLighting is built.
                ImGearRasterProcessing.ConvertPixelFormat(lights[i].Color, color, depths, null, page);
                lights[i].ClearY();
            }

            // darkenBy becomes the factor 1 - darkenBy: 0.3 gives 0.7, 0 gives 1, and 1 gives 0.
            SpotlightLighting glow = new SpotlightLighting(page, lights, 1 - darkenBy);
            glow.D();

            // Each light's Color is set back to the saved clone. After the call the array again
            // holds the colors from before the format conversion.
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].Color = colors[i];
            }

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/SpotlightsPreview/*' />
        public static void SpotlightsPreview(ImGearRasterPage page, ImGearRasterPage previewPage, ImGearSpotlight[] lights, double darkenBy)
        {
            // The page is verified; previewPage goes through no verifier check.
            if (!Verifier.CanApplySpotlights(page))
			{
				ImGearException.ThrowError(ErrorCannotApplyEffect);
			}

            ImGearColorSpace color = page.DIB.ColorSpace;
            // Conversion uses the page's color space and depths, not those of previewPage.
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            // Two IYD objects are created, one for previewPage and one for page. End is called on
            // the preview's first, after the light colors are restored.
            IYD auxSource = new IYD(previewPage, Res.Effects);
            IYD auxSourcePage = new IYD(page, Res.Effects);


            ImGearPixel[] colors = new ImGearPixel[lights.Length];
            for (int i = 0; i < lights.Length; i++)
            {
                colors[i] = lights[i].Color.Clone();
                ImGearRasterProcessing.ConvertPixelFormat(lights[i].Color, color, depths, null, page);
                lights[i].ClearY();
            }

            // The lighting object is built on page with the same 1 - darkenBy factor as
            // Spotlights, and glow.E receives previewPage.
            SpotlightLighting glow = new SpotlightLighting(page, lights, 1 - darkenBy);
            glow.E(previewPage);

            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].Color = colors[i];
            }

            auxSource.End();
            auxSourcePage.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Vignette/*' />
        public static void Vignette(ImGearRasterPage page, IImGearShape shape, int smoothWidth, double smoothFactor, ImGearPixel fillColor, bool fillInside)
        {
            // A refused page throws before the mask is built.
            if (!Verifier.CanApplyVignette(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // smoothAccent = 4·f². A smoothFactor of 0.5 gives 1, 1 gives 4 and 1.5 gives 9, and a
            // negative factor gives the same value as its absolute value.
            double smoothAccent = 4 * smoothFactor * smoothFactor;

            // The mask comes from the caller's shape, smoothWidth and smoothAccent. ApplyMask then
            // fills the page with fillColor according to fillInside.
            RegionShading mask = ShadingShape.FB(shape, smoothWidth, smoothAccent);

            ApplyMask(page, mask, fillColor, fillInside);
        }

        /// <summary>
        /// Shared by Vignette and RoundCorners. The fill color is converted to the page format, a
        /// filler is picked by color space and first channel depth, and every row is passed through
        /// it.
        /// </summary>
        internal static void ApplyMask(ImGearRasterPage page, RegionShading mask, ImGearPixel fillColor, bool fillInside)
        {
            ImGearColorSpace col = page.DIB.ColorSpace;
            // The depth array is cloned so the conversion does not receive the DIB's own
            // ChannelDepths array.
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            // This IYD is created with EDE.B(109) instead of the Res.Effects value the other
            // effects use.
            IYD auxSource = new IYD(page, EDE.B(109));

            RegionProcessing mapper = null;

            // The format conversion acts on the clone held in fill, not on the fillColor argument.
            ImGearPixel fill = fillColor.Clone();
            ImGearRasterProcessing.ConvertPixelFormat(fill, col, depths, null, page);
            ImGearColorSpace colorSpace = page.DIB.ColorSpace;
            // The four tests pair RGB or Gray with a first channel depth of 8 or 16. Because each
            // pair is different, at most one of them assigns mapper.
            if (colorSpace.Value == ImGearColorSpaceIDs.igcsRGB)
            {
                if (page.DIB.ChannelDepths[0] == 8)
                {
                    mapper = new Rgb8RegionFill(mask, fill, fillInside);
                }
            }

            colorSpace = page.DIB.ColorSpace;
            if (colorSpace.Value == ImGearColorSpaceIDs.igcsRGB)
            {
                if (page.DIB.ChannelDepths[0] == 16)
                {
                    mapper = new Rgb16RegionFill(mask, fill, fillInside);
                }
            }

            colorSpace = page.DIB.ColorSpace;
            if (colorSpace.Value == ImGearColorSpaceIDs.igcsGray)
            {
                if (page.DIB.ChannelDepths[0] == 8)
                {
                    mapper = new Alpha8RegionFill(mask, fill, fillInside);
                }
            }

            colorSpace = page.DIB.ColorSpace;
            if (colorSpace.Value == ImGearColorSpaceIDs.igcsGray)
            {
                if (page.DIB.ChannelDepths[0] == 16)
                {
                    mapper = new Alpha16RegionFill(mask, fill, fillInside);
                }
            }

            // The row loop matches the one in ApplyNightVision: row index, backing array, offset
            // and DIB width are passed for each row from top to bottom.
            for (int i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef rasterRef = page.DIB.GetRaster(i);
                mapper.S(rasterRef.Content, i, rasterRef.Offset, page.DIB.Width);
            }

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Picturize/*' />
        public static ImGearRasterPage Picturize(ImGearPicturizeMatchingMatrix matchingMatrix, ImGearPicturizeDistributionSettings distributionSettings, ImGearPicturizeMixingSettings mixingSettings)
        {
            // The brightness array puts AllowBrightnessChange first and AllowColorChange in the
            // next two places. With 0.2 and 0.5 it becomes {0.2, 0.5, 0.5}, while
            // AllowPixelsChange is repeated in all three places of the second array.
            double[] allowBrightnessChange = new double[] { mixingSettings.AllowBrightnessChange, mixingSettings.AllowColorChange, mixingSettings.AllowColorChange };
            double[] allowPixelsChange = new double[] { mixingSettings.AllowPixelsChange, mixingSettings.AllowPixelsChange, mixingSettings.AllowPixelsChange };
            // Takes no page. The returned page is whatever MakeResultingImage builds from the
            // matching matrix, using MaxRepeatCount and the two arrays.
            return matchingMatrix.MakeResultingImage(distributionSettings.MaxRepeatCount, allowBrightnessChange, allowPixelsChange);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/ToyCamera/*' />
        public static void ToyCamera(ImGearRasterPage page, int vignetteRadius, int vignetteWidth, double vignetteDarkness, int vignetteBlur, double noiseAmount, double saturationAmount, double fisheyeAmount)
        {
            // All later steps, including the inner Pinch call, run only after the toy-camera check
            // has passed.
            if (!Verifier.CanApplyToyCamera(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            IYD auxSource = new IYD(page, Res.Effects);
            RegionProcessing mapper = null;

            // The vignette ellipse is a circle of vignetteRadius centered on the DIB. For 640×480
            // with radius 100 it runs from (220,140) to (420,340).
            ImGearEllipse ellipse = new ImGearEllipse();
            int width = page.DIB.Width;
            int height = page.DIB.Height;
            // diag is half the diagonal, truncated. A 640×480 DIB gives sqrt(409600 + 230400) / 2
            // = 400, so the pinch radius reaches the corners from the center.
            int diag = (int)(Math.Sqrt(width * width + height * height) / 2);

            ellipse.LeftTop = new ImGearPoint(width / 2 - vignetteRadius, height / 2 - vignetteRadius);
            ellipse.RightBottom = new ImGearPoint(width / 2 + vignetteRadius, height / 2 + vignetteRadius);
            // The mask is built from the DIB size before the pinch runs, with vignetteWidth and 1
            // passed to FB.
            RegionShading mask = ShadingShape.FB(ellipse, vignetteWidth, 1);

            // The fisheye is a Pinch at the DIB center with the sign of fisheyeAmount flipped,
            // interpolation on and a null color. 0.5 becomes -0.5f, and Pinch makes its own
            // verifier and ROI checks.
            Pinch(page, new ImGearPoint(page.DIB.Width / 2, page.DIB.Height / 2), diag, (float)(-fisheyeAmount), true, null);

            // The region mapper is created only for 8-bit RGB, and it receives the darkness, blur,
            // noise and saturation values.
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.igcsRGB)
            {
                if (page.DIB.ChannelDepths[0] == 8)
                {
                    mapper = new ToyCameraRegionProcessing(page, mask, vignetteDarkness, vignetteBlur, noiseAmount, saturationAmount);
                }
            }

            for (int i = 0; i < page.DIB.Height; i++)
            {
                ImGearArrayRef rasterRef = page.DIB.GetRaster(i);
                mapper.S(rasterRef.Content, i, rasterRef.Offset, page.DIB.Width);
            }

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RemoveChromaticAberration/*' />
        public static void RemoveChromaticAberration(ImGearRasterPage page, double redScale, double blueScale, ImGearPoint centerPoint)
        {

            if (!Verifier.CanApplyRemoveChromaticAberration(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The IYD is created before the scales are clamped. The clamping does not touch the
            // page.
            IYD auxSource = new IYD(page, Res.Effects);

            // Both scales are clamped to the range 0.95 to 1.05. A red scale of 1.2 becomes 1.05
            // and a blue scale of 0.9 becomes 0.95.
            if (redScale < 1 - 0.05)
            {
                redScale = 1 - 0.05;
            }

            if (blueScale < 1 - 0.05)
            {
                blueScale = 1 - 0.05;
            }

            if (redScale > 1 + 0.05)
            {
                redScale = 1 + 0.05;
            }

            if (blueScale > 1 + 0.05)
            {
                blueScale = 1 + 0.05;
            }

            // The order is red, green, blue, and green is fixed at 1 before normalizing.
            double[] channelScales = new double[] { redScale, 1, blueScale };

            // Finds the smallest of the three scales. It starts from index 0, so the first entry
            // is compared with itself harmlessly.
            double min = channelScales[0];
            for (int i = 0; i < 3; i++)
            {
                if (channelScales[i] < min)
                {
                    min = channelScales[i];
                }
            }

            // Dividing by the minimum makes the smallest scale exactly 1. Red 1.02 and blue 0.97
            // give {1.0515, 1.0309, 1}.
            for (int i = 0; i < 3; i++)
            {
                channelScales[i] /= min;
            }

            // The constructor receives the normalized scales and the caller's center point; the
            // object is not kept.
            new ChromaticAberrationRemoval(page, channelScales, centerPoint);

            auxSource.End();

        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/AdjustWhiteBalance/*' />    
        public static void AdjustWhiteBalance(ImGearRasterPage page, ImGearDoublePoint sourceWhiteXY, ImGearDoublePoint destinationWhiteXY)
        {
            if (!Verifier.CanApplyAdjustWhiteBalance(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The white points are passed to WhiteBalanceAdjustment as given; only the verifier
            // gates them.
            IYD auxSource = new IYD(page, Res.Effects);

            new WhiteBalanceAdjustment(page, sourceWhiteXY, destinationWhiteXY);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/AdjustWhiteBalance2/*' />        
        public static void AdjustWhiteBalance(ImGearRasterPage page, ImGearWhiteBalancePreset sourceWhite, ImGearWhiteBalancePreset destinationWhite)
        {
            if (!Verifier.CanApplyAdjustWhiteBalance(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            IYD auxSource = new IYD(page, Res.Effects);

            // Each preset is turned into an ImGearWhiteBalance, and its GetWhiteXY result feeds
            // the same adjustment as the point-based overload.
            ImGearWhiteBalance sourceWB = new ImGearWhiteBalance(sourceWhite);
            ImGearWhiteBalance destinationWB = new ImGearWhiteBalance(destinationWhite);

            new WhiteBalanceAdjustment(page, sourceWB.GetWhiteXY(), destinationWB.GetWhiteXY());

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RoundCorners/*' />    
        public static void RoundCorners(ImGearRasterPage page, int radius, ImGearPixel fillColor)
        {
            if (!Verifier.CanApplyRoundCorners(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The rounded rectangle spans the whole DIB, from (0,0) to (Width - 1, Height - 1),
            // with the caller's radius.
            ImGearRoundedRectangle corners = new ImGearRoundedRectangle();
            corners.LeftTop = new ImGearPoint(0, 0);
            corners.RightBottom = new ImGearPoint(page.DIB.Width-1, page.DIB.Height - 1);
            corners.Radius = radius;
            // FB receives 1 and 2 here, fixed values that differ from the 4·f² accent Vignette
            // computes.
            RegionShading mask = ShadingShape.FB(corners, 1, 2);

            // fillInside is false, so ApplyMask gets the opposite flag from a Vignette call that
            // passes true.
            ApplyMask(page, mask, fillColor, false);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Duotone/*' />
        public static void Duotone(ImGearRasterPage page, ImGearPixel color1, ImGearPixel color2)
        {
            if (!Verifier.CanApplyDuotone(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The page's color space and a cloned depth array are read before the IYD is created,
            // and both are used for the two conversions.
            ImGearColorSpace col = page.DIB.ColorSpace;
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            IYD auxSource = new IYD(page, Res.Effects);

            // Both colors are cloned first, and only the clones are converted to the page's format
            // before DuotoneFilter.A receives them.
            ImGearPixel c1 = color1.Clone();
            ImGearPixel c2 = color2.Clone();
            ImGearRasterProcessing.ConvertPixelFormat(c1, col, depths, null, page);
            ImGearRasterProcessing.ConvertPixelFormat(c2, col, depths, null, page);

            DuotoneFilter.A(page, c1, c2);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Sepia/*' />
        public static void Sepia(ImGearRasterPage page, ImGearPixel sepiaColor)
        {
            if (!Verifier.CanApplySepia(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The same preparation as Duotone, but with a single color.
            ImGearColorSpace col = page.DIB.ColorSpace;
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            IYD auxSource = new IYD(page, Res.Effects);

            // The clone, not the sepiaColor argument, is converted, and the converted clone is
            // given to SepiaFilter.
            ImGearPixel sepia = sepiaColor.Clone();
            ImGearRasterProcessing.ConvertPixelFormat(sepia, col, depths, null, page);

            new SepiaFilter(page, sepia);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/HotWax/*' />
        public static void HotWax(ImGearRasterPage page, ImGearPixel waxColor)
        {
            if (!Verifier.CanApplyHotWax(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearColorSpace col = page.DIB.ColorSpace;
            int[] depths = (int[])page.DIB.ChannelDepths.Clone();

            IYD auxSource = new IYD(page, Res.Effects);

            // The wax color is cloned and converted like the other effect colors before its
            // channels are read.
            ImGearPixel wax = waxColor.Clone();
            ImGearRasterProcessing.ConvertPixelFormat(wax, col, depths, null, page);

            // Each of the first three channels is divided by 2 raised to BitsPerChannel. At 8 bits
            // the divisor is 256, so (255, 128, 0) becomes (0.996, 0.5, 0).
            double[] whiteXYZ = new double[] { 1.0 * wax[0] / (1 << wax.BitsPerChannel), 1.0 * wax[1] / (1 << wax.BitsPerChannel), 1.0 * wax[2] / (1 << wax.BitsPerChannel) };

            // AYD is constructed with the page and that three-value array; the object is not kept.
            new AYD(page, whiteXYZ);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/DetectArea/*'/>
        public static void DetectArea(ImGearRasterPage page, ImGearPoint point, IImGearPixelChecker checker)
        {
            // DetectArea and ProcessArea share the CanApplyProcessArea check.
            if (!Verifier.CanApplyProcessArea(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The result of FindRegion replaces any existing ROI on the page. The cast throws
            // InvalidCastException if the result is not an ImGearROI.
            page.ROI = (ImGearROI)RegionFinder.FindRegion(page.DIB, point, checker);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/ProcessArea/*'/>
        public static void ProcessArea(ImGearRasterPage page, IImGearPixelProcessor processor)
        {
            if (!Verifier.CanApplyProcessArea(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // ProcessArea uses the same three-way ROI handling as Solarize, but with no
            // display-settings step.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // PixelEffects.J receives the caller's processor and rect; its return value is not
            // stored.
            PixelEffects.J(srcPage.DIB, processor, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Pixelate/*'/>
        public static void Pixelate(ImGearRasterPage page, ImGearPixelateFillParams fillParameters, ImGearPixelateCellParams cellParameters, ImGearPixelateBorderParams borderParameters)
        {
            if (!Verifier.CanApplyMosaic(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The pixelate effect is gated by CanApplyMosaic, the same check Mosaic uses.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // Besides the three parameter objects and rect, PixelateAndMosaic.A receives the fixed
            // values 0 and -1.
            srcPage.RunningCommand = PixelateAndMosaic.A(srcPage.DIB, fillParameters, cellParameters, borderParameters, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Mosaic/*'/>
        public static void Mosaic(ImGearRasterPage page, ImGearMosaicFillParams fillParameters, ImGearMosaicCellParams cellParameters, ImGearMosaicBorderParams borderParameters, ImGearMosaicShadowParams shadowParameters)
        {
            if (!Verifier.CanApplyMosaic(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            // cellParams starts as the caller's object and is replaced by a copy only in the mask
            // branch, so the caller's object is never modified.
            ImGearMosaicCellParams cellParams = cellParameters;

            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // The copy carries over Width, Type and Height, and moves the polar center
                    // into the duplicate's coordinates.
                    if (cellParameters != null)
                    {
                        cellParams = new ImGearMosaicCellParams();
                        cellParams.Width = cellParameters.Width;
                        cellParams.Type = cellParameters.Type;
                        cellParams.Height = cellParameters.Height;
                        // The center is shifted only on axes where the bound is greater than zero.
                        // With Left 40, Top 0 and center (100,60), the copy gets (60,60).
                        if (page.ROI.BoundRectangle.Left > 0)
                        {
                            cellParams.PolarCenterX = cellParameters.PolarCenterX - page.ROI.BoundRectangle.Left;
                        }
                        else
                        {
                            cellParams.PolarCenterX = cellParameters.PolarCenterX;
                        }
                        if (page.ROI.BoundRectangle.Top > 0)
                        {
                            cellParams.PolarCenterY = cellParameters.PolarCenterY - page.ROI.BoundRectangle.Top;
                        }
                        else
                        {
                            cellParams.PolarCenterY = cellParameters.PolarCenterY;
                        }
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // PixelateAndMosaic.B receives the fixed values 5, 0 and -1 after the parameter
            // objects.
            srcPage.RunningCommand = PixelateAndMosaic.B(srcPage.DIB, fillParameters, cellParams, borderParameters, shadowParameters, 5, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Pinch/*'/>
        public static void Pinch(ImGearRasterPage page, ImGearPoint center, int radius, float strength, bool interpolate, ImGearPixel color)
        {
            // The interpolate flag takes part in the verifier check, so the same page may pass or
            // fail depending on it.
            if (!Verifier.CanApplyPinch(page, interpolate))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // In the mask case the center is shifted by the bound's left and top.
                    // (300,200) with a bound at (100,50) becomes (200,150) within the duplicate.
                    center.X = center.X - page.ROI.BoundRectangle.Left;
                    center.Y = center.Y - page.ROI.BoundRectangle.Top;
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // The radius and strength are passed unshifted, because only the center depends on the
            // origin.
            srcPage.RunningCommand = PinchEffect.Apply(srcPage.DIB, center, radius, strength, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/WarpCylinder/*'/>
        public static void WarpCylinder(ImGearRasterPage page, int distance, int radius, int height, bool horizontal, bool interpolate, ImGearPixel color)
        {
            // The cylinder check also receives the interpolate flag.
            if (!Verifier.CanApplyCylinder(page, interpolate))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // distance is measured from the top for a horizontal cylinder and from the
                    // left for a vertical one. A horizontal distance of 250 with a bound Top of 80
                    // becomes 170.
                    if (horizontal)
                    {
                        distance -= page.ROI.BoundRectangle.Top;
                    }
                    else
                    {
                        distance -= page.ROI.BoundRectangle.Left;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // Cylinder.Apply receives the adjusted distance along with the unchanged radius,
            // height, orientation and fill color.
            srcPage.RunningCommand = Cylinder.Apply(srcPage.DIB, distance, radius, height, horizontal, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/WarpSphere/*'/>
        public static void WarpSphere(ImGearRasterPage page, ImGearPoint center, int radius, int height, bool interpolate, ImGearPixel color)
        {
            // The sphere check also receives the interpolate flag.
            if (!Verifier.CanApplySphere(page, interpolate))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // The center is shifted into the duplicate's coordinates exactly as in Pinch.
                    center.X = center.X - page.ROI.BoundRectangle.Left;
                    center.Y = center.Y - page.ROI.BoundRectangle.Top;
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = Sphere.Apply(srcPage.DIB, center, radius, height, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/WarpParabolic/*'/>
        public static void WarpParabolic(ImGearRasterPage page, ImGearPoint center, float strength, int radiusX, int radiusY, bool interpolate, ImGearPixel color)
        {
            // WarpParabolic is gated by CanApplyPinch, the same check as Pinch.
            if (!Verifier.CanApplyPinch(page, interpolate))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // The center shift matches Pinch. radiusX and radiusY are passed unchanged.
                    center.X = center.X - page.ROI.BoundRectangle.Left;
                    center.Y = center.Y - page.ROI.BoundRectangle.Top;
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = Bulge.Apply(srcPage.DIB, center, strength, radiusX, radiusY, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RadialWave/*'/>
        public static void RadialWave(ImGearRasterPage page, ImGearPoint center, float amplitude, float frequency, float phase, float attenuation, bool interpolate, ImGearPixel color)
        {
            // RadialWave has no verifier call and starts straight with the ROI handling.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }

                    // The ripple center is shifted into the duplicate's coordinates like the warp
                    // centers.
                    center.X = center.X - page.ROI.BoundRectangle.Left;
                    center.Y = center.Y - page.ROI.BoundRectangle.Top;
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = RippleEffect.Apply(srcPage.DIB, center, amplitude, frequency, phase, attenuation, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/DirectionalWave/*'/>
        public static void DirectionalWave(ImGearRasterPage page, float angle, float amplitude, float frequency, float phase, float attenuation, bool interpolate, ImGearPixel color)
        {
            // DirectionalWave also starts without a verifier call. It takes an angle rather than a
            // point, so the mask branch has nothing to shift.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = WaveEffect.Apply(srcPage.DIB, angle, amplitude, frequency, phase, attenuation, interpolate, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/EdgeDetection/Method/*'/>
        public static void EdgeDetection(ImGearRasterPage page, ImGearEdgeDetectionMethods method)
        {
            // The channel range is built from the page's color space before the private overload
            // runs.
            VerifyRasterPage(page);
            ApplyEdgeDetection(page, method, new ImGearChannelRange(page.DIB.ColorSpace));
        }

        /// <summary>
        /// Edge detection is refused with the REQUIRE_8BIT_GRAYSCALE_1CHANNEL code rather than the
        /// general effect code used elsewhere.
        /// </summary>
        private static void ApplyEdgeDetection(ImGearRasterPage page, ImGearEdgeDetectionMethods method, ImGearChannelRange channels)
        {
            VerifyRasterPage(page);

            if (!Verifier.CanApplyEdgeDetection(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEdgeDetection);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // EX.O receives the method, the channel start and count and rect; its result goes to
            // srcPage's RunningCommand.
            srcPage.RunningCommand = EX.O(srcPage.DIB, method, channels.Start, channels.Count, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/EdgeMap/Method/*'/>
        public static void EdgeMap(ImGearRasterPage page, ImGearEdgeMapMethods method)
        {
            // The short EdgeMap form defaults the channel range from the color space and
            // delegates.
            VerifyRasterPage(page);
            EdgeMap(page, method, new ImGearChannelRange(page.DIB.ColorSpace));
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/EdgeMap/Method/Channels/*'/>
        public static void EdgeMap(ImGearRasterPage page, ImGearEdgeMapMethods method, ImGearChannelRange channels)
        {
            VerifyRasterPage(page);

            // Unlike edge detection, a refused edge map throws the general effect code.
            if (!Verifier.CanApplyEdgeMap(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // EX.T gets the same argument pattern as EX.O in ApplyEdgeDetection.
            srcPage.RunningCommand = EX.T(srcPage.DIB, method, channels.Start, channels.Count, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Perspective/*'/>
        public static void Perspective(ImGearRasterPage page, ImGearPoint point0, ImGearPoint point1, ImGearPoint point2, ImGearPoint point3, ImGearPixel color)
        {
            // All four corner points pass through the ROI branches unchanged.
            if (!Verifier.CanApplyPerspective(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // QuadWarp.Apply receives the four points, the fill color, the fixed values 0 and -1,
            // and rect.
            srcPage.RunningCommand = QuadWarp.Apply(srcPage.DIB, point0, point1, point2, point3, color, 0, -1, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/DropShadow/*'/>
        public static void DropShadow(ImGearRasterPage page, int width, int distance, int angle, ImGearPixel insideColor, ImGearPixel outsideColor)
        {
            // DropShadow has no ROI handling; GYD.B receives the whole DIB, and the result is
            // stored on page.
            if (!Verifier.CanApplyDropShadow(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            page.RunningCommand = GYD.B(page.DIB, width, distance, angle, insideColor, outsideColor);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RadialLight/*'/>
        public static void RadialLight(ImGearRasterPage page, ImGearPoint center, float[] amplitude, float frequency, float phase, float attenuation)
        {
            // The four light effects share CanApplyFunctionalLights and the same ROI pattern. Only
            // RadialLight and FreeRadialLight take a center, and neither shifts it for the
            // duplicate.
            if (!Verifier.CanApplyFunctionalLights(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // The light is computed on the source page's DIB and limited to rect.
            srcPage.RunningCommand = LightEffects.A(srcPage.DIB, center, amplitude, frequency, phase, attenuation, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/DirectionalLight/*'/>
        public static void DirectionalLight(ImGearRasterPage page, float direction, float[] amplitude, float frequency, float phase, float attenuation)
        {
            // The direction and amplitude array are passed straight to LightEffects.B.
            if (!Verifier.CanApplyFunctionalLights(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = LightEffects.B(srcPage.DIB, direction, amplitude, frequency, phase, attenuation, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/FreeRadialLight/*'/>
        public static void FreeRadialLight(ImGearRasterPage page, ImGearPoint center, float[] points, float[] amplitude, float frequency, float phase, float attenuation)
        {
            // The points array goes to LightEffects.C unchanged, between the center and the
            // amplitudes.
            if (!Verifier.CanApplyFunctionalLights(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = LightEffects.C(srcPage.DIB, center, points, amplitude, frequency, phase, attenuation, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/FreeDirectionalLight/*'/>
        public static void FreeDirectionalLight(ImGearRasterPage page, float direction, float[] points, float[] amplitude, float frequency, float phase, float attenuation)
        {
            // The free directional form passes direction and points to LightEffects.D unchanged.
            if (!Verifier.CanApplyFunctionalLights(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            srcPage.RunningCommand = LightEffects.D(srcPage.DIB, direction, points, amplitude, frequency, phase, attenuation, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }


        /// <include file="advdoc.xml" path='ImageGear/Effects/Spatter/*'/>
        public static void Spatter(ImGearRasterPage page, int horizontalDiffusion, int verticalDiffusion, int smoothness)
        {
            // Both diffusion values and smoothness reach QAE.PJ unchanged; the only gate is
            // CanApplySpatter.
            if (!Verifier.CanApplySpatter(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // The spatter is applied to the source page's DIB and limited to rect.
            srcPage.RunningCommand = QAE.PJ(srcPage.DIB, horizontalDiffusion, verticalDiffusion, smoothness, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Fragment/*'/>
        public static void Fragment(ImGearRasterPage page, int displacement)
        {
            // displacement is passed to JYD.AI unchanged once CanApplyFragment has passed.
            if (!Verifier.CanApplyFragment(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // The fragment is applied to the source page's DIB and limited to rect.
            srcPage.RunningCommand = JYD.AI(srcPage.DIB, displacement, rect);

            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Oilify/*' />
        public static void Oilify(ImGearRasterPage page, int brushSize)
        {
            if (!Verifier.CanApplyOilify(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // savedDepths stays null unless the depths are narrowed below, and that null is what
            // skips the restore at the end.
            int[] savedDepths = null;
            /*1:extended depth, indexed color is not supported*/
            if (page.DIB.BitsPerChannel > 8 && (((int)(page.DIB.ColorSpace.Value) & 0xFF) != 3))
            {
                // Narrowing happens only when BitsPerChannel is above 8 and the low byte of the
                // color-space value is not 3. A 16-bit RGB page with depths {16,16,16} is
                // converted to {8,8,8}.
                int[] customDepths = new int[page.DIB.ChannelDepths.Length];
                for (int i = 0; i < customDepths.Length; i++)
                {
                    customDepths[i] = 8;
                }
                // The original depths are cloned before the change, so the later restore has its
                // own copy to pass back.
                savedDepths = (int[])page.DIB.ChannelDepths.Clone();
                ImGearRasterProcessing.ChangeChannelDepths(page, customDepths);
            }
            /*end 1*/

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }
            // ModeFilter.GJ runs on the narrowed data, with brushSize and rect.
            srcPage.RunningCommand = ModeFilter.GJ(srcPage.DIB, brushSize, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }

            /*2:restore depths as indexed color is not supported*/
            if (savedDepths != null)
            {
                // Runs after RestoreROI, so the depths change back on the full page.
                ImGearRasterProcessing.ChangeChannelDepths(page, savedDepths);
            }
            /*end 2*/
 
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Pointillist/*' />
        public static void Pointillist(ImGearRasterPage page, int pointSize, ImGearBrushType pointType, int smoothness, ImGearPixel color)
        {
            if (!Verifier.CanApplyPointillist(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }
            
            /*3:user can't select smoothness for patette image*/
            if (page.DIB.Palette != null)
            {
                // smoothness is forced to 0 only when a palette exists and both PaletteTools.E and
                // PaletteTools.F return false for it.
                if (!PaletteTools.E(page.DIB.Palette))
                {
                    if (!PaletteTools.F(page.DIB.Palette))
                    {
                        smoothness = 0;
                    }
                }
            }
            /*end 3*/

            ImGearRasterPage srcPage = page;
            // No rectangle is computed here, so a non-mask ROI has no effect on this call; only
            // the mask case switches to a duplicate.
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
            }
            // The point fill works on the source page's DIB with no rectangle argument.
            srcPage.RunningCommand = BrushPainter.Apply(srcPage.DIB, pointSize, pointType, smoothness, color);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/LensFlare/*' />
        public static void LensFlare(ImGearRasterPage page, ImGearPoint flareCenter, double primaryBrightness, double secondaryBrightness, ImGearLensFlareType flareType)
        {
            if (!Verifier.CanApplyLensFlare(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }

            // Negative brightness values are raised to 0, and positive values pass unchanged.
            if (primaryBrightness < 0)
            {
                primaryBrightness = 0;
            }

            if (secondaryBrightness < 0)
            {
                secondaryBrightness = 0;
            }
 
            // LensFlareFilter.BI() is called before any of the setups is read.
            LensFlareFilter.BI();
            LensFlareSettings setup;            
            // OMagnificentSeven selects RC, TwoFiveMMPrime selects SC and FiftyThreeMM selects TC.
            // Any other flare type falls back to UC.
            if (flareType == ImGearLensFlareType.OMagnificentSeven)
            {
                setup = LensFlareFilter.RC;
            }
            else if (flareType == ImGearLensFlareType.TwoFiveMMPrime)
            {
                setup = LensFlareFilter.SC;
            }
            else if (flareType == ImGearLensFlareType.FiftyThreeMM)
            {
                setup = LensFlareFilter.TC;
            }
            else
            {
                setup = LensFlareFilter.UC;
            }

            // The chosen setup object gets the clamped brightness values written into A and B
            // before it is passed on.
            setup.A = primaryBrightness;
            setup.B = secondaryBrightness;
            // LensFlareFilter.WI receives the flare center unshifted, together with the setup and
            // rect.
            srcPage.RunningCommand = LensFlareFilter.WI(srcPage.DIB, flareCenter, setup, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Shear/*' />
        public static void Shear(ImGearRasterPage page, double[] curvePoints, ImGearShearFillStyle fillStyle, bool interpolate, bool vertical, ImGearPixel color)
        {
            // Shear has no ROI handling and works on the whole page DIB.
            if (!Verifier.CanApplyShear(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            /*3:user can't select interpolation for patette image*/
            if (page.DIB.Palette != null)
            {
                // interpolate is cleared under the same palette test Pointillist uses for
                // smoothness, so both PaletteTools.E and PaletteTools.F must return false.
                if (!PaletteTools.E(page.DIB.Palette))
                {
                    if (!PaletteTools.F(page.DIB.Palette))
                    {
                        interpolate = false;
                    }
                }
            }
            /*end 3*/

            page.RunningCommand = NAE.U(page.DIB, curvePoints, fillStyle, interpolate, vertical, color);
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Aging/*' />
        public static void Aging(ImGearRasterPage page, double saturation, double deviation, double imageContrast, double lineContrast, int lineDensity, double[] backgroundColor)
        {
            if (!Verifier.CanApplyAging(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // Aging follows the common ROI pattern under its own CanApplyAging check.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }
            // The aging effect is applied to the source page's DIB and limited to rect. backgroundColor
            // is passed through unchanged.
            srcPage.RunningCommand = TXD.YH(srcPage.DIB, saturation, deviation, imageContrast, lineContrast, lineDensity, backgroundColor, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Ripple/*' />
        public static void Ripple(ImGearRasterPage page, float depth, int periodX, int periodY, ImGearRipplePattern pattern, float smoothness, bool invert)
        {
            if (!Verifier.CanApplyRipple(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // Ripple parameters pass to MAE.A unchanged; only the ROI decides srcPage and rect.
            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }
            // The ripple pattern is applied to the source page's DIB and limited to rect.
            srcPage.RunningCommand = MAE.A(srcPage.DIB, depth, periodX, periodY, pattern, smoothness, invert, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RippleTexture/*' />
        public static void RippleTexture(ImGearRasterPage page, ImGearRasterPage texture, float depth, float scale, int offsetX, int offsetY, float smoothness, bool invert)
        {
            if (!Verifier.CanApplyRipple(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // A missing texture, or one whose DIB is a Annotations.Model.DibBitmap, is rejected with the general effect
            // error.
            if (texture == null || texture.DIB is Annotations.Model.DibBitmap)
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }
            // The texture's DIB is passed as given, with no resizing or ROI adjustment.
            srcPage.RunningCommand = JAE.LJ(srcPage.DIB, texture.DIB, depth, scale, offsetX, offsetY, smoothness, invert, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/RippleFreeHand/*' />
        public static void RippleFreeHand(ImGearRasterPage page, float depth, float[] distributionX, float[] distributionY, int periodX, int phaseX, int periodY, int phaseY, float smoothness, float angle)
        { 
            if (!Verifier.CanApplyRipple(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // Each distribution must be non-null and hold at least one element. An empty array
            // throws the invalid-parameter code even when the other array is valid.
            if (distributionX == null || distributionX.Length < 1 || distributionY == null || distributionY.Length < 1)
            {
                ImGearException.ThrowError(ErrorInvalidParameter);
            }

            ImGearRectangle rect = new ImGearRectangle(0, 0, 0, 0);
            ImGearRasterPage srcPage = page;
            if (page.ROI != null)
            {
                if (page.ROI is ImGearROIMask)
                {
                    srcPage = page.DuplicateRect(page.ROI.BoundRectangle);
                    if (srcPage == null)
                    {
                        return;
                    }
                }
                else
                {
                    rect = page.ROI.BoundRectangle;
                }
            }
            // periodX, phaseX, periodY, phaseY, smoothness and angle pass through unchanged.
            srcPage.RunningCommand = LAE.NJ(srcPage.DIB, depth, distributionX, distributionY, periodX, phaseX, periodY, phaseY, smoothness, angle, rect);
            if (srcPage != page)
            {
                page.RestoreROI(srcPage);
            }
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/GlowingEdges/*' />
        public static void GlowingEdges(ImGearRasterPage page, int intensity, int sharpness, double saturation)
        {
            if (!Verifier.CanApplyGlowingEdges(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            IYD auxSource = new IYD(page, Res.Effects);

            // Intensity, sharpness and saturation go to the constructor unchanged inside the IYD
            // bracket.
            new GlowingEdgesEffect(page, intensity, sharpness, saturation);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/Sketch/*' />
        public static void Sketch(ImGearRasterPage page, ImGearRasterPage texture, double scaling)
        {
            if (!Verifier.CanApplySketch(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // The texture is cloned, and only the clone is resized and given an IYD, so the
            // caller's texture page is not changed by this method.
            ImGearRasterPage auxPage = (ImGearRasterPage)texture.Clone();
            // When scaling is exactly 1 there is no resize and only the IYD is created. Otherwise
            // the IYD is created before the resize when scaling is above 1 and after it when
            // scaling is below 1.
            if (scaling != 1)
            {
                if (scaling >= 1)
                {
                    new IYD(auxPage, Res.Effects);
                }
                ImGearBicubicInterpolationOptions iopt = new ImGearBicubicInterpolationOptions();
                // The new size is truncated per axis. A 200×100 texture becomes 100×50 at 0.5,
                // 300×150 at 1.5, and 66×33 at 0.33.
                ImGearProcessing.Resize(auxPage, (int)(auxPage.DIB.Width * scaling), (int)(auxPage.DIB.Height * scaling), iopt);
                if (scaling < 1)
                {
                    new IYD(auxPage, Res.Effects);
                }
            }
            else
            {
                new IYD(auxPage, Res.Effects);
            }

            // The main page gets its own IYD, which is ended after SketchEffect has read the
            // prepared texture.
            IYD auxSource = new IYD(page, Res.Effects);

            new SketchEffect(page, auxPage);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/HighDensityRangeEffect/*' />
        public static void HighDensityRangeEffect(ImGearRasterPage page, double shadowStart, double shadowEnd, double shadowThreshold, double highlightStart, double highlightEnd, double highlightThreshold, double midtoneStart, double midtoneEnd, double radius)
        {
            if (!Verifier.CanApplyHighDensityRangeEffect(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            IYD auxSource = new IYD(page, Res.Effects);

            // The nine range and radius values are forwarded in the same order they are declared.
            new HighDensityRangeFilter(page, shadowStart, shadowEnd, shadowThreshold, highlightStart, highlightEnd, highlightThreshold, midtoneStart, midtoneEnd, radius);

            auxSource.End();
        }

        /// <include file="advdoc.xml" path='ImageGear/Effects/MonochromeFilm/*' />
        public static void MonochromeFilm(ImGearRasterPage page, ImGearMonochromeFilmPreset preset)
        {
            if (!Verifier.CanApplyMonochromeFilm(page))
            {
                ImGearException.ThrowError(ErrorCannotApplyEffect);
            }

            // This IYD uses EDE.B(60) rather than Res.Effects.
            IYD auxSource = new IYD(page, EDE.B(60));

            // The presets are tested with separate if statements, so at most one of the
            // seven-value arrays is applied. A preset matching none of them changes nothing.
            if (preset.Equals(ImGearMonochromeFilmPreset.AgfaPanAPX))
            {
                new ColorizationFilter(page, new double[] { 0.4, 0.9, 0.62, 0.51, 0.35, 0.83, 0.4 });
            }

            if (preset.Equals(ImGearMonochromeFilmPreset.IIfordDelta))
            {
                new ColorizationFilter(page, new double[] { 0.52, 0.65, 0.68, 0.7, 0.45, 0.65, 0.52 });
            }

            if (preset.Equals(ImGearMonochromeFilmPreset.IIfordFP4))
            {
                new ColorizationFilter(page, new double[] { 0.45, 0.9, 0.65, 0.56, 0.4, 0.5, 0.45 });
            }

            if (preset.Equals(ImGearMonochromeFilmPreset.KodakTriX))
            {
                new ColorizationFilter(page, new double[] { 0.38, 0.82, 0.63, 0.72, 0.68, 0.9, 0.38 });
            }

            if (preset.Equals(ImGearMonochromeFilmPreset.Linear))
            {
                // Linear is the only preset with all seven values equal, at 0.5.
                new ColorizationFilter(page, new double[] { 0.5, 0.5, 0.5, 0.5, 0.5, 0.5, 0.5 });
            }

            if (preset.Equals(ImGearMonochromeFilmPreset.SilverHalide))
            {
                new ColorizationFilter(page, new double[] { 0.05, 0.05, 0.05, 0.2, 0.7, 0.8, 0.05 });
            }

            // End runs whether or not any preset matched.
            auxSource.End();
        }
    }
}

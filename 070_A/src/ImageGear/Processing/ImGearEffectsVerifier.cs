using System.Diagnostics;

using ImageGear.Core;
using A;

namespace ImageGear.Processing
{
	/// <summary>
	/// Class that is able to check if an effect can be applied to source image.
	/// </summary>
	public sealed class ImGearEffectsVerifier
	{
		#region Public methode

        /// <summary>
        /// Constructor of ImGearEffectsVerifier class.
        /// </summary>
        public ImGearEffectsVerifier()
		{
		}
		#endregion Public methode

		#region Helper methodes
		/// <ignore />
		/// <remarks>
		/// Return true if page is full, otherwise false.
		/// </remarks>
		internal bool IsPageFull(ImGearRasterPage page)
		{
            // A null page counts as not full, so every check built on this one returns false for
            // null instead of throwing.
            if (page == null)
                return false;

			// The license check runs before the emptiness test, so it applies to every non-null
			// page checked.
			ImGearLicense.J(ImGearLicenseFeature.ImGearProcessing,
				EDE.B(1));

			return !page.DIB.IsEmpty();
		}

		/// <ignore />
		/// <remarks>
		/// Return true if image is full and has standart color space otherwise false.
		/// </remarks>
		internal bool IsPageStandartAndFull(ImGearRasterPage page)
		{
			if(IsPageFull(page))
			{
				// Rejects alpha, extra channels and any space with the BiLevel bits set. The test
				// is a mask, so combined IDs that carry those bits are rejected too.
				if( !page.DIB.ColorSpace.ContainsAlpha && 
                    !page.DIB.ColorSpace.ContainsExtra && 
                    (page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) != ImGearColorSpaceIDs.BiLevel)
				{
					return true;
				}
			}
			return false;
		}
		#endregion Helper methodes

		#region Indirect access methodes

        /// <summary>
        /// Check whether the the Hot Wax can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Standard color space</item>
        /// </list>
        /// </returns>
        public bool CanApplyHotWax(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            // Annotations.Model.DibBitmap images are refused by every check that tests for them, even when the color space
            // passes.
            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            return true;
        }

        /// <summary>
        /// Check whether the the Glowing Edges can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Color and Grayscale</item>
        /// </list>
        /// </returns>
        public bool CanApplyGlowingEdges(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            return true;
        }

        /// <summary>
        /// Check whether the the Sketch can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Color and Grayscale</item>
        /// </list>
        /// </returns>
        public bool CanApplySketch(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            return true;
        }

        /// <summary>
        /// Check whether the the MonochromeFilm can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Standard color space, not Grayscale or BiLevel</item>
        /// </list>
        /// </returns>
        public bool CanApplyMonochromeFilm(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            //grayscale not supported
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Grayscale)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the Boost can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Standard color space, not BiLevel</item>
        /// </list>
        /// </returns>
        public bool CanApplyBoost(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the AdjustWhiteBalance can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Standard color space, not Grayscale or BiLevel.</item>
        /// </list>
        /// </returns>
        public bool CanApplyAdjustWhiteBalance(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            //grayscale not supported
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Grayscale)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the RemoveChromaticAberration can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Standard color space, not Grayscale or BiLevel.</item>
        /// </list>
        /// </returns>
        public bool CanApplyRemoveChromaticAberration(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            //grayscale not supported
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Grayscale)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the HighDensityRange Effect can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Color and Grayscale</item>
        /// </list>
        /// </returns>
        public bool CanApplyHighDensityRangeEffect(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            return true;
        }


		/// <summary>
		/// Check whether the Picturize can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>Color and Grayscale</item>
		/// </list>
		/// </returns>
		public bool CanApplyPicturize(ImGearRasterPage page)
		{
			if (!IsPageStandartAndFull(page))
				return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
			return true;
		}

		/// <summary>
		/// Check whether the Vignette can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>No extra channels and no premultiplied alpha</item>
		/// <item>Not BiLevel</item>
		/// </list>
		/// </returns>
		public bool CanApplyVignette(ImGearRasterPage page)
		{
            if (!IsPageFull(page))
				return false;
			// Unlike the standard check, alpha is allowed here as long as it is not premultiplied.
			if(page.DIB.ColorSpace.ContainsExtra || (page.DIB.ColorSpace.ContainsAlpha && page.DIB.ColorSpace.IsPremultiplied))
			{
				return false;
			}
            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            return true;
		}

		/// <summary>
		/// Check whether the RoundCorners can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>No extra channels and no premultiplied alpha</item>
		/// <item>Not BiLevel</item>
		/// </list>
		/// </returns>
		public bool CanApplyRoundCorners(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;
			if(page.DIB.ColorSpace.ContainsExtra || (page.DIB.ColorSpace.ContainsAlpha && page.DIB.ColorSpace.IsPremultiplied))
			{
				return false;
			}
            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            return true;
		}

		/// <summary>
		/// Check whether the Night Vision can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>Color and Grayscale</item>
		/// </list>
		/// </returns>
		public bool CanApplyNightVision(ImGearRasterPage page)
		{
            if (!IsPageStandartAndFull(page))
				return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
			return true;
        }

        /// <summary>
        /// Check whether the Toy Camera can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Color and Grayscale</item>
        /// </list>
        /// </returns>
        public bool CanApplyToyCamera(ImGearRasterPage page)
        {
            if (!IsPageStandartAndFull(page))
                return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            return true;
        }

		/// <summary>
		/// Check whether the Sepia can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>Standard color space, not Grayscale or BiLevel</item>
		/// </list>
		/// </returns>
		public bool CanApplySepia(ImGearRasterPage page)
		{
			if (!IsPageStandartAndFull(page))
				return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            //grayscale not supported
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Grayscale)
            {
                return false;
            }

            return true;
		}

		/// <summary>
		/// Check whether the Duotone can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>Standard color space, not Grayscale or BiLevel</item>
		/// </list>
		/// </returns>
		public bool CanApplyDuotone(ImGearRasterPage page)
		{
			if (!IsPageStandartAndFull(page))
				return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
            //bilevel
            if((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.BiLevel) == ImGearColorSpaceIDs.BiLevel)
            {
                return false;
            }

            //grayscale not supported
            if (page.DIB.ColorSpace.Value == ImGearColorSpaceIDs.Grayscale)
            {
                return false;
            }

			return true;
		}

		/// <summary>
		/// Check whether the Spotlights can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// <item>Image must have standard color space</item>
		/// </list>
		/// </returns>
		public bool CanApplySpotlights(ImGearRasterPage page)
		{
			if (!IsPageStandartAndFull(page))
				return false;

            if(page.DIB is Annotations.Model.DibBitmap)
                return false;
            
			return true;
		}

		/// <summary>
		/// Check whether the Spotlights preview can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
        /// <param name="previewPage">Preview image</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Source image is full</item>
        /// <item>Preview is full</item>
		/// </list>
		/// </returns>
        public bool CanApplySpotlightsPreview(ImGearRasterPage page, ImGearRasterPage previewPage)
        {
            // Both pages need the same conditions. The preview is checked only after the source
            // passes.
            if (!IsPageFull(page))
                return false; 
            if (page.DIB is Annotations.Model.DibBitmap)
                return false;
            if (!IsPageFull(previewPage))
                return false; 
            if (previewPage.DIB is Annotations.Model.DibBitmap)
                return false;
            return true;
        }
        
		/// <summary>
		/// Check whether the Solarize can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
		///     <item>Full image.</item>
		///     <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplySolarize(ImGearRasterPage page)
		{
			// This check does not require Annotations.Model.AlignedDib, only a non-Annotations.Model.DibBitmap image. A paletted image passes only
			// when PaletteTools.E accepts its palette.
			if(!IsPageFull(page))
				return false;
            if(page.DIB is Annotations.Model.DibBitmap)
                return false;

            if(page.DIB.Palette != null)
			{
				return PaletteTools.E(page.DIB.Palette);
			}
			return true;
		}
        
		/// <summary>
		/// Check whether the Process Area can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		///     <item>Palleted image is not supported</item>
        /// </list>
        /// </returns>
		public bool CanApplyProcessArea(ImGearRasterPage page)
		{
			if(!IsPageFull(page))
				return false;
			// Here the image must be Annotations.Model.AlignedDib, and any palette at all is refused.
			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;
			if( page.DIB.Palette != null)
			{
                return false;
			}

			return true;
		}

		/// <summary>
		/// Check whether the Mosaic can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyMosaic(ImGearRasterPage page)
		{
            if(!IsPageFull(page))
				return false;
            if(!(page.DIB is Annotations.Model.AlignedDib))
                return false;

            if(page.DIB.Palette!=null)
			{
				// A palette is accepted if either PaletteTools.E or PaletteTools.F approves it.
				if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Check whether the Pixelate can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyPixelate(ImGearRasterPage page)
		{
			return CanApplyMosaic(page);
		}

		/// <summary>
		/// Check whether the Pinch can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <param name="interpolate">Set false if only Backgruond color is required</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted and interpolation is used</item>
		/// </list>
		/// </returns>
		public bool CanApplyPinch(ImGearRasterPage page, bool interpolate)
		{
			if(!IsPageFull(page))
				return false;
			ImGearDIB pDIB = page.DIB;
			if(!(pDIB is Annotations.Model.AlignedDib))
				return false;

			// With interpolation off, any palette passes, because only the Annotations.Model.AlignedDib test applies.
			if(interpolate)
				if(pDIB.Palette != null)
					if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
						return false;
			return true;
		}

		/// <summary>
		/// Check whether the Wave can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <param name="interpolate">Set false if only Backgruond color is required</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted and interpolation is used</item>
		/// </list>
		/// </returns>
		public bool CanApplyWave(ImGearRasterPage page, bool interpolate)
		{
			return CanApplyPinch(page, interpolate);
		}

		/// <summary>
		/// Check whether the Cylinder can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <param name="interpolate">Set false if only Backgruond color is required</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted and interpolation is used</item>
		/// </list>
		/// </returns>
		public bool CanApplyCylinder(ImGearRasterPage page, bool interpolate)
		{
			return CanApplyPinch(page, interpolate);
		}

		/// <summary>
		/// Check whether the Sphere can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <param name="interpolate">Set false if only Backgruond color is required</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted and interpolation is used</item>
		/// </list>
		/// </returns>
		public bool CanApplySphere(ImGearRasterPage page, bool interpolate)
		{
			return CanApplyPinch(page, interpolate);
		}

		/// <summary>
		/// Check whether the Parabol can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <param name="interpolate">Set false if only Backgruond color is required</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted and interpolation is used</item>
		/// </list>
		/// </returns>
		public bool CanApplyParabola(ImGearRasterPage page, bool interpolate)
		{
			return CanApplyPinch(page, interpolate);
		}

		/// <summary>
		/// Check whether the Perspective can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// </list>
		/// </returns>
		public bool CanApplyPerspective(ImGearRasterPage page)
		{
            if(!IsPageFull(page))
				return false;
            if(!(page.DIB is Annotations.Model.AlignedDib))
                return false;
            
			return true;
		}

		/// <summary>
		/// Check whether the DropShadow can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyDropShadow(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;
			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;

			if( page.DIB.Palette != null )
			{
				if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Check whether the EdgeDetection can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Image format supported by edge detection</item>
		/// </list>
		/// </returns>
		public bool CanApplyEdgeDetection(ImGearRasterPage page)
		{
			if(IsPageFull(page))
				if(page.DIB is Annotations.Model.AlignedDib)
					return DV.D(page.DIB);
			return false;
		}

		/// <summary>
		/// Check whether the EdgeMap can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// </list>
		/// </returns>
		public bool CanApplyEdgeMap(ImGearRasterPage page)
		{
			return ( IsPageFull(page) && ( page.DIB is Annotations.Model.AlignedDib ));
		}

		/// <summary>
		/// Check whether the FunctionalLights can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyFunctionalLights(ImGearRasterPage page)
		{
			if (!IsPageFull(page))				
				return false;
			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;
			if(page.DIB.Palette != null)
			{
				if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Check whether the Spatter can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// </list>
		/// </returns>
		public bool CanApplySpatter(ImGearRasterPage page)
		{
            // Only fullness is required: no Annotations.Model.AlignedDib, Annotations.Model.DibBitmap or palette test applies.
            return IsPageFull(page);
		}

		/// <summary>
		/// Check whether the Fragment can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyFragment(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;
			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;

			if(page.DIB.Palette != null)
			{
				if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Check whether the Oilify can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// <item>Supported palette or at most 16 bit per channel if image is palleted</item>
		/// </list>
		/// </returns>
		public bool CanApplyOilify(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;
			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;
			if(page.DIB.Palette != null)
			{
				// A palette fails only when neither check approves it and the depth is above 16
				// bits per channel, so a palette at 16 bits or less always passes.
				if(!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette) && page.DIB.BitsPerChannel > 16)
					return false;
			}

			return true;
		}

		/// <summary>
		/// Check whether the Pointillist can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
		/// </list>
		/// </returns>
		public bool CanApplyPointillist(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;

			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;
			return true;
		}

        /// <summary>
        /// Check whether the LensFlare Effect can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Color color space</item>
        /// </list>
        /// </returns>
        public bool CanApplyLensFlare(ImGearRasterPage page)
        {
			if (!IsPageFull(page))
                return false;

			if(!(page.DIB is Annotations.Model.AlignedDib))
				return false;

            // Only the low byte of the ID is compared, so Color variants that differ in the higher
            // bits are still accepted.
            if ((page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) != ImGearColorSpaceIDs.Color)
                return false;

            return true;
        }

		/// <summary>
		/// Check whether the Shear can be applied to the source image.
		/// </summary>
		/// <param name="page">Current page of the image.</param>
		/// <returns>Next settings are required:
		/// <list type="bullet">
		/// <item>Full image.</item>
		/// </list>
		/// </returns>
		public bool CanApplyShear(ImGearRasterPage page)
		{
			if (!IsPageFull(page))
				return false;

			return true;
        }

        /// <summary>
        /// Check whether the Aging can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// <item>Supported palette if image is palleted</item>
        /// <item>Only Color, Grayscale and BiLevel are supported</item>        
        /// </list>
        /// </returns>
        public bool CanApplyAging(ImGearRasterPage page)
        {
            if (!IsPageFull(page))
                return false;
            if (!(page.DIB is Annotations.Model.AlignedDib))
                return false;
            if (page.DIB.Palette != null)
            {
                if (!PaletteTools.E(page.DIB.Palette) && !PaletteTools.F(page.DIB.Palette))
                    return false;
            }

            // The low byte is compared in the same way as in the lens flare check.
            ImGearColorSpaceIDs imColorSpace = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
            if (imColorSpace != ImGearColorSpaceIDs.Grayscale &&
                imColorSpace != ImGearColorSpaceIDs.BiLevel &&
                imColorSpace != ImGearColorSpaceIDs.Color)
                return false;

            return true;
        }

        /// <summary>
        /// Check whether the Ripple can be applied to the source image.
        /// </summary>
        /// <param name="page">Current page of the image.</param>
        /// <returns>Next settings are required:
        /// <list type="bullet">
        /// <item>Full image.</item>
        /// </list>
        /// </returns>
        public bool CanApplyRipple(ImGearRasterPage page)
        {
            if (!IsPageFull(page))
                return false;
            return true;
        }
        #endregion Indirect access methodes
	}
}

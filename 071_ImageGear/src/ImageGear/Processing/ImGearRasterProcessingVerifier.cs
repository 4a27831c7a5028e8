using System;
using ImageGear.Core;
using Annotations.Model;
using Imaging;
using BitmapCodec;
using Palettes;
using App.ByteConversion;
using Resources;

namespace ImageGear.Processing
{
	/// <summary>
	/// Provides methods which check whether the raster image processing methods can be applied to an image.
	/// </summary>
	public sealed class ImGearRasterProcessingVerifier
	{
		#region Constructors

		/// <summary>
		/// Instances are created only inside the assembly.
		/// </summary>
		internal ImGearRasterProcessingVerifier()
		{
		}
		#endregion
		#region Methods

		/// <summary>
		/// Returns whether a page is valid for image processing methods.
		/// </summary>
		/// <param name="page">
		/// Image for a check.
		/// </param>
		/// <returns>
		/// <bold>true</bold> if the method can be applied; otherwise, <bold>false</bold>.  
		/// </returns>
		internal bool HasImageData(ImGearRasterPage page)
		{
			// A null page returns false before the licence check, so a null page never needs the
			// feature.
			if (page == null)
				return false;

			//Check whether the license has Raster Processing module
			ImGearLicense.RequireFeature(ErrorCode.IMG_PROC, ResourceStrings.CheckModuleName());

			// A page whose DIB is empty is treated as having no image data.
			return !(page.DIB.IsEmpty());
		}

		/// <summary>
		/// Checks whether ImGearProcessing.ApplyGaussianBlur can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>Applies to: Grayscale, RGB, and HSB 8 bits/channel images</remarks>
		public bool CanApplyGaussianBlur(ImGearRasterPage page)
		{
			if (!HasImageData(page))
				return false;

			// Gaussian blur is refused for run-length bitmaps.
			if (page.DIB is DibBitmap)
				return (false);
			
			return (true);
		}

		

		/// <summary>
		/// Checks whether ImGearProcessing.ApplyBlend can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="pageToBlendWith">Image to blend with the image specified using the page parameter.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		public bool CanApplyBlend(ImGearRasterPage page, ImGearRasterPage pageToBlendWith)
		{
			if (!HasImageData(page)
				|| !HasImageData(pageToBlendWith))
				return false;

			// Masking with ColorMask compares only the color model bits, so the two pages may
			// differ in other bits of the color space ID.
			ImGearColorSpaceIDs cs1 = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
			ImGearColorSpaceIDs cs2 = pageToBlendWith.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

			// make sure they are the same color space
			if (((int)cs1) != ((int)cs2))
				return false;

			// Only the color channels' depths are compared, counted from the first page's color
			// space. Any extra channels beyond that count are ignored.
			return ArrayCodec.CompareElements(page.DIB.ChannelDepths, pageToBlendWith.DIB.ChannelDepths,
				page.DIB.ColorSpace.ColorChannelCount) == 0;
		}

		/// <summary>
		/// Checks whether ImGearProcessing.ApplyReduce can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="reductionMethod">Method for doing the reduction. </param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>Applies to: 1 to 8 bits/channel, RGB, and CMYK images;
		/// also applies to Lab images if the reduction algorithm is ImGearReductionMethods.SCALE</remarks>
		public bool CanApplyReduce(ImGearRasterPage page, ImGearReductionMethods reductionMethod)
		{
			if (!HasImageData(page))
				return false;

			// Reduction needs an aligned DIB with at least one channel and more than 1 bit per
			// channel, so bitonal images are always rejected.
			if (!(page.DIB is AlignedDib))
				return false;
				
			if (page.DIB.ChannelDepths == null || page.DIB.ChannelDepths.Length < 1)
				return false;

			if (page.DIB.BitsPerChannel <= 1)
				return false;

			switch (reductionMethod)
			{
				case ImGearReductionMethods.BAYER:
					// The dithering methods (Bayer, bitonal, diffuse, halftone) pass true as the
					// third argument, and the palette methods below pass false.
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), true, false);
				case ImGearReductionMethods.BITONAL:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), true, false);
				case ImGearReductionMethods.DIFFUSE:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), true, false);
				case ImGearReductionMethods.HALFTONE:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), true, false);
				case ImGearReductionMethods.MEDIAN:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), false, false);
				case ImGearReductionMethods.OCTREE:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), false, false);
				case ImGearReductionMethods.POPULARITY:
					return ColorReducer.ValidateSource(page.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I), false, false);
				// SCALE needs no source validation beyond the checks above.
				case ImGearReductionMethods.SCALE:
					return true;
				// Unknown reduction methods return false instead of throwing.
				default:
					return false;
			}
		}


		/// <summary>
		/// Checks whether ImGearProcessing.ApplyConvertColorSpace can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="space">Color space of the result image.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		public bool CanApplyConvertColorSpace(ImGearRasterPage page, ImGearColorSpace space)
		{
			return HasImageData(page)
				&& ConversionDispatcher.CanConvert(page.DIB.ColorSpace, space);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.Merge can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="pageToMergeWith">Image to merge with the image specified using the page parameter.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>Applies to: Grayscale (1 bit per channel and greater than 8 bits per channel), RGB,
		/// HSB, and Lab images, and to 8 bits per channel images that have color palettes.</remarks>
		public bool CanApplyMerge(ImGearRasterPage page, ImGearRasterPage pageToMergeWith)
		{
			if (!HasImageData(page)
				|| !HasImageData(pageToMergeWith))
				return false;

			// Merging needs an exact color space match, not just the same color model.
			if (!page.DIB.ColorSpace.Equals(pageToMergeWith.DIB.ColorSpace))
				return false;

			// An indexed page is accepted only when its palette is ascending gray.
			return (page.DIB.Palette == null
				|| PaletteHelper.IsAscendingGray(page.DIB.Palette));
		}

		/// <summary>
		/// Checks whether ImGearProcessing.ApplyTransformWithLUT can be applied to an image without
		/// generating an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		public bool CanApplyTransformWithLUT(ImGearRasterPage page)
		{
			if (!HasImageData(page))
				return false;

			if (!(page.DIB is AlignedDib))
				return false;

			return true;
		}

		/// <summary>
		/// Checks whether ImGearProcessing.ApplyBlendWithAlpha can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="alpha">Alpha image to blend the image specified using the page parameter.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		public bool CanApplyBlendWithAlpha(ImGearRasterPage page, ImGearRasterPage alpha)
		{
			if (!HasImageData(page)
				|| !HasImageData(alpha))
				return false;

			// The alpha page must have an alpha channel.
			if (!alpha.DIB.ColorSpace.ContainsAlpha)
				return false;

			ImGearColorSpaceIDs cs1 = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
			ImGearColorSpaceIDs cs2 = alpha.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

			// make sure they are the same color space
			if (((int)cs1) != ((int)cs2))
				return false;

			// The same color-model and depth match as in CanApplyBlend is required between the
			// page and its alpha image.
			return ArrayCodec.CompareElements(page.DIB.ChannelDepths, alpha.DIB.ChannelDepths, page.DIB.ColorSpace.ColorChannelCount) == 0;
		}

	/// <summary>
	/// Checks whether ImGearProcessing.InvertContrast can be applied to an image without generating
	/// an exception. Applies ImGearContrastModes.AUTO.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	/// <remarks>To see what data types are supported for the AUTO contrast mode,
	/// see the helpfile entry for the InvertContrast static method.</remarks>
	public bool CanApplyInvertContrast(ImGearRasterPage page)
	{
		return CanApplyInvertContrast(page, ImGearContrastModes.AUTO);
	}

		/// <summary>
		/// Checks whether ImGearProcessing.InvertContrast can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="mode">Value that specifies whether to do a full or percentage contrast inversion, or let
		/// ImageGear automatically determine the inversion. </param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for each contrast mode,
		/// see the helpfile entry for the InvertContrast static method.</remarks>
		public bool CanApplyInvertContrast(ImGearRasterPage page, ImGearContrastModes mode)
		{
			if (!HasImageData(page))
				return false;

			if (page.DIB is DibBitmap)
			{
				// Run-length bitmaps are checked by ContrastCheck, and aligned DIBs by mode
				// resolution.
				return ContrastCheck.NeedsContrast(page.DIB, mode);
			}

			// The mode is passed by reference, but the resolved value is dropped; only the success
			// result is returned.
			return ContrastModeResolver.ResolveContrastMode(page.DIB, ref mode);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.AdjustContrast can be applied to an image without generating
		/// an exception. Applies ImGearContrastModes.AUTO.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for the AUTO contrast mode,
		/// see the helpfile entry for the AdjustContrast static method.</remarks>
		public bool CanApplyAdjustContrast(ImGearRasterPage page)
		{
			return CanApplyAdjustContrast(page, ImGearContrastModes.AUTO);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.AdjustContrast can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="mode">Value that specifies whether to do a full or percentage contrast adjustment,
		/// or let ImageGear automatically determine the adjustment.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for each contrast mode,
		/// see the helpfile entry for the AdjustContrast static method.</remarks>
		public bool CanApplyAdjustContrast(ImGearRasterPage page, ImGearContrastModes mode)
		{
			// The left-to-right order matters: mode resolution runs only on a non-empty aligned
			// DIB.
			return HasImageData(page)
				&& page.DIB is AlignedDib
				&& ContrastModeResolver.ResolveContrastMode(page.DIB, ref mode);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.StretchContrast can be applied to an image without generating
		/// an exception. Applies ImGearContrastModes.AUTO.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for the AUTO contrast mode,
		/// see the helpfile entry for the StretchContrast static method.</remarks>
		public bool CanApplyStretchContrast(ImGearRasterPage page)
		{
			return CanApplyStretchContrast(page, ImGearContrastModes.AUTO);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.StretchContrast can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="mode">Value that specifies whether to do a full or percentage contrast stretch, or let
		/// ImageGear automatically determine the stretch. </param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for each contrast mode,
		/// see the helpfile entry for the StretchContrast static method.</remarks>
		public bool CanApplyStretchContrast(ImGearRasterPage page, ImGearContrastModes mode)
		{
			return HasImageData(page)
				&& page.DIB is AlignedDib
				&& ContrastModeResolver.ResolveContrastMode(page.DIB, ref mode);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.EqualizeContrast can be applied to an image without generating
		/// an exception. Applies ImGearContrastModes.AUTO.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for the AUTO contrast mode,
		/// see the helpfile entry for the EqualizeContrast static method.</remarks>
		public bool CanApplyEqualizeContrast(ImGearRasterPage page)
		{
			return CanApplyEqualizeContrast(page, ImGearContrastModes.AUTO);
		}

		/// <summary>
		/// Checks whether ImGearProcessing.EqualizeContrast can be applied to an image without generating
		/// an exception.
		/// </summary>
		/// <param name="page">Image to check.</param>
		/// <param name="mode">Value that specifies whether to do a full or percentage contrast equalization, or let
		/// ImageGear automatically determine the equalization. </param>
		/// <returns>
		/// True if the method can be applied; otherwise false.  
		/// </returns>
		/// <remarks>To see what data types are supported for each contrast mode,
		/// see the helpfile entry for the EqualizeContrast static method.</remarks>
		public bool CanApplyEqualizeContrast(ImGearRasterPage page, ImGearContrastModes mode)
		{
			return HasImageData(page)
				&& page.DIB is AlignedDib
				&& ContrastModeResolver.ResolveContrastMode(page.DIB, ref mode)

				&& page.DIB.BitsPerChannel <= 16;
		}

	/// <summary>
	/// Checks whether ImGearProcessing.Fill can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <param name="fillColor">Color to use in the fill. </param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyFill(ImGearRasterPage page, IImGearRGBQuad fillColor)
	{
		// A null fill color is rejected even when the page is valid.
		return HasImageData(page) && fillColor != null;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Demosaic can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyDemosaic(ImGearRasterPage page)
	{
		if (!HasImageData(page))
			return false;

		if (!(page.DIB is AlignedDib))
			return false;

		// Demosaicing is refused for images with a palette.
		if (page.DIB.Palette != null)
			return false;

		return true;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Crypt can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <param name="password">Password used for the encryption.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyCrypt(ImGearRasterPage page, string password)
	{
		// Only the password is checked; the page is never examined, and no licence check runs.
		if (string.IsNullOrEmpty(password))
			return false;

		return true;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Despeckle can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyDespeckle(ImGearRasterPage page)
	{
		// Despeckle, skew detection and deskew accept only run-length bitmaps, unlike the filters
		// below, which need aligned DIBs.
		return HasImageData(page) && page.DIB is DibBitmap;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.FindSkewAngle can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyFindSkewAngle(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is DibBitmap;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Deskew can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyDeskew(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is DibBitmap;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Convolve can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyConvolve(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is AlignedDib;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Sharpen can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplySharpen(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is AlignedDib;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.FilterWithMedian can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyFilterWithMedian(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is AlignedDib;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.FilterWithUnsharpMask can be applied to an image without
	/// generating an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyFilterWithUnsharpMask(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is AlignedDib;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.Smooth can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplySmooth(ImGearRasterPage page)
	{
		return HasImageData(page) && page.DIB is AlignedDib;
	}

	/// <summary>
	/// Checks whether ImGearProcessing.CalculateStatistics can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyCalculateStatistics(ImGearRasterPage page)
	{
		if (!HasImageData(page))
			return false;
		if (!(page.DIB is AlignedDib))
			return false;

		return true;
	}

	/// <summary>
	/// Checks whether morphology ImGearProcessing.Erode can be applied  to an image without 
	/// generating an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <remarks>Applies to: Grayscale and indexed color (color palette) images.</remarks>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyErode(ImGearRasterPage page)
	{
		// The null check is done here because page.DIB is read before HasImageData is called.
		if (page == null)
			return false;

        // The color model is read before the licence and emptiness checks run.
        ImGearColorSpaceIDs cs = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
		
		// Grayscale pages pass directly. Otherwise the palette must be ascending gray.
		return HasImageData(page) && (cs == ImGearColorSpaceIDs.Gy || PaletteHelper.IsAscendingGray(page.DIB.Palette));
	}

	/// <summary>
	/// Checks whether morphology ImGearProcessing.Dilate can be applied  to an image without 
	/// generating an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <remarks>Applies to: Grayscale and indexed color (color palette) images.</remarks>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyDilate(ImGearRasterPage page)
	{
		if (page == null)
			return false;

        ImGearColorSpaceIDs cs = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
	     
		return HasImageData(page) && (cs == ImGearColorSpaceIDs.Gy || PaletteHelper.IsAscendingGray(page.DIB.Palette));
  }

	/// <summary>
	/// Checks whether morphology ImGearProcessing.Open can be applied  to an image without 
	/// generating an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <remarks>Applies to: Grayscale and indexed color (color palette) images.</remarks>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyOpen(ImGearRasterPage page)
	{
		if (page == null)
			return false;

        ImGearColorSpaceIDs cs = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

        return HasImageData(page) && (cs == ImGearColorSpaceIDs.Gy || PaletteHelper.IsAscendingGray(page.DIB.Palette));
    }
 
	/// <summary>
	/// Checks whether morphology ImGearProcessing.Close can be applied  to an image without 
	/// generating an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <remarks>Applies to: Grayscale and indexed color (color palette) images.</remarks>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyClose(ImGearRasterPage page)
	{
		if (page == null)
			return false;

        ImGearColorSpaceIDs cs = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

        return HasImageData(page) && (cs == ImGearColorSpaceIDs.Gy || PaletteHelper.IsAscendingGray(page.DIB.Palette));
  }

	/// <summary>
	/// Checks whether ImGearProcessing.ApplyGeomDespeckle can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyGeomDespeckle(ImGearRasterPage page)
	{
		// Besides an aligned DIB, only 8-bit grayscale data is accepted, as judged by
		// MorphologyFilter.
		return HasImageData(page)
			&& page.DIB is AlignedDib
			&& MorphologyFilter.IsEightBitGrayscale(page.DIB);
	}

	/// <summary>
	/// Checks whether ImGearProcessing.ApplyEnhanceLocal can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyEnhanceLocal(ImGearRasterPage page)
	{
		return HasImageData(page)
			&& page.DIB is AlignedDib
			&& AdaptiveThreshold.IsEightBitGrayscale(page.DIB);
	}

	/// <summary>
	/// Checks whether ImGearProcessing.ApplyAddTilt can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyAddTilt(ImGearRasterPage page)
	{
		// Adding, finding and removing tilt all share the same grayscale test from PlaneFitter.
		return HasImageData(page)
			&& page.DIB is AlignedDib
			&& PlaneFitter.IsSupportedGrayscale(page.DIB);
	}

	/// <summary>
	/// Checks whether ImGearProcessing.ApplyFindTilt can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyFindTilt(ImGearRasterPage page)
	{
		return HasImageData(page)
			&& page.DIB is AlignedDib
			&& PlaneFitter.IsSupportedGrayscale(page.DIB);
	}

	/// <summary>
	/// Checks whether ImGearProcessing.ApplyRemoveTilt can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyRemoveTilt(ImGearRasterPage page)
	{
		return HasImageData(page)
			&& page.DIB is AlignedDib
			&& PlaneFitter.IsSupportedGrayscale(page.DIB);
	}

	/// <summary>
	/// Checks whether ImGearProcessing.TabulateHistogram can be applied to an image without generating
	/// an exception.
	/// </summary>
	/// <param name="page">Image to check.</param>
	/// <returns>
	/// True if the method can be applied; otherwise false.  
	/// </returns>
	public bool CanApplyTabulateHistogram(ImGearRasterPage page)
	{
		// Any non-empty page passes, whatever its DIB type or color space.
		if (!HasImageData(page))
			return false;
			
		return true;
	}

	#endregion
	}
}

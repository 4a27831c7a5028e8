using System;
using App.ByteConversion;
using Annotations.Model;
using BitmapCodec;
using Conversion;
using ImageGear.Core;
using Imaging;
using Palettes;
using ColorTransform = Conversion.ColorTransform;

namespace ImageGear.Processing {
	/// <summary>
	/// <para> An <b>ImGearRasterProcessing</b>: provides properties and methods to perform raster specific operations. </para>
	///
	/// <para> <b>Remarks</b>. Use the <B>ImGearRaterProcessing</B> class to perform string raster specific processing operations. You can inoke
	/// these operations in the form of static methods and/or verify the appropriateness of your call with methods and/or properties of the
	/// corresponding <B> ImGeanVerificator </B> class. </para>
	///
	/// <para> Note, IG Processing toolkit maintains two different representation of an image, inner (internal data representation) and
	/// outer (external data representation), hence image processing functions may attempt to preserve informaion about the external
	/// representation of an image. </para>
	///
	/// <para> For example, if you try to perform pixel format conversion such that target DIB format is already suitable to store the
	/// palette of an image, then toolkit may attempt to preserve original pallete particularly to avoid redundant palletization. Same is
	/// true for image resolution tags which are preserved by the toolkit if any of the following criteria hold:</para>
	///
	/// <list type="bullet">
	///<item>one of the passed image is 1BPP black and white</item>
	///
	///<item>the bit depth of the target image is 1,4 or 8 and after the operation a palette is constructed to reflect its pixels
	///content</item>
	///
	///<item>the number of expected resulting colors in the color space of the target image is less than or equal to 256.</item>
	/// </list>
	/// </summary>
	public sealed class ImGearRasterProcessing {
		/// <summary>
		/// Private constructor to prevent instantiation since it is a static class
		/// </summary>
		private ImGearRasterProcessing() { }

		/// <summary>
		/// This function checks if a passed page holds image data that can be processed
		/// </summary>
		/// <param name="page"> page </param>
		/// <exception cref="ImGearOperationFailedException">An error of type
		/// ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE occured during the method execution: if the page cannot be verified</exception>
		private static void CheckPage(ImGearRasterPage page) {
			// Every public entry point runs this first, so later code can use page.DIB without a
			// null check.
			if(!Verifier.HasImageData(page)) ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.T());
		}

		/// <summary>
		/// The pointer to an ImGearRasterProcessingVerifier object required for verification of parameters and output of image processing
		/// operations.
		/// </summary>
		///  <remarks>
		/// Use the <see cref="Verifier"/> property, which stands for a <b>static dynamically initialized singleton of type
		/// ImGearRasterProcessingValidator</b> containing a collection of methods and properties to verify image specific processing
		/// operations. Each method exposed by the <b>ImGearRasterProcessingValidator</b> is named as follows:
		///<l>
		/// 'CanApply' + 'NameOfOperation'
		/// </list>
		/// where 'NameOfOperation' stands for the name of the corresponding <b>ImGearRasterProcessing</b> method.
		/// For example, verify that <b>InvertConstrast</b> can be applied to a page, use <b>CanApplyInvertContrast</b> method; to verify
		/// that rotation is possible use <b>CanApplyRotate</b> method, e.g.;
		///</list>
		/// </remarks>
		public static ImGearRasterProcessingVerifier Verifier { get { return verifier; } }

		/// <summary>
		/// This method checks whether an image is grayscale (for example, RGB image with identical color channels is also
		/// considered grayscale).
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image. </param>
		/// <returns>true if the {@link ImGearPage#getDib() DIB} of the passed <b>ImGearRasterPage</b>is grayscale, and
		/// therefore the minimum bit depth required to represent image pixels is 1, 4 or 8; 'false' otherwise.</returns>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the method is unable to check
		/// whether an image is grayscale or not.</exception>
		public static bool ImageIsGray(ImGearRasterPage page) {
			CheckPage(page);
			// Bitmap DIBs are judged by palette, and other DIBs by whether their channels carry a
			// single color.
			return page.DIB is DibBitmap ? PaletteContrast.IsGrayscale(page.DIB) : ContrastOperations.IsSingleColor(page.DIB);
		}

		/// <summary>
		/// This method inverts colors (makes negative) in the passed raster image (that is, it produces photographic negative of the
		/// image).
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image. </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operation cannot be
		/// applied to the specified raster page.</exception>
		public static void InvertContrast(ImGearRasterPage page) {
			CheckPage(page);
			// The default covers only the color channels, so alpha is never inverted unless asked
			// for.
			InvertContrast(page, ImGearContrastModes.AUTO, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR),
				new ImGearContrastOptions());
		}

		/// <summary>
		/// This method inverts colors (makes negative) in the passed raster image (that is, it produces photographic negative of the
		/// image).
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="mode">Indicates the pixel value range (for the specified {@link #isOnlyChannelRange() chanell(s)}) to determine
		/// the maximum pixel value. Not applicable to multichannel DIBs, but required for single channel DIBs. Must be one of the following
		/// ImGearContrastMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> AUTO - automatically detect maximum pixel value the page</li>
		/// <li> RELEVANT_BITS - use bits per channels as a maximum pixel value</li>
		/// <li> BPS_8 - use 8 bits per channel as a maximum pixel value</li>
		/// <li> BPS_16 - use 16 bits per channel as a maximum pixel value</li>
		/// <li> BPS_32 - use 32 bits per channel as a maximum pixel value</li>
		/// </list>
		/// </pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the negation will be applied.  For example, specify all
		/// channels to negate all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to negate only RGB
		/// channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels </param>
		///<exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operation cannot be applied to the specified
		/// raster page.
		/// </exception>
		public static void InvertContrast(ImGearRasterPage page, ImGearContrastModes mode, ImGearChannelRange channels) {
			CheckPage(page);
			InvertContrast(page, mode, channels, new ImGearContrastOptions());
		}

		/// <summary>
		/// This method inverts colors (makes negative) in the passed raster image (that is, it produces photographic negative of the
		/// image).
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="mode">Indicates the pixel value range (for the specified {@link #isOnlyChannelRange() chanell(s)}) to determine
		/// the maximum pixel value. Not applicable to multichannel DIBs, but required for single channel DIBs. Must be one of the following
		/// ImGearContrastMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> AUTO - automatically detect maximum pixel value the page</li>
		/// <li> RELEVANT_BITS - use bits per channels as a maximum pixel value</li>
		/// <li> BPS_8 - use 8 bits per channel as a maximum pixel value</li>
		/// <li> BPS_16 - use 16 bits per channel as a maximum pixel value</li>
		/// <li> BPS_32 - use 32 bits per channel as a maximum pixel value</li>
		/// </list>
		/// </pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the negation will be applied.  For example, specify all
		/// channels to negate all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to negate only RGB
		/// channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels </param>
		/// <param name="options">Additional options used to specify the control precession. Default is 1 bit of tolerance for the histogram
		/// resolution.</param>
		public static void InvertContrast(ImGearRasterPage page, ImGearContrastModes mode, ImGearChannelRange channels, ImGearContrastOptions options) {
			CheckPage(page);
			if(!Verifier.CanApplyInvertContrast(page, mode))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				// OriginRectangle serves as "no clip", so the operation covers the whole DIB. It
				// is replaced only by the bounding rectangle of a non-mask ROI.
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage pageCopy = page;
				if(page.ROI != null) {
					// A mask ROI cannot be expressed as a rectangle. The bounding rectangle is
					// processed on a duplicate, and A writes it back through the mask so pixels
					// outside the mask keep their values.
					if(page.ROI is ImGearROIMask) {
						pageCopy = page.DuplicateRect(page.ROI.BoundRectangle);
						// If the duplicate cannot be made, the page is left unchanged and no error
						// is raised.
						if(pageCopy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}
				// The branch is chosen from the original page's DIB type. The duplicate is
				// expected to have the same type.
				if(page.DIB is DibBitmap)
					pageCopy.SetDIB(PaletteContrast.ApplyContrast((DibBitmap)pageCopy.DIB, mode, clipArea));
				else
					pageCopy.SetDIB(ContrastOperations.ApplyContrast(pageCopy.DIB, mode, channels.Start, channels.Count, clipArea, true));
				// The write-back happens only when a duplicate was made. Otherwise the page's DIB
				// was already replaced in place.
				if(pageCopy != page) page.A(pageCopy);
			}
		}
		///<summary>
		/// Adjusts the contrast of the passed image.
		///</summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="contrast"> Indicates how strong is the effect to be applied. Ranges between 0 and 2.</param>
		/// <param name="brightness">Increment/decrement of a pixel value. Use negative values to lower the range of pixel values and make
		/// the image appear darker; use positive values to increase the range of pixel values and make the image appear brighter.</param>
		/// <param name="gamma">Correction for a view of a page as it will be seen on the monitor. Ranges between 0.1 and 10.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void AdjustContrast(ImGearRasterPage page, double contrast, double brightness, double gamma) {
			CheckPage(page);
			ImGearChannelRange channelsAll = new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR);
			AdjustContrast(page, contrast, brightness, gamma, ImGearContrastModes.AUTO, channelsAll);
		}

		///<summary>
		/// Adjusts the contrast of the passed image.
		///</summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="contrast"> Indicates how strong is the effect to be applied. Ranges between 0 and 2.</param>
		/// <param name="brightness">Increment/decrement of a pixel value. Use negative values to lower the range of pixel values and make
		/// the image appear darker; use positive values to increase the range of pixel values and make the image appear brighter.</param>
		/// <param name="gamma">Correction for a view of a page as it will be seen on the monitor. Ranges between 0.1 and 10.</param>
		/// <param name="mode">Indicates the pixel value range to determine the maximum pixel value. Not applicable to multichannel DIBs, but
		/// required for single channel DIBs. Must be one of the following ImGearContrastMode constants:
		/// <blockquote><pre>
		/// <l> <li> AUTO - automatically detect maximum pixel value the page</li>
		/// <li> RELEVANT_BITS - use bits per channels as a maximum pixel value.</li>
		/// <li> BPS_8 - use 8 bits per channel as a maximum pixel value</li>
		/// <li> BPS_16 - use 16 bits per channel as a maximum pixel value</li>
		/// <li> BPS_32 - use 32 bits per channel as a maximum pixel value</li>
		/// </list>
		/// </pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the contrast adjustment will be applied.  For example, specify all
		/// channels to adjust all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to adjust only RGB
		/// channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void AdjustContrast(ImGearRasterPage page, double contrast, double brightness, double gamma,
										  ImGearContrastModes mode, ImGearChannelRange channels) {
			AdjustContrast(page, contrast, brightness, gamma, mode, channels, new ImGearContrastOptions());
		}

		public static void AdjustContrast(ImGearRasterPage page, double contrast, double brightness, double gamma,
										  ImGearContrastModes mode, ImGearChannelRange channels, ImGearContrastOptions options) {
			CheckPage(page);
			if(!Verifier.CanApplyAdjustContrast(page, mode))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage pageCopy = page;
				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						pageCopy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(pageCopy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}
				// The squares compare against 1e-12, which means a change only counts when
				// |contrast-1| or |brightness| exceeds 1e-6. Values like 1.0000001 therefore skip
				// the pass entirely.
				if((contrast - 1) * (contrast - 1) > 1e-12 || brightness * brightness > 1e-12) {
					pageCopy.SetDIB(ContrastOperations.ApplyLinearContrast(pageCopy.DIB, mode, contrast, brightness, channels.Start, channels.Count, clipArea, true));
				}
				// Gamma runs after the linear pass, on its output, and is skipped when |gamma-1|
				// is 1e-6 or less. Calling with (1, 0, 1) leaves the pixels untouched.
				if((gamma - 1) * (gamma - 1) > 1e-12) pageCopy.SetDIB(ContrastOperations.ApplyGamma(pageCopy.DIB, mode, gamma, channels.Start, channels.Count, clipArea, true));
				if(pageCopy != page) page.A(pageCopy);
			}
		}

		/// <summary>
		/// This method stretches the contrast of the passed image
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void StretchContrast(ImGearRasterPage page) {
			CheckPage(page);
			ImGearChannelRange channels = new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR);
			StretchContrast(page, ImGearContrastModes.AUTO, channels);
		}

		/// <summary>
		/// This method stretches the contrast of the passed image
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="mode">Indicates the pixel value range (for the specified {@link #isOnlyChannelRange() chanell(s)}) to determine
		/// the mmaximum pixel value. Not applicable to multichannel DIBs, but required for single channel DIBs. Must be one of the following
		/// ImGearContrastMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> AUTO - automatically detect maximum pixel value the page</li>
		/// <li> RELEVANT_BITS - use bits per channels as a maximum pixel value.</li>
		/// <li> BPS_8 - use 8 bits per channel as a maximum pixel value.</li>
		/// <li> BPS_16 - use 16 bits per channel as a maximum pixel value.</li>
		/// <li> BPS_32 - use 32 bits per channel as a maximum pixel value</li>
		/// </list>
		/// <p></pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the contrast (filtering, etc.) will be applied.  For example,
		/// specify all channels to apply filtering to all channels in the DIB of this raster page. Specify
		/// ImageGear.Core.ImGearChannelRange.COLOR to apply filtering to only RGB channels; ALPHA to filter the alpha channel. You can
		/// specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void StretchContrast(ImGearRasterPage page, ImGearContrastModes mode, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyStretchContrast(page, mode))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage pageCopy = page;
				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						pageCopy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(pageCopy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}
				pageCopy.SetDIB(ContrastOperations.ApplyMinMaxStretch(pageCopy.DIB, mode, channels.Start, channels.Count, clipArea, true));
				if(pageCopy != page) page.A(pageCopy);
			}
		}

		/// <summary>
		/// This method equalizes the contrast of the passed image
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void EqualizeContrast(ImGearRasterPage page) {
			CheckPage(page);
			ImGearChannelRange channels = new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR);
			EqualizeContrast(page, ImGearContrastModes.AUTO, channels);
		}

		/// <summary>
		/// This method equalizes the contrast of the passed image
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="mode">Indicates the pixel value range (for the specified {@link #isOnlyChannelRange() chanell(s)}) to determine
		/// the mmaximum pixel value. Not applicable to multichannel DIBs, but required for single channel DIBs. Must be one of the following
		/// ImGearContrastMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> AUTO - automatically detect maximum pixel value the page</li>
		/// <li> RELEVANT_BITS - use bits per channels as a maximum pixel value.</li>
		/// <li> BPS_8 - use 8 bits per channel as a maximum pixel value.</li>
		/// <li> BPS_16 - use 16 bits per channel as a maximum pixel value.</li>
		/// <li> BPS_32 - use 32 bits per channel as a maximum pixel value</li>
		/// </list>
		/// <p></pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the contrast (filtering, etc.) will be applied.  For example,
		/// specify all channels to apply filtering to all channels in the DIB of this raster page. Specify
		/// ImageGear.Core.ImGearChannelRange.COLOR to apply filtering to only RGB channels; ALPHA to filter the alpha channel. You can
		/// specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the
		/// pages mentioned in the description above.
		/// </exception>
		public static void EqualizeContrast(ImGearRasterPage page, ImGearContrastModes mode, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyEqualizeContrast(page, mode))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage pageCopy = page;
				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						pageCopy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(pageCopy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}
				pageCopy.SetDIB(ContrastOperations.ApplyHistogramEqualize(pageCopy.DIB, mode, channels.Start, channels.Count, clipArea));
				if(pageCopy != page) page.A(pageCopy);
			}
		}

		/// <summary>
		/// This method merges two raster pages
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="pageToMergeWith">ImGearRasterPage object, representing the image to merge with</param>
		/// <param name="left">The pixel position of the left edge of destinationPage where the mergeWith's left edge is anchored. The
		/// allowable range is any positive integer</param>
		/// <param name="top">The pixel position of the top edge of destinationPage where the mergeWith's top edge is anchored. The allowable
		/// range is any positive integer</param>
		/// <param name="mode">* Operation code (i.e. merge mode) of the operation of how to merge the two. Must be one of the following
		/// ImGearMergeMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> SET - This mode allows you to merge one raster (bitmap) with another regardless of cprimaryopdifferences in the color depths</li>
    /// <li>  AND - Source AND destination page - all channels, including alpha channel.</li>
    /// <li>  COPY_TO_TOP - Copy mask between regions -- the source image is directly pasted into the destination.</li>
    /// /// <li>  OR - Source OR destination page -- all channels, including alpha channel, by doing bitwise ORing.</li>
    /// <li>  XOR - Source XOR destination page -- all channels, including alpha channel, by doing bitwise XORing.</li>
		/// </pre></blockquote>
		/// </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if an operation cannot be applied due to the type of one of the pages
		/// mentioned in the description above.
		/// </exception>
		public static void Merge(ImGearRasterPage page, ImGearRasterPage pageToMergeWith, int left, int top, ImGearMergeModes mode) {
			CheckPage(page);
			Merge(page, pageToMergeWith, left, top, mode, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method merges two raster pages
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="pageToMergeWith">ImGearRasterPage object, representing the image to merge with</param>
		/// <param name="left">The pixel position of the left edge of destinationPage where the mergeWith's left edge is anchored. The
		/// allowable range is any positive integer</param>
		/// <param name="top">The pixel position of the top edge of destinationPage where the mergeWith's top edge is anchored. The allowable
		/// range is any positive integer</param>
		/// <param name="mode">
		/// Operation code (i.e. merge mode) of the operation of how to merge the two. Must be one of the following
		/// ImGearMergeMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> SET - This mode allows you to merge one raster (bitmap) with another regardless of cprimaryopdifferences in the color depths</li>
    /// <li>  AND - Source AND destination page - all channels, including alpha channel.</li>
    /// <li>  COPY_TO_TOP - Copy mask between regions -- the source image is directly pasted into the destination.</li>
    /// /// <li>  OR - Source OR destination page -- all channels, including alpha channel, by doing bitwise ORing.</li>
    /// <li>  XOR - Source XOR destination page -- all channels, including alpha channel, by doing bitwise XORing.</li>
		/// </pre></blockquote>
		/// </param>
		/// <param name="channels">Specifies the range of channels to which the contrast (filtering, etc.) will be applied.  For example,
		/// specify all channels to apply filtering to all channels in the DIB of this raster page. Specify
		/// ImageGear.Core.ImGearChannelRange.COLOR to apply filtering to only RGB channels. You can specify any other custom combination of
		/// channels.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if an operation cannot be applied due to the type of one of the pages mentioned in
		/// the description above.
		/// </exception>
		public static void Merge(ImGearRasterPage page, ImGearRasterPage pageToMergeWith, int left, int top, ImGearMergeModes mode, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyMerge(page, pageToMergeWith))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				// The merge region is the overlap of both pages' ROIs (or full extents), with
				// pageToMergeWith placed at (left, top). Null means there is no ROI to honor.
				ImGearROI roi = ImGearROI.Intersect(page.ROI, page.DIB.C(), pageToMergeWith.ROI, pageToMergeWith.DIB.C(), left, top);

				ImGearRasterPage p1Copy = page;
				ImGearRasterPage p2Copy = pageToMergeWith;
				ImGearRectangle region1, region2;
				if(roi != null) {
					if(roi is ImGearROIMask) {
						// For a mask ROI the first page is duplicated to the bounding rectangle,
						// so region1 becomes the whole duplicate.
						p1Copy = page.DuplicateRect(roi.BoundRectangle);
						region1 = p1Copy.DIB.C();
					}
					else
						region1 = roi.BoundRectangle;

					ImGearRectangle roi2Rect = roi.BoundRectangle;
					// The overlap is in the first page's coordinates. Shifting by (left, top)
					// gives the same area in the second page for cropping.
					roi2Rect.Offset(left, top);
					p2Copy = pageToMergeWith.DuplicateRect(roi2Rect);
					// A failed crop of the second page leaves the first page unchanged, with no
					// error.
					if(p2Copy == null) return;
				}
				else
					region1 = p1Copy.DIB.C();

				region2 = p2Copy.DIB.C();

				if(p1Copy.DIB is DibBitmap) {
					if(p2Copy.DIB is AlignedDib) {
						//convert the format of 2nd page considering the format of 1st page
						if(p2Copy == pageToMergeWith) {
							p2Copy = (ImGearRasterPage)pageToMergeWith.Clone();
						}
						// Both DIBs must share channel depths before they are merged, so the
						// second page is converted to the first page's depths.
						new PaletteTransform(p2Copy.DIB.ChannelDepths, p1Copy.DIB.ChannelDepths).ProcessPage(p2Copy);
					}
					p1Copy.SetDIB(DibMerger.Merge((DibBitmap)p1Copy.DIB, region1, (DibBitmap)p2Copy.DIB, region2, mode));
				}
				else {
					if(p2Copy.DIB is DibBitmap) {
						//convert the format of 2nd page considering the format of 1st page
						if(p2Copy == pageToMergeWith) {
							p2Copy = (ImGearRasterPage)pageToMergeWith.Clone();
						}
						new PaletteTransform(p2Copy.DIB.ChannelDepths, p1Copy.DIB.ChannelDepths).ProcessPage(p2Copy);
					}
					p1Copy.SetDIB(Compositor.Merge((AlignedDib)p1Copy.DIB, (AlignedDib)p2Copy.DIB,
						region1.Left, region1.Top, mode, channels.Start, channels.Count, region2));
				}

				if(p1Copy != page) {
					// The ROI is swapped to the overlap only for the write-back, so A limits the
					// change to it. The caller's ROI is then restored.
					ImGearROI oldroi = page.ROI;
					page.ROI = roi;
					page.A(p1Copy);
					page.ROI = oldroi;
				}
			}
		}

		/// <summary>
		/// This method is used in a pixel on pixel conversion between two different color spaces.
		/// </summary>
		/// <param name="pixel">Pixel to convert. After method execution, the contents of this pixel are replaced with the result of
		/// converting, to the 'destinationColorSpace' with the destination channel resolution 'destinationChannelDepths'. Source pixel is
		/// assumed to be in 'sourceColorSpace' with 'sourceChannelDepths' channel depth. If the destination color space is palletized, the
		/// resulting values the pixel are the indices into 'destinationPalette' color table.</param>
		/// <param name="sourceColorSpace">Source color space.</param>
		/// <param name="sourceChannelDepths">Source channel resolution.</param>
		/// <param name="sourcePalette">Source color palette.</param>
		/// <param name="pageToConvertFormatTo">Page whose pixel format is the target of the conversion.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if the conversion operaiton cannot be performed or an unexpected error occured.
		/// </exception>
		public static void ConvertPixelFormat(ImGearPixel pixel, ImGearColorSpace sourceColorSpace, int[] sourceChannelDepths,
											  ImGearRGBQuad[] sourcePalette, ImGearPage pageToConvertFormatTo) {
			// For a DibBitmap target the pixel is returned unchanged.
			if(pageToConvertFormatTo.DIB is DibBitmap) {
				return;
			}
			ConvertPixelFormat(pixel, sourceColorSpace, sourceChannelDepths, sourcePalette, pageToConvertFormatTo.DIB.ColorSpace,
				pageToConvertFormatTo.DIB.ChannelDepths, pageToConvertFormatTo.DIB.Palette);
		}

		/// <summary>
		/// This method is used in a pixel on pixel conversion between two different color spaces.
		/// </summary>
		/// <param name="pixel">Pixel to convert. After method execution, the contents of this pixel are replaced with the result of
		/// converting, to the 'destinationColorSpace' with the destination channel resolution 'destinationChannelDepths'. Source pixel is
		/// assumed to be in 'sourceColorSpace' with 'sourceChannelDepths' channel depth. If the destination color space is palletized, the
		/// resulting values the pixel are the indices into 'destinationPalette' color table.</param>
		/// <param name="sourceColorSpace">Source color space.</param>
		/// <param name="sourceChannelDepths">Source channel resolution.</param>
		/// <param name="sourcePalette">Source color palette.</param>
		/// <param name="destinationColorSpace">Target color space.</param>
		/// <param name="destinationChannelDepths">Target channel resolution.</param>
		/// <param name="destinationPalette">Target color palette.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if the inner representation of bitmap data is not supported or if the conversion
		/// operation cannot be performed or an unexpected error occured.
		/// </exception>
		public static void ConvertPixelFormat(ImGearPixel pixel, ImGearColorSpace sourceColorSpace, int[] sourceChannelDepths,
											  ImGearRGBQuad[] sourcePalette, ImGearColorSpace destinationColorSpace, int[] destinationChannelDepths,
											  ImGearRGBQuad[] destinationPalette) {
			int i;

			int maxSourceDepth = 0;
			for(i = 0; i < sourceChannelDepths.Length; i++) {
				if(maxSourceDepth < sourceChannelDepths[i]) maxSourceDepth = sourceChannelDepths[i];
			}

			// The per-channel depth is rounded up to a whole number of bytes: 1 becomes 8, 12
			// becomes 16, and 8 stays 8. The temporary pixel can therefore hold the deepest source
			// channel.
			ImGearPixel pixel1 = new ImGearPixel(pixel.ChannelCount, (maxSourceDepth + 7) & ~7);
			for(i = 0; i < pixel.ChannelCount; i++)
				pixel1[i] = pixel[i];

			int[] destinationChannelOffsets = new int[pixel.ChannelCount];

			//Palette - nothing!!!
			ImGearRasterPage page1 = new ImGearRasterPage(1, 1, sourceColorSpace, sourceChannelDepths, true);
			// The pixel is converted by putting it on a 1x1 page and running the ordinary page
			// conversions, so single-pixel results match whole-page results.
			page1.DIB.UpdatePixelFrom(0, 0, pixel1);

			// A palettized target of 8 bits or fewer with a known palette is handled by going
			// through RGB and reducing to that palette. The result is then a palette index, not a
			// color value.
			if(destinationColorSpace.Value == ImGearColorSpaceIDs.I && destinationChannelDepths[0] <= 8 && destinationPalette != null) {
				ConvertColorSpace(page1, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), true);
				ImGearReductionOptions options = new ImGearReductionOptions();
				options.Octree.PaletteSize = destinationPalette.Length;
				options.Octree.Palette = destinationPalette;
				// At least 16 colors are allowed even when the target palette is smaller.
				options.Octree.MaxColors = Math.Max(16, destinationPalette.Length);
				page1.SetDIB(ColorReducer.Reduce(page1.DIB, new ImGearColorSpace(ImGearColorSpaceIDs.I),
						destinationChannelDepths, ImGearReductionMethods.OCTREE, options));
			}
			else {
				// Color space is converted first and depth second. ChangeChannelDepths checks the
				// channel count against the new color space's channel count.
				ConvertColorSpace(page1, destinationColorSpace, false);
				ChangeChannelDepths(page1, destinationChannelDepths);
			}

			//the result...
			pixel1 = page1.DIB.GetPixelCopy(0, 0);

			// The caller's pixel object is overwritten in place. This is the only output of this
			// method.
			pixel.CopyFrom(pixel1);
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled so that the visual appearance of the image is
		/// preserved where possible.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operaiton cannot be completed due to
		/// some reasons. For example, page or raster are not valid.</exception>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace) {
			ConvertColorSpace(page, newColorSpace, false);
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled by the largest color channel value ratio, so that
		/// the visual appearance of the image is preserved, if the color spaces lie in the same color group and the color channel ranges are
		/// the same. If one or both color channel ranges are unspecified, up to four different color channel focal ranges are compared (0-100,
		/// -128-127, -100-100, -50-50). If the shared color channel ranges cannot be determined, the source value is divided by 255 and
		/// multiplied by the destination color space's ImGearChannelRange.GetRecommendedLast(int, boolean)}. For some color spaces, the
		/// ImGearChannelRange.GetRecommendedLast(int, boolean)} returns a range that does not cover the full portion of the color gamut and a
		/// clipping of up to 25% of the color space can occur.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <param name="doNotScalePixels">If true, pixels are NOT scaled with a change in color spaces. Interpretation of pixel values may
		/// change with the color space.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operaiton cannot be completed due to
		/// some reasons. For example, page or raster are not valid.</exception>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace, bool doNotScalePixels) {
			CheckPage(page);
			if(!Verifier.CanApplyConvertColorSpace(page, newColorSpace))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ConversionDispatcher.ConversionOptions options = default(ConversionDispatcher.ConversionOptions);
				// DirectOnly is the doNotScalePixels flag passed through, so values are kept as
				// they are rather than rescaled.
				options.DirectOnly = doNotScalePixels;
				using(ColorTransform newpage = ConversionDispatcher.BuildTransform(page, newColorSpace, options))
					newpage.ProcessPage(page);
			}
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled by the largest color channel value ratio, so that
		/// the visual appearance of the image is preserved, if the color spaces lie in the same color group and the color channel ranges are
		/// the same. If one or both color channel ranges are unspecified, up to four different color channel focal ranges are compared (0-100,
		/// -128-127, -100-100, -50-50). If the shared color channel ranges cannot be determined, the source value is divided by 255 and
		/// multiplied by the destination color space's ImGearChannelRange.GetRecommendedLast(int, boolean)}. For some color spaces, the
		/// ImGearChannelRange.GetRecommendedLast(int, boolean)} returns a range that does not cover the full portion of the color gamut and a
		/// clipping of up to 25% of the color space can occur.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <param name="backgroundColor">If the source color space contains alpha and the new color space does not, alpha is removed and
		/// backgroundColor is used to show where the gaps are. The backgroundColor should contain unnormalized color channel values. If the old
		/// color space does not contain alpha, the value of this parameter is ignored.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operaiton cannot be completed due to
		/// some reasons. For example, page or raster are not valid.</exception>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace, ImGearPixel backgroundColor) {
			CheckPage(page);
			if(!Verifier.CanApplyConvertColorSpace(page, newColorSpace))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ColorTransform.TransformContext options = default(ColorTransform.TransformContext);
				options.Pixel = backgroundColor;
				using(ColorTransform newpage = ConversionDispatcher.BuildTransform(page, newColorSpace, options))
					newpage.ProcessPage(page);
			}
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled by the largest color channel value ratio, so that
		/// the visual appearance of the image is preserved, if the color spaces lie in the same color group and the color channel ranges are
		/// the same. If one or both color channel ranges are unspecified, up to four different color channel focal ranges are compared (0-100,
		/// -128-127, -100-100, -50-50). If the shared color channel ranges cannot be determined, the source value is divided by 255 and
		/// multiplied by the destination color space's ImGearChannelRange.GetRecommendedLast(int, boolean)}. For some color spaces, the
		/// ImGearChannelRange.GetRecommendedLast(int, boolean)} returns a range that does not cover the full portion of the color gamut and a
		/// clipping of up to 25% of the color space can occur.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <param name="doNotScalePixels"> If true, pixels are NOT scaled with a change in color spaces. Interpretion of pixel values may
		/// change with the color space.</param>
		/// <param name="backgroundColor">If the source color space contains alpha and the new color space does not, alpha is removed and
		/// backgroundColor are used to show where the gaps are. The backgroundColor should contain unnormalized color channel values. If the
		/// old color space does not contain alpha, the value of this parameter is ignored. </param>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace, bool doNotScalePixels,
											 ImGearPixel backgroundColor) {
			// The two options are exclusive. With doNotScalePixels true, backgroundColor is not
			// used at all.
			if(doNotScalePixels)
				ConvertColorSpace(page, newColorSpace, doNotScalePixels);
			else
				ConvertColorSpace(page, newColorSpace, backgroundColor);
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled by the largest color channel value ratio, so that
		/// the visual appearance of the image is preserved, if the color spaces lie in the same color group and the color channel ranges are
		/// the same. If one or both color channel ranges are unspecified, up to four different color channel focal ranges are compared (0-100,
		/// -128-127, -100-100, -50-50). If the shared color channel ranges cannot be determined, the source value is divided by 255 and
		/// multiplied by the destination color space's ImGearChannelRange.GetRecommendedLast(int, boolean)}. For some color spaces, the
		/// ImGearChannelRange.GetRecommendedLast(int, boolean)} returns a range that does not cover the full portion of the color gamut and a
		/// clipping of up to 25% of the color space can occur.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <param name="conversionMatrix">Matrix of values (variables) composing a linear transformation system from new colour space to
		/// old colour space.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the operaiton cannot be completed due to
		/// some reasons. For example, page or raster are not valid.</exception>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace, double[,] conversionMatrix) {
			CheckPage(page);
			// The matrix has one column per source color channel and one row per target color
			// channel. Alpha is not part of either count.
			Guard.RequireTrue(conversionMatrix.GetLength(1) == page.DIB.ColorSpace.ColorChannelCount, Resources.ResourceStrings.t());
			Guard.RequireTrue(conversionMatrix.GetLength(0) == newColorSpace.ColorChannelCount, Resources.ResourceStrings.U());

			int[] channelDepths = ConversionDispatcher.GetChannelDepths(page, newColorSpace);
			// A null set of depths means the target color space has no layout for this page, and
			// the call fails before any transform is built.
			Guard.RequireNotNull(channelDepths, Resources.ResourceStrings.u());
			ColorTransform.TransformContext options = new ColorTransform.TransformContext {
				UsedProfileTransform = true
			};

			using(ColorTransform newpage = ConversionDispatcher.BuildTransform(page, newColorSpace, channelDepths, ConversionDispatcher.ConversionOptions.Default, options)) {
				// The matrix is set as the second stage, so it runs on the layout produced by the
				// first stage rather than on raw page data.
				newpage.SetSecondStage(MatrixConverter.Create(newpage.GetLayout(), conversionMatrix));
				newpage.ProcessPage(page);
			}
		}

		/// <summary>
		/// This method changes the color space of a raster page. The pixel values are scaled by the largest color channel value ratio, so that
		/// the visual appearance of the image is preserved, if the color spaces lie in the same color group and the color channel ranges are
		/// the same. If one or both color channel ranges are unspecified, up to four different color channel focal ranges are compared (0-100,
		/// -128-127, -100-100, -50-50). If the shared color channel ranges cannot be determined, the source value is divided by 255 and
		/// multiplied by the destination color space's ImGearChannelRange.GetRecommendedLast(int, boolean)}. For some color spaces, the
		/// ImGearChannelRange.GetRecommendedLast(int, boolean)} returns a range that does not cover the full portion of the color gamut and a
		/// clipping of up to 25% of the color space can occur.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newColorSpace">New color space</param>
		/// <param name="sourceProfile">ICC profile that was used to transform colors from the color space, in which the current raster page was
		/// expressed before the method call,	into colors in CIE LAB or CIE XYZ color space that constitute the Profile Connection Space. If set to
		/// null, the sRGB default profile is used.</param>
		/// <param name="destinationProfile">ICC profile that is required to transform colors in CIE LAB or CIE XYZ color space that constitute the
		/// Profile Connection Space into new colors in the color space specified by the parameter 'newColorSpace'.	If set to null, the sRGB
		/// default profile is used.</param>
		/// <param name="renderingIntent">The way colors outside the target gamut will be mapped to the target gamut. One of the following
		/// ImGearRenderingIntent constants: PERCEPTUAL, RELATIVE_COLORIMETRIC, SATURATION, ABSOLUTE_COLORIMETRIC. Use PERCEPTUAL for true
		/// color images and SATURATION for solid-color images.</param>
		public static void ConvertColorSpace(ImGearRasterPage page, ImGearColorSpace newColorSpace, ImGearColorProfile sourceProfile,
											 ImGearColorProfile destinationProfile, ImGearRenderingIntents renderingIntent) {
			CheckPage(page);
			if(!Verifier.CanApplyConvertColorSpace(page, newColorSpace))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ColorTransform.TransformContext options = default(ColorTransform.TransformContext);
				// The profile stage needs a fixed working depth, so the first stage is forced to
				// it before the profile transform is attached.
				options.ForcedDepth = ProfileTransformHelper.DefaultAlignment;
				options.UsedProfileTransform = true;
				using(ColorTransform newpage = ConversionDispatcher.BuildTransform(page, newColorSpace, options)) {
					newpage.SetSecondStage(ProfileTransform.Create(newpage.GetLayout(), sourceProfile, destinationProfile, renderingIntent));
					newpage.ProcessPage(page);
				}
			}
		}

		/// <summary>
		/// This method changes the channel resolution (bit depth) of a raster page. If the 'newChannelDepths' parameter does not specify a
		/// channel bit depth conforming with the channel depth rules, this method throws a ConvertException exception.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newChannelDepths">New channel depths. If necessary, the channel values will be redthed.       </param>
		public static void ChangeChannelDepths(ImGearRasterPage page, int[] newChannelDepths) {
			ChangeChannelDepths(page, newChannelDepths, false);
		}

		/// <summary>
		/// This method changes the channel resolution (bit depth) of a raster page. If the 'newChannelDepths' parameter does not specify a
		/// channel bit depth conforming with the channel depth rules, this method throws a ConvertException exception.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="newChannelDepths">New channel depths. If necessary, the channel values will be redthed.</param>
		/// <param name="doNotScalePixels">If true, pixels are NOT scaled when converting from a higher to a lower bit depth. With value 'true',
		/// the most significant bits of each value will be chopped off to reduce the bit depth of the pixels. Moving from, for example, 8 bits
		/// per channel to 2 bits per channel will result in significant data loss. If false, pixels are scaled to the new pixel depth using the
		/// largest possible pixel value in both the old and new color spaces, thereby resulting in a more true approximation of the pixels at
		/// the new bit depth. </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if any of the following conditions hold:
		/// <list>
		/// <li><b>ErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB</b> - cannot perform channel depth conversion for a given DIB type.</li>
		/// <li><b>ErrorCodes.PARAMETER_HAS_INVALID_VALUE</b> - the number of channels does not match the length of the array of channel
		/// depths, or bit depth of a page does not conform with the channel depth rules </li>
		/// <li><b>ErrorCodes.UNEXPECTED_ERROR</b> - some unexpected error has occured </li>
		/// </list>
		/// </exception>
		public static void ChangeChannelDepths(ImGearRasterPage page, int[] newChannelDepths, bool doNotScalePixels) {
			CheckPage(page);
			//check that the number of channels present is equal to new channel depths arraylength
			Guard.RequireTrue(page.DIB.ChannelCount == newChannelDepths.Length, Resources.ResourceStrings.V());

			PaletteTransform.PaletteOptions options = default(PaletteTransform.PaletteOptions);
			// With doNotScalePixels set, the palette is expanded instead of values being rescaled.
			options.ExpandPalette = doNotScalePixels;
			new PaletteTransform(page.DIB.ChannelDepths, newChannelDepths, options).ProcessPage(page);
		}

		/// <summary>
		/// This method combines an array of ImGearChannelRef objects into a single raster ImGearChannelRef containing a ImGearRasterPage of
		/// bit depth and number of channels that may equal the total bit depth and number of channels in the ImGearChannelRef array. The method
		/// resamples the color channels to the output PageChannelProperties resolution.
		/// </summary>
		/// <remarks>Use this method to combine separate raster bands or raster images to form a composite multi-band image. The passed channels
		/// array may contain channels from the same raster page or from different raster pages. The passed channel array must contain all the
		/// required channels (for example, for a RGB colorspace, the array must contain 3 channels) and all the channels must be of the same size.
		/// This method throws an exception if the channels that you specify for combining within the channel array have different channel bit
		/// depths</remarks>
		/// <param name="space">The color colorSpace of the new ImGearChannelRef</param>
		/// <param name="channels">An array of ImGearChannelRef which is to be combined. They must have identical channel bit depths.
		/// Individual channels may have any depth.</param>
		/// <returns> an ImGearChannelRef containing the resulting combined ImGearRasterPage</returns>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution. This method throws an exception if:
		/// <li> The number of channels does not match ImGearP.Count</li>
		/// <li> The number of channels in the ImGearChannelRef array does not equal the number of channels in the outputColorSpace exactly</li>
		/// <li> An ImGearChannelRef in the ImGearChannelRef array contains more than one channel</li>
		/// <li> The channel bit depths are different</li>
		/// </exception>
		public static ImGearRasterPage CombineChannels(ImGearColorSpace space, ImGearChannelRef[] channels) {
			// Only sizes are compared here. Depth and count rules are left to CombineChannels.
			if(!ChannelOps.HaveSameDimensions(channels)) ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.v());
			return ChannelOps.CombineChannels(space, channels);
		}

		/// <summary>
		/// This method separates the Channels specified in the input raster into separate channel refs. Each resulting channel reference, is 1 channel
		/// and contains its own array of pixels at its own resolution (this method does not use luminance or chroma channels).
		/// </summary>
		/// <param name="page">Containing the Channels that you want to split into supplemental, one channel references.      </param>
		/// <returns> an array of ImGearChannelRefs</returns>
		/// <exception cref="ImGearOperationFailedException">if input raster is invalid
		/// </exception>
		public static ImGearChannelRef[] SeparateChannels(ImGearRasterPage page) {
			CheckPage(page);
			return ChannelOps.SplitChannels(page);
		}

		/// <summary>
		/// This method inserts the specified channel into the destination raster page. The resulting raster page is of a color space that
		/// contains the sum of the channels in both the input raster page and in the ImGearChannelRef.
		/// </summary>
		/// <param name="page">The raster page is which to insert the channel.</param>
		/// <param name="channel">The channel to insert.</param>
		/// <param name="newChannelPos">In which newChannelPos to insert the channel. Specify a newChannelPos depending on the channel range in which the
		/// channel must be placed. For example, color channels must be placed before the alpha channel and therefore specify <b>0</b> as the
		/// newChannelPos. To place the alpha channel after all the color channels, specify <b>3</b>. The newChannelPos is zero-based: <i>0 .. n-1</i>
		/// , where <i>n</i> is the number of channels in the raster page, including the channel to insert. The minimum newChannelPos for a raster page
		/// with <i>n</i> channels is <b>0</b> and the maximum newChannelPos is <b>n+1</b>.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution:
		/// <li> 'ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE' if the page or bitmap are null pointers;
		/// <li> 'ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE' if the number of channels in the raster page is less than 1 or greater than 16;
		/// <li> 'ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE' if the channel resolution is not a multiple of 8 or exceeds 32 bits;
		/// <li> 'ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE' if the ImGearPageProperties.ChannelResolutions channel resolution of the
		/// page does not match the ImGearChannelRef channel resolution;
		/// <li> 'ReturnCode.Value.OPERATION_INTERNAL_ERROR' if an unexpected internal error occured.
		/// </exception>
		public static void InsertChannel(ImGearRasterPage page, int newChannelPos, ImGearChannelRef channel) {
			CheckPage(page);
			if(!ChannelOps.HaveSameSize(channel, new ImGearChannelRef(page)))
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.W());
			// newChannelPos may equal ChannelCount, which appends the channel after the last
			// existing one.
			if(newChannelPos < 0 || newChannelPos > page.DIB.ChannelCount) ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.w());
			page.SetDIB(ChannelOps.InsertChannel(page.DIB, newChannelPos, channel));
		}

		/// <summary>
		/// This method removes the requested channel number from the destination raster page. </summary> <param name="page">The raster page
		/// from which to remove the channel.</param> <param name="channelNumber">The channel number to remove. The channel number is
		/// zero-based: (<i>0 .. n-1</i> where <i>n</i> is the number of channels in the raster page, including the channel to remove). The
		/// minimum channel number for a raster page containing <i>n</i> channels is <i>0</i> and the maximum channel number is <i>n-1</i>.
		/// </param>
		public static void RemoveChannel(ImGearRasterPage page, int channelNumber) {
			CheckPage(page);
			// The valid range is 0..ChannelCount-1.
			if(channelNumber < 0 || channelNumber >= page.DIB.ChannelCount)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			page.SetDIB(ChannelOps.RemoveChannel(page.DIB, channelNumber));
		}

		/// <summary>
		/// This method returns a raster page that is a copy of the specified channel. The channel number given for the specified
		/// ImGearRasterPage is used to identify the channel to copy. The resulting raster page is a new resource that does not share resources
		/// with the original raster page or the ImGearChannelRef returned from the method.
		/// </summary>
		/// <param name="page">The page containing the channel (not modified).</param>
		/// <param name="channelNumber">The number of the channel to copy. The channel number is zero-based: (<i>0 .. n-1</i> where <i>n</i>
		/// is the number of channels in the raster page, including the channel to copy). The minimum channel number for a raster page
		/// containing <i>n</i> channels is <i>0</i> and the maximum channel number is <i>n-1</i></param>
		/// <returns> an ImGearChannelRef representing the channel copy</returns>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution:
		/// <list>
		/// <li> RreturnCode.Value.PARAMETER_HAS_INVALID_VALUE if the channelNumber parameter is out of bounds; </li>
		/// <li> ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE if the page or bitmap are null pointers;</li>
		/// <li> ReturnCode.Value.PARAMETER_HAS_INVALID_VALUE if the number of channels in the raster page is less than 1 or greater than 16
		/// </list>
		/// </exception>
		public static ImGearRasterPage CreateChannelCopy(ImGearRasterPage page, int channelNumber) {
			CheckPage(page);
			if(channelNumber < 0 || channelNumber >= page.DIB.ChannelCount)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			// Content is the page held by the copied channel ref, so the caller gets a page that
			// is separate from the source page.
			return ChannelOps.CopyChannel(new ImGearChannelRef(page, channelNumber)).Content;
		}

		/// <summary>
		/// This method creates a single channel ref that is a copy of the passed channel-ref
		/// </summary>
		/// <param name="channel">ImGearChannelRef object to be duplicated.</param>
		/// <returns> an imGearChannelRef that is a duplicate of the passed channel</returns>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if the channel reffered to by
		/// 'pChannelRef' is NULL or invalid (program error); if cannot copy
		/// </exception>
		public static ImGearChannelRef CreateChannelCopy(ImGearChannelRef channel) {
			return ChannelOps.CopyChannel(channel);
		}

		/// <summary>
		/// This method updates a channelToUpdate ref from channel
		/// </summary>
		/// <param name="channelToUpdate">The ImGearChannelRef to be updated</param>
		/// <param name="channelUpdateWith">The ImGearChannelRef to copy from</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if the channelToUpdate channel is invalid (not pointing to a valid channel); if the
		/// channelUpdateWithNRef is invalid (not pointing to a valid channel)
		/// </exception>
		public static void UpdateChannelFrom(ImGearChannelRef channelToUpdate, ImGearChannelRef channelUpdateWith) {
			if(!ChannelOps.HaveSameSize(channelToUpdate, channelUpdateWith))
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			ChannelOps.CopyChannelData(channelToUpdate, channelUpdateWith);
		}

		/// <summary>
		/// This method swaps contents of two channels\
		/// </summary>
		/// <param name="page">The raster page containing the two channels to swap</param>
		/// <param name="channelIndex1">zero based index of first channel</param>
		/// <param name="channelIndex2">zero based index of second channel</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if the channelIndex1 or channelIndex2 specified is out of range (programming error);
		/// if cannot get channels
		/// </exception>
		public static void SwapChannels(ImGearRasterPage page, int channelIndex1, int channelIndex2) {
			CheckPage(page);
			// Both indexes must be within 0..ChannelCount-1. An index equal to the count is
			// rejected.
			if(0 > channelIndex1 || 0 > channelIndex2 || page.DIB.ChannelCount <= channelIndex1 || page.DIB.ChannelCount <= channelIndex2)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
			ChannelOps.SwapChannels(page.DIB, channelIndex1, channelIndex2);
		}

		/// <summary>
		/// This method blends the two images or the specified part of the given image. Both objects must have the same pixel structure. The
		/// method does not resize the images.
		/// </summary>
		/// <remarks>
		/// <p>This method does not support alpha channel blending. To blend images with alpha, use ROICopy or ROIPaste instead. Again, the
		/// images must have identical pixel structures.</p>
		/// <p> Since the method blends without resizing, a part of the pageToBlendWith may exceed the bounds of this ImGearRasterPage.
		/// </p>
		/// </remarks>
		/// <param name="page">The raster page with which to blend.</param>
		/// <param name="left"> Horizontal offset of the top left corner of the source page within the destination page</param>
		/// <param name="top">Vertical offset of the top left corner of the source page within the destination page</param>
		/// <param name="pageToBlendWith">The raster image to blend with. The method assumes the images share the same left and top. If the
		/// width (height) of the pageToBlendWith exceeds that of this image, then the region blended is the intersection of the pageToBlendWith
		/// with the rectangle defined by this current ImGearRasterPage's top, left, width, height and pageToBlendWith width and height.</param>
		/// <param name="weight">Ranges from 0 to 100. A weight of 0 displays the destination raster at full intensity; a weight of 100
		/// displays the source raster at full intensity.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if any of the two images is not a raster image, or if any of these images have
		/// incompatible type.  For example, this method will raise an error if you try to blend a binary image with an RGB image
		/// </exception>
		public static void Blend(ImGearRasterPage page, int left, int top, ImGearRasterPage pageToBlendWith, double weight) {
			CheckPage(page);
			CheckPage(pageToBlendWith);
			// Unlike the other overloads, the default here is all channels, alpha included.
			Blend(page, left, top, pageToBlendWith, weight, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.ALL));
		}

		/// <summary>
		/// This method blends the two images or the specified part of the given image. Both objects must have the same pixel structure. The
		/// method does not resize the images.
		/// </summary>
		/// <remarks>
		/// <p>This method does not support alpha channel blending. To blend images with alpha, use ROICopy or ROIPaste instead. Again, the
		/// images must have identical pixel structures.</p>
		/// <p> Since the method blends without resizing, a part of the pageToBlendWith may exceed the bounds of this ImGearRasterPage.
		/// </p>
		/// </remarks>
		/// <param name="page">The raster page with which to blend.</param>
		/// <param name="left"> Horizontal offset of the top left corner of the source page within the destination page</param>
		/// <param name="top">Vertical offset of the top left corner of the source page within the destination page</param>
		/// <param name="pageToBlendWith">The raster image to blend with. The method assumes the images share the same left and top. If the
		/// width (height) of the pageToBlendWith exceeds that of this image, then the region blended is the intersection of the pageToBlendWith
		/// with the rectangle defined by this current ImGearRasterPage's top, left, width, height and pageToBlendWith width and height.</param>
		/// <param name="weight">Ranges from 0 to 100. A weight of 0 displays the destination raster at full intensity; a weight of 100
		/// displays the source raster at full intensity.</param>
		/// <param name="channelsRange"> Specifies the channels involved in the operation. Specify a ImGearChannelRange.COLOR for blend color
		///channels only, ALPHA to blend only alpha channel. ALL blends all channels. Specify any other custom combination of channels.
		/// </param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if any of the two images is not a raster image, or if any of these images have
		/// incompatible type.  For example, this method will raise an error if you try to blend a binary image with an RGB image
		/// </exception>
		public static void Blend(ImGearRasterPage page, int left, int top, ImGearRasterPage pageToBlendWith, double weight, ImGearChannelRange channelsRange) {
			CheckPage(page);
			CheckPage(pageToBlendWith);
			if(!Verifier.CanApplyBlend(page, pageToBlendWith))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				// Weight is clamped to 0..100. The destination gets 100-weight and the source gets
				// weight. For example, weight 30 gives 70% destination and 30% source.
				weight = Math.Max(0.0, Math.Min(100.0, weight));
				int start = channelsRange.Start;
				ImGearROI roi = null;
				// The intersection is computed only when either page has an ROI. Otherwise the
				// whole second page is used at the offset.
				if(page.ROI != null || pageToBlendWith.ROI != null)
					roi = ImGearROI.Intersect(page.ROI, page.DIB.C(), pageToBlendWith.ROI, pageToBlendWith.DIB.C(),
					  left, top);
				ImGearRasterPage p1Copy = page;
				ImGearRasterPage p2Copy = pageToBlendWith;
				ImGearRectangle region2;
				int end;
				if(roi != null) {
					if(roi is ImGearROIMask) p1Copy = page.DuplicateRect(roi.BoundRectangle);
					ImGearRectangle roi2Rect = roi.BoundRectangle;
					roi2Rect.Offset(left, top);
					// The second page is cropped to the overlap, shifted into its own coordinates
					// by (left, top).
					p2Copy = pageToBlendWith.DuplicateRect(roi2Rect);
					if(p2Copy == null) return;
					region2 = p2Copy.DIB.C();
				}
				else {
					region2 = p2Copy.DIB.C();
					// With no ROI, the second page's rectangle is moved by (-left, -top) into the
					// first page's coordinates before blending.
					region2.Offset(-left, -top);
				}
				// A Count of -1 means "to the last channel both pages have". The end is exclusive.
				// For RGB blended with RGBA, that gives end 3.
				end = -1 != channelsRange.Count ? channelsRange.Start + channelsRange.Count : Math.Min(page.DIB.ChannelCount, pageToBlendWith.DIB.ChannelCount);

				ChannelOps.BlendChannels(p1Copy.DIB, 100 - weight, p2Copy.DIB, weight, region2, start, end);
				if(p1Copy != page) {
					// The ROI is swapped to the overlap only while A writes back, then restored.
					ImGearROI oldroi = page.ROI;
					page.ROI = roi;
					page.A(p1Copy);
					page.ROI = oldroi;
				}
			}
		}

		/// <summary>
		/// This method blends two raster images using the alpha channel if the page2 contains it.
		/// </summary>
		/// <remarks>
		/// For alpha-blending (for instance, to build masks used in composition of pictures) you can use the ImGearRasterPage.GetROIMask and
		/// SetROIMask methods or use SetROIWithAlphaChannel to build an ROI.
		/// </remarks>
		/// <param name="page1">destination raster page. Its alpha channel is ignored, if it exists.</param>
		/// <param name="left">Horizontal offset of the top left corner of the source page within the destination page.</param>
		/// <param name="top">Vertical offset of the top left corner of the source page within the destination page.</param>
		/// <param name="page2">parameter - source raster page which is blended. It must contain alpha channel.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution: if any of the two images is not a raster image, or if any of these images have
		/// incompatible type.  For example, this method will raise an error if you try to blend a binary image with an RGB image, or if the
		/// page to blend with (page2) does not contain an alpha channel.
		/// </exception>
		public static void BlendWithAlpha(ImGearRasterPage page1, int left, int top, ImGearRasterPage page2) {
			CheckPage(page1);
			CheckPage(page2);
			// Compositing needs page2's alpha, so this is checked before anything else about the
			// pair.
			if(!page2.DIB.ColorSpace.ContainsAlpha)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.X());
			if(!Verifier.CanApplyBlendWithAlpha(page1, page2))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage pageCopy = page1;
				if(page1.ROI != null) {
					if(page1.ROI is ImGearROIMask) {
						pageCopy = page1.DuplicateRect(page1.ROI.BoundRectangle);
						if(pageCopy == null) return;
						// The offsets are rebased to the duplicate. If the ROI starts at (10, 20),
						// an offset of (15, 25) becomes (5, 5).
						left -= page1.ROI.Left;
						top -= page1.ROI.Top;
					}
					else
						clipArea = page1.ROI.BoundRectangle;
				}
				// page2 is never cropped or copied here. Only the destination side follows the
				// ROI.
				ChannelOps.Composite(pageCopy.DIB, page2.DIB, left, top, clipArea);
				if(pageCopy != page1) page1.A(pageCopy);
			}
		}

		/// <summary>
		/// Maps the highest and the lowest of three channel values through the table and interpolates the middle one linearly between them.
		/// </summary>
		/// <param name="high">The highest input value.</param>
		/// <param name="middle">The middle input value.</param>
		/// <param name="low">The lowest input value.</param>
		/// <param name="highOut">Receives the mapped highest value.</param>
		/// <param name="middleOut">Receives the interpolated middle value.</param>
		/// <param name="lowOut">Receives the mapped lowest value.</param>
		/// <param name="table">The lookup table.</param>
		internal static void InterpolateLutSegment(ushort high, ushort middle, ushort low, ref ushort highOut, ref ushort middleOut,
												   ref ushort lowOut, ushort[] table) {
			highOut = table[high];
			lowOut = table[low];
			// The caller always passes high > low, so the divisor is never zero. The middle value
			// keeps its relative position between the two mapped ends. For example, high=200 maps
			// to 100 and low=0 maps to 20, so middle=50 gives 20 + 80*50/200 = 40. The product is
			// taken in long so it cannot overflow before the division.
			middleOut = (ushort)(lowOut + (long)(highOut - lowOut) * (middle - low) / (high - low));
		}

		/// <summary>
		/// Applies a lookup table to one RGB triplet, keeping the order of the channel values.
		/// </summary>
		/// <param name="data">Row data.</param>
		/// <param name="offset">Index of the first channel of the triplet.</param>
		/// <param name="lut">The lookup table.</param>
		internal static void ApplyLutToTriplet(short[] data, int offset, ImGearLUT lut) {
			// Channel values are stored as signed shorts. The ushort cast reads them as 0..65535,
			// so values above 32767 index the table instead of going negative.
			ushort red = (ushort)data[offset];
			ushort green = (ushort)data[offset + 1];
			ushort blue = (ushort)data[offset + 2];
			ushort[] table = (ushort[])lut.GetTable();
			ushort newRed = 0, newGreen = 0, newBlue = 0;

			// Each branch orders the three channels as (highest, middle, lowest) and routes the
			// matching out-references, so that only the extremes go through the table. Ties are
			// settled by the mix of >= and > comparisons so the highest and lowest never end up
			// equal in a call to InterpolateLutSegment.
			if(red >= green) {
				if(green > blue)
					InterpolateLutSegment(red, green, blue, ref newRed, ref newGreen, ref newBlue, table);
				else if(blue > red)
					InterpolateLutSegment(blue, red, green, ref newBlue, ref newRed, ref newGreen, table);
				else if(blue > green)
					InterpolateLutSegment(red, blue, green, ref newRed, ref newBlue, ref newGreen, table);
				else {
					// Reached only when green equals blue and red is at least green. With two
					// equal values there is nothing to interpolate, so blue takes green's mapped
					// value directly.
					newRed = table[red];
					newGreen = table[green];
					newBlue = newGreen;
				}
			}
			else if(red >= blue)
				InterpolateLutSegment(green, red, blue, ref newGreen, ref newRed, ref newBlue, table);
			else if(blue > green)
				InterpolateLutSegment(blue, green, red, ref newBlue, ref newGreen, ref newRed, table);
			else
				InterpolateLutSegment(green, blue, red, ref newGreen, ref newBlue, ref newRed, table);

			data[offset] = (short)newRed;
			data[offset + 1] = (short)newGreen;
			data[offset + 2] = (short)newBlue;
		}

		/// <summary>
		/// Applies a lookup table to each triplet of a 16 bit row.
		/// </summary>
		/// <param name="raster">The row to transform.</param>
		/// <param name="width">Number of pixels in the row.</param>
		/// <param name="channelCount">Number of channels per pixel.</param>
		/// <param name="lut">The lookup table.</param>
		private static void ApplyLutToRow(ImGearArrayRef raster, int width, int channelCount, ImGearLUT lut) {
			if(raster.Content is short[]) {
				short[] data = raster.Content as short[];
				int offset = raster.Offset;
				// The step is channelCount, but only the first three values of each pixel are
				// touched. ApplyLutToPage rejects pages that do not have exactly three channels.
				for(int i = 0; i < width * channelCount; i += channelCount)
					ApplyLutToTriplet(data, offset + i, lut);
				return;
			}
			// Only 16-bit rows are handled. Any other sample type raises NOT_IMPLEMENTED_YET.
			ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET, Resources.ResourceStrings.x());
		}

		/// <summary>
		/// Applies a lookup table per channel to a row, in place.
		/// </summary>
		/// <param name="raster">The row to transform.</param>
		/// <param name="width">Number of pixels in the row.</param>
		/// <param name="channelCount">Number of channels per pixel.</param>
		/// <param name="lut">The lookup tables, one per channel.</param>
		internal static void ApplyMultichannelLutInPlace(ImGearArrayRef raster, int width, int channelCount, ImGearMultichannelLUT lut) {
			int index = raster.Offset;
			int x, ch;
			if(raster.Content is byte[]) {
				byte[] row = raster.Content as byte[];
				byte[][] tables = new byte[channelCount][];
				for(ch = 0; ch < channelCount; ch++)
					tables[ch] = (byte[])lut[ch].GetTable();
				for(x = 0; x < width; x++)
					for(ch = 0; ch < channelCount; ch++, index++)
						row[index] = tables[ch][row[index]];
			}
			else if(raster.Content is short[]) {
				short[] row = raster.Content as short[];
				short[][] tables = new short[channelCount][];
				for(ch = 0; ch < channelCount; ch++)
					tables[ch] = (short[])lut[ch].GetTable();
				for(x = 0; x < width; x++)
					for(ch = 0; ch < channelCount; ch++, index++)
						row[index] = tables[ch][(ushort)row[index]];
			}
			else if(raster.Content is int[]) {
				int[] row = raster.Content as int[];
				int[][] tables = new int[channelCount][];
				for(ch = 0; ch < channelCount; ch++)
					if(lut[ch] is ImGearFullLUT) tables[ch] = (int[])lut[ch].GetTable();
				for(x = 0; x < width; x++)
					for(ch = 0; ch < channelCount; ch++, index++) {
						if(tables[ch] != null) row[index] = tables[ch][row[index]];
						else row[index] = (int)lut[ch][(long)(uint)row[index]];
					}
			}
		}

		/// <summary>
		/// Applies a lookup table per channel to a source row and writes the result into a destination row.
		/// </summary>
		/// <param name="source">The row to read.</param>
		/// <param name="destination">The row to write.</param>
		/// <param name="width">Number of pixels in the row.</param>
		/// <param name="channelCount">Number of channels per pixel.</param>
		/// <param name="lut">The lookup tables, one per channel; channels without a table are left untouched.</param>
		internal static void ApplyMultichannelLutCopy(ImGearArrayRef source, ImGearArrayRef destination, int width, int channelCount,
													  ImGearMultichannelLUT lut) {
			byte[] source8 = source.Content as byte[];
			short[] source16 = source.Content as short[];
			int[] source32 = source.Content as int[];
			// A source row that is not 8, 16 or 32 bit is left alone and the destination is not
			// written.
			if(source8 == null && source16 == null && source32 == null) return;

			byte[] destination8 = destination.Content as byte[];
			short[] destination16 = destination.Content as short[];
			int[] destination32 = destination.Content as int[];

			for(int x = 0; x < width; x++) {
				for(int ch = 0; ch < channelCount; ch++) {
					// Channels without a table are skipped, so the destination keeps whatever it
					// already held for them.
					if(lut[ch] == null) continue;
					int sourceIndex = source.Offset + x * channelCount + ch;
					int destinationIndex = destination.Offset + x * channelCount + ch;
					if(source32 != null) {
						// The 32-bit sample is widened through uint so that values at or above
						// 2^31 look up the table as unsigned keys.
						long value = lut[ch][(long)(uint)source32[sourceIndex]];
						// The destination may have a narrower sample type than the source. The
						// mapped value is truncated to that type's width.
						if(destination8 != null) destination8[destinationIndex] = (byte)value;
						else if(destination16 != null) destination16[destinationIndex] = (short)value;
						else if(destination32 != null) destination32[destinationIndex] = (int)value;
					}
					else {
						// 16-bit samples are read through ushort so the index stays non-negative.
						int value = source8 != null ? lut[ch][(int)source8[sourceIndex]] : lut[ch][(int)(ushort)source16[sourceIndex]];
						if(destination8 != null) destination8[destinationIndex] = (byte)value;
						else if(destination16 != null) destination16[destinationIndex] = (short)value;
						else if(destination32 != null) destination32[destinationIndex] = value;
					}
				}
			}
		}

		/// <summary>
		/// This method applies a lookup table to every RGB triplet of a 3 channel raster page. The highest and the lowest channel values of
		/// each pixel are mapped through the table, the middle one is interpolated between them.
		/// </summary>
		/// <param name="page">destination raster page. </param>
		/// <param name="lut">transformation to apply (16 bits per entry)</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution:
		/// <list>
		/// <li> ErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB - if the transformation cannot be applied to the page, or</li>
		/// <li> ErrorCodes.INVALID_TYPE - if the page does not have exactly three channels</li>
		/// </list>
		/// </exception>
		internal static void ApplyLutToPage(ImGearRasterPage page, ImGearLUT lut) {
			if(!Verifier.CanApplyTransformWithLUT(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// Triplet interpolation needs exactly three channels. Any other count is rejected
			// here, before any row is changed.
			if(page.DIB.ChannelCount != 3) ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, Resources.ResourceStrings.Y(), page.DIB.ChannelCount);
			int chCount = page.DIB.ChannelCount;
			for(int i = 0; i < page.DIB.Height; i++) {
				ApplyLutToRow(page.DIB.GetRaster(i), page.DIB.Width, chCount, lut);
			}
		}

		/// <summary>
		/// This method applies an alternate logical color table that is defined by image's LUT (note, that each channel of an image may have
		/// its' own LUT) that maps to exactly one channel of the destination image. An input value k maps to an output pixel value
		/// redTable[k], greenTable[k], blueTable[k], and, if the number of tables is four, alphaTable[k]. Each table must have an identical
		/// number of entries.
		/// </summary>
		/// <param name="page">destination raster page. </param>
		/// <param name="LUT">an image's ImGearMultichannelLut object.</param>
		/// <exception cref="ImGearOperationFailedException">
		/// An error occured during the method execution:
		/// <list>
		/// <li> ErrorCodes.INVALID_PARAM - if  the page is not a DIB, or</li>
		/// <li> ErrorCodes.INVALID_TYPE - if the alternate logical color table does not apply to the channels of the specified image</li>
		/// </list>
		/// </exception>
		public static void TransformWithLUT(ImGearRasterPage page, ImGearMultichannelLUT LUT) {
			if(!Verifier.CanApplyTransformWithLUT(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// Every channel needs its own table, so the LUT channel count must match the DIB
			// exactly.
			if(page.DIB.ChannelCount != LUT.ChannelCount)
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_TYPE, Resources.ResourceStrings.y(), LUT.ChannelCount);
			int i;
			for(i = 0; i < LUT.ChannelCount; i++) {
				// Each table's output depth is checked before any row is rewritten, so a bad table
				// fails before the page is partly transformed.
				LutDepthChecks.A(LUT[i].OutputDepth);
			}
			int chCount = page.DIB.ChannelCount;
			for(i = 0; i < page.DIB.Height; i++) {
				ApplyMultichannelLutInPlace(page.DIB.GetRaster(i), page.DIB.Width, chCount, LUT);
			}
		}

		/// <summary>
		/// This method is used to reduce a raster iamge to a grayscale or palletized image, or to reduce to a different color space.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="colorSpace">The color space to which to reduce the image. The allowable values for the channel resolutions depend on
		/// the color space. Rule: In order to reduce the colors in an RGB image to a Palletized image, specify ImGearColorSpace.I as the
		/// colorSpace and specify a channel bit depth of 8 bits.</param>
		/// <param name="channelDepths">The desired bits-per-channel of color channels of the new image</param>
		/// <param name="reductionMethod">The reduction algorithm to use to reduce the image. One of the following
		/// ImGearReductionMethod constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> QUANTIZE -  divides each color channel by a specified factor, which will then reduce the total number of possible ranges.</li>
		/// <li> OCTREE - reduces an image using an octree computation.</li>
		/// <li> SCALE - perform pixelwise reduction of the number of colors used to represent the image. If used the processing will not use a
		/// color reduction algorithm (for example octree)</li>
		/// </list>
		/// </pre></blockquote>
		/// </param>
		/// <param name="options">Process perormed with the DIB type of image (set condition).</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if reducttion ccannot be applied to
		/// a page including cases when the colorspace
		/// is palletized or has a multitude of channels, or a page is ROI.</exception>
		public static void Reduce(ImGearRasterPage page, ImGearColorSpace colorSpace, int[] channelDepths,
								  ImGearReductionMethods reductionMethod, ImGearReductionOptions options) {
			CheckPage(page);
			// Reduction only works on AlignedDib data, so bitmap-type pages are rejected here.
			if(!Verifier.HasImageData(page) || !(page.DIB is AlignedDib))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// A null or empty depth array is rejected before any reduction.
			if(channelDepths == null || channelDepths.Length < 1)
				ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.Z());
			// Null options fall back to the defaults.
			if(options == null) options = new ImGearReductionOptions();
			// SCALE does no palette search. It only changes depths, with the option deciding
			// whether values are rescaled.
			if(reductionMethod == ImGearReductionMethods.SCALE)
				ChangeChannelDepths(page, channelDepths, options.Scale.DontScalePixels);
			else page.SetDIB(ColorReducer.Reduce(page.DIB, colorSpace, channelDepths, reductionMethod, options));
		}

		/// <summary>
		/// This method fills the pixels in the specified raster image with the specified fill color.
		/// <remarks>
		/// You can use this method to specify the color of the background before using the GearScript Backdrop workflow step.
		/// This method is appropriate if you only use a single background color to fill the entire image
		/// </remarks>
		///  </summary>
		/// <param name="page">The page to fill.</param>
		/// <param name="fillColor">The color with which to fill the page's raster.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the color channels of the fill
		/// color cannot be converted to the channel depths and pixel format of this page.
		/// </exception>
		public static void Fill(ImGearRasterPage page, IImGearRGBQuad fillColor) {
			if(!Verifier.CanApplyFill(page, fillColor))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB, Resources.ResourceStrings.z());

			//represent the fill color in color scheme that corresponds to this filepage.
			ImGearPixel p = new ImGearPixel(3, 8);
			p[0] = fillColor.Red;
			p[1] = fillColor.Green;
			p[2] = fillColor.Blue;
			// The fill color is RGB at 8 bits per channel. It is converted to the page's own
			// format once, before the pixel row is built.
			ConvertPixelFormat(p, new ImGearColorSpace(ImGearColorSpaceIDs.RGB), new int[] { 8, 8, 8 }, null, page);

			ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
			ImGearRasterPage p1Copy = page;

			if(page.ROI != null) {
				if(page.ROI is ImGearROIMask) {
					IImGearRectangle brect = page.ROI.BoundRectangle;
					if(!brect.IsEmpty()) {
						// A mask ROI is filled on a cropped clone of its bounding rectangle.
						// Writing back with A then limits the change to the mask. An empty
						// bounding rectangle leaves p1Copy as the page itself.
						p1Copy = (ImGearRasterPage)page.Clone();
						ImGearProcessing.Crop(p1Copy, brect.Left, brect.Top, brect.Width, brect.Height);
					}
				}
				else
					clipArea = page.ROI.BoundRectangle;
			}

			// No rectangle to clip to means the whole page. Right and Bottom are inclusive, so
			// they are Width-1 and Height-1. For a 100x50 page that gives 0..99 by 0..49.
			if(clipArea.IsEmpty()) {
				clipArea.Left = 0;
				clipArea.Top = 0;
				clipArea.Right = p1Copy.DIB.Width - 1;
				clipArea.Bottom = p1Copy.DIB.Height - 1;
			}

			// One row of the fill color is built once and then reused for every row of the clip
			// area.
			ImGearPixelArray pixelArray = new ImGearPixelArray(clipArea.Width, p.ChannelCount, p.BitsPerChannel);
			for(int j, i = 0; i < pixelArray.PixelCount; i++) {
				for(j = 0; j < pixelArray.ChannelCount; j++)
					pixelArray[i, j] = p[j];
			}
			// Bottom is inclusive, hence <=.
			for(int y = clipArea.Top; y <= clipArea.Bottom; y++) {
				p1Copy.DIB.UpdateRowFrom(clipArea.Left, y, pixelArray);
			}

			if(p1Copy != page) {
				page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method removes the noise components from a raster page. It is useful in particular for removing the noise resulting from an
		/// error transmission.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="neighborhoodWidth">Specifies the width for the measurement rectangle [that is the while of the simulated structuring
		/// element - window representing a discrete set of pixels neighboring a chosen one] Specify an odd number greater than 5.</param>
		/// <param name="neighborhoodHeight">Specifies the height for the measurement rectangle. Specify an odd number greater than 5.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if this method cannot be applied
		/// (for example, the image type is not grayscale with 1 or more channels).</exception>
		public static void Despeckle(ImGearRasterPage page, int neighborhoodWidth, int neighborhoodHeight) {
			CheckPage(page);
			if(!Verifier.CanApplyDespeckle(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				// The cast means Despeckle only handles DibBitmap data. The verifier is relied on
				// to reject anything else.
				p1Copy.SetDIB(RunLengthCropper.CropByRunLengths((DibBitmap)p1Copy.DIB, clipArea, neighborhoodWidth, neighborhoodHeight));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method finds the skew angle of a page. Skew angle is the angle at which you need to tilt a scanned document to deskew the
		/// page.
		/// </summary>
		/// <param name="page">Specifies a page that supports a skew angle such as a black and white image or grayscale image with 1 or more
		/// channels (a page to be deskewed).</param>
		/// <returns> a skew angle of the page</returns>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the skew angle cannot be
		/// determined, for example, if the page is not grayscale.</exception>
		public static double FindSkewAngle(ImGearRasterPage page) {
			CheckPage(page);
			if(!Verifier.CanApplyFindSkewAngle(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			return SkewDetector.DetectSkewAngle(page.DIB, true);
		}

		/// <summary>
		/// This method deskews a page.
		/// </summary>
		/// <param name="page">Specifies a page that supports a skew angle such as a black and white image or multichannel grayscale image (a
		/// page to be deskewed).</param>
		/// <param name="angleThresh">Specifies the skew angle threshold value. Specify a double number. The default value is 0.5. If the page
		/// to deskew has a skew angle greater than the specified threshold, it is deskewed; otherwise, the method returns a 0.0.<p> Use the
		/// FindSkewAngle method to find skewed pages within a page collection. If a page is a black and white image or if it has a skew angle
		/// greater than the 0.5 default skew angle threshold, you can use the Deskew method to deskew the page.</p></param>
		/// <param name="mode">Specifies the mode in which to deskew the page. The Deskew method rotates a page by the skew angle required to
		/// deskew the page. You can improve the quality of higher-resolution rotation with the ImGearRotationMode.INTERPOLATE mode. If a mode
		/// is not specified, IG uses the ImGearRotationMode.QUALITY mode. One of the following ImGearRotationMode constants:
		/// <blockquote><pre>
		/// <l>
		/// <li> STANDARD traditional fast 90, 180, or 270 degree rotation.</li>
		/// <li> QUALITY high-quality interpolation algorithm that rotates the page by the specified angle. This mode may distort the image if
		/// you rotate the same page multiple times.</li>
		/// <li> COMPOSITE - uses a combination of a fast and a high-quality algorithm.</li>
		/// </list>
		/// </pre></blockquote>
		/// </param>
		/// <param name="backgroundColor">Specifies the background color to use in the rotated image. Specify an ImGearPixel from the
		/// pageToRotate color space to fill the area outside the rotated pageToRotate with the specified color. If the new ImGearPixel channel
		/// depths do not match the current pageToRotatecolor depths, the method scales the specified color to obtain the value that corresponds
		/// to the pageToRotate color depths. If you pass null, the pixel color passed to the rotate mathod has the zero value in each channel.
		/// </param>
		public static void Deskew(ImGearRasterPage page, double angleThresh, ImGearRotationModes mode, ImGearPixel backgroundColor) {
			CheckPage(page);
			if(!Verifier.CanApplyDeskew(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				double theta = SkewDetector.DetectSkewAngle(page.DIB, true);
				// Rotation happens only when |theta| is above the threshold and below 89 degrees.
				// Angles near 90 are left alone. With a threshold of 0.5, 0.3 does nothing and 2.0
				// rotates.
				if((Math.Abs(theta) > angleThresh) && (Math.Abs(theta) < 89.0))
					ImGearProcessing.Rotate(page, theta, mode, backgroundColor);
			}
		}

		/// <summary>
		/// This method encrypts a page with the given password.
		/// </summary>
		/// <param name="page">The raster page to encrypt.</param>
		/// <param name="password">Password to use for the encryption</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: The following exception may be thrown:
		/// <list>
		/// <li> ErrorCodes.INVALID_PARAM if the passed password is null or has zero length, or it contains characters with integer
		/// representations exceeding 255</li>
		/// <li> ErrorCodes.IMAGE_NOT_VALID if the the raster image has an invalid type (cannot apply to a UCDIB or DCDIB); </li>
		/// <li> ErrorCodes.INVALID_TYPE if the specified image has pixel depth different than 8 bits or has two or more channels</li>
		/// </list>
		/// </exception>
		public static void Encrypt(ImGearRasterPage page, string password) {
			CheckPage(page);
			// A null or empty password is rejected before the verifier sees it.
			if(password == null || password.Length <= 0) ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.aA());
			if(!Verifier.CanApplyCrypt(page, password))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				// Encrypt uses ShiftForward and Decrypt uses ShiftBackward with the same password
				// and clip area, so each undoes the other on the same region.
				p1Copy.SetDIB(ShiftFacade.ShiftForward(p1Copy.DIB, password, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method decrypts a page ecnrypted with the given password.
		/// </summary>
		/// <param name="page">The raster page to decrypt.</param>
		/// <param name="password">Password to use for the decryption</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: The following exception may be thrown:
		/// <list>
		/// <li> ErrorCodes.INVALID_PARAM if the passed password is null or has zero length, or it contains characters with integer
		/// representations exceeding 255</li>
		/// <li> ErrorCodes.IMAGE_NOT_VALID if the the raster image has an invalid type (cannot apply to a UCDIB or DCDIB); </li>
		/// <li> ErrorCodes.INVALID_TYPE if the specified image has pixel depth different than 8 bits or has two or more channels</li>
		/// </list>
		/// </exception>
		public static void Decrypt(ImGearRasterPage page, string password) {
			CheckPage(page);
			if(password == null || password.Length <= 0) ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, Resources.ResourceStrings.aA());
			if(!Verifier.CanApplyCrypt(page, password))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ShiftFacade.ShiftBackward(p1Copy.DIB, password, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method applies a convolution filter to an image.
		/// </summary>
		/// <remarks>
		/// Use this method to apply a convolution filter to an image. This method is based on a matrix kernel that is multiplied by the input
		/// image to generate the output. The output pixels resulting from the filtering are the sum of the pixel values in the matrix kernel
		/// all multiplied by the underlying pixel values in the input page, and then divided by the normalization factor you supply. You can
		/// choose an upper and/or lower limit. If an output pixel falls outside the allowed range, then it is clamped to the lower limit or the
		/// upper limit (whichever is closer). Note that the center of this matrix is mapped to the pixel in question. The position of the
		/// center of the matrix is relative to the position of the filter.
		/// </remarks>
		/// <param name="page">The image to filter.</param>
		/// <param name="matrix">The matrix kernel to apply to the input image. This kernel is a two-dimensional array of integers. The first
		/// dimension of the kernel is the rows(Y axis) and the second dimension is column (X axis). Both dimensions of the matrix must be odd.
		/// As a general rule, the larger the kernel the more noticeable the results of the filter, pixel for pixel. The matrix can have a
		/// maximum size of 15 x 15. The kernel size should be small compared to the page size. Matrix size 3x3 for 128x128 image page is
		/// recommended.
		/// </param>
		/// <param name="normalizer">The number that will be used to normalize the kernel. Each kernel entry value is multiplied by the
		/// corresponding input image pixel, the results are summed, then the total is divided by the normalizer. The normalizer is an integer
		/// (which can be any integer except 0).</param>
		/// <param name="resultMode">Indicates how to clamp the summation results. </param>
		/// <param name="addResultToOriginalPixels">If true, adds the summation results back, clamped if necessary, to the original pixels.
		/// If false, does not add the summation results back into the pixel.</param>
		/// <param name="channels">Specifies the range of channels to which the convolution will be applied.  For example, specify all
		/// channels to convolve all channels in the DIB of this raster page. Specify ImGearChannelRange.COLOR to convolve only RGB channels;
		/// ALPHA to convolve the alpha channel. You can specify any other custom combination of channels.</param>
		/// <exception cref= "ImGearOperationFailedException">The following exceptions may be thrown:
		/// <li> ErrorCodes.IMAGE_NOT_VALID if the the raster image has an invalid type (cannot apply to a UCDIB or DCDIB); </li>
		/// <li> ErrorCodes.INVALID_PARAMETER </li>
		/// </exception>
		public static void Convolve(ImGearRasterPage page, int[,] matrix, double normalizer, ImGearConvolutionResults resultMode,
									bool addResultToOriginalPixels, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyConvolve(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.Convolve(p1Copy.DIB, matrix, normalizer, resultMode,
					addResultToOriginalPixels, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method sharpens a given image by applying specified sharpness factor.
		/// </summary>
		/// <remarks>Use this method to increase the sharpness in the details of a page. Due to rounding, increasing sharpness may sometimes
		/// smooth an image even if you set the degree of sharpness to 100, which is the maximum effect for this method. In this case, use
		/// Smooth to perform an unsharp mask operation. For more control over the operation, use Convolve.</remarks>
		/// <param name="page">Specifies a raster page that contains RGB pixels (a page to retouch).</param>
		/// <param name="factor">The method sharpens the values in the RGB color range.</param>
		/// <exception cref="ImGearOperationFailedException">After returning from the method, the specified portion of the page is sharpened.
		/// To determine the extent to which sharpening should be applied to the page, specify the factor parameter, which ranges from 0-100.
		/// </exception>
		public static void Sharpen(ImGearRasterPage page, int factor) {
			CheckPage(page);
			Sharpen(page, factor, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method sharpens a given image by applying specified sharpness factor.
		/// </summary>
		/// <remarks>Use this method to increase the sharpness in the details of a page. Due to rounding, increasing sharpness may sometimes
		/// smooth an image even if you set the degree of sharpness to 100, which is the maximum effect for this method. In this case, use
		/// Smooth to perform an unsharp mask operation. For more control over the operation, use Convolve.</remarks>
		/// <param name="page">Specifies a raster page that contains RGB pixels (a page to retouch).</param>
		/// <param name="factor">The method sharpens the values in the RGB color range.</param>
		/// <param name="channels">Specifies the range of channels to which the sharpening effect will be applied.  For example, specify all
		/// channels to sharpen all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to sharpen only RGB
		/// channels. You can specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">After returning from the method, the specified portion of the page is sharpened.
		/// To determine the extent to which sharpening should be applied to the page, specify the factor parameter, which ranges from 0-100.
		/// </exception>
		public static void Sharpen(ImGearRasterPage page, int factor, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplySharpen(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.SharpenByLevel(p1Copy.DIB, factor, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method reduces the noise within a specified neihgborhood in a given image by taking median pixel of the neighborhood as a
		/// new value of the pixel.
		/// </summary>
		/// <remarks>
		/// Use this method to remove noise from an image. The noise can skew the results of certain scripts or repair operations.
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="neighborhoodWidth">The method finds median value in a rectangle of specified width and height defined by the center
		///  pixel which value is being replaced and the image boundaries. The median value is determined for each color channel of every
		///  pixel and written back. </param>
		/// <param name="neighborhoodHeight">The Height of the rectangle. Specify an odd number.</param>
		/// <exception cref="ImGearOperationFailedException">After returning from the method, the specified portion of the page is filtered.
		/// </exception>
		public static void FilterWithMedian(ImGearRasterPage page, int neighborhoodWidth, int neighborhoodHeight) {
			CheckPage(page);
			FilterWithMedian(page, neighborhoodWidth, neighborhoodHeight, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method reduces the noise within a specified neighborhood in a given image by taking median pixel of the neighborhood as a
		/// new value of the pixel.
		/// </summary>
		/// <remarks>
		/// Use this method to remove noise from an image. The noise can skew the results of certain scripts or repair operations.
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="neighborhoodWidth">The method finds median value in a rectangle of specified width and height defined by the center
		///  pixel which value is being replaced and the image boundaries. The median value is determined for each color channel of every pixel
		///  and written back. </param>
		/// <param name="neighborhoodHeight">Specifies the height for the measurement rectangle. Specify an odd number.</param>
		/// <param name="channels">Specifies the range of channels to which the filtering effect will be applied.  For example, specify all
		/// channels to filter all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to filter only RGB
		/// channels; ALPHA to filter the alpha channel. You can specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">After returning from the method, the specified portion of the page is filtered.
		/// </exception>
		public static void FilterWithMedian(ImGearRasterPage page, int neighborhoodWidth, int neighborhoodHeight, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyFilterWithMedian(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.MedianFilter(p1Copy.DIB, neighborhoodWidth, neighborhoodHeight, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method applies an unsharp mask filter to an image.
		/// </summary>
		/// <remarks>
		/// <p> The filter applied by the methos is based on the 3x3 kernel that is multiplied by the input image to generate the output. The
		/// output pixels resulting from the filtering are the sum of the pixel values in the matrix kernel all multiplied by the underlying
		/// pixel values in the input page, and then divided by the normalization factor you supply. The position of the center of the matrix
		/// is relative to the position of the filter. This matrix is applied to all pixels of an image.
		/// </p>
		/// <p> You can specify the matrix dimensions, whether or not you want normalization and thresholding, and the normalization value for
		/// this operation. You may also specify the degree of threshold, that is the minimum color difference between a source color and its
		/// blurred version that can be sharpened outside of which sharpening does not occur.
		/// </p>
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="radius">Specifies the radius of the blur. Specify a number ranging from 0 to 4. </param>
		/// <param name="amount">Specifies a percentage value by which to multiply delta values. Specify a number that is greater than 0, for
		/// example 300.0.</param>
		/// <param name="threshold">Minimum level of difference required to elapse before these pixels are affected.</param>
		public static void FilterWithUnsharpMask(ImGearRasterPage page, double radius, int amount, int threshold) {
			CheckPage(page);
			FilterWithUnsharpMask(page, radius, amount, threshold, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method applies an unsharp mask filter to an image.
		/// </summary>
		/// <remarks>
		/// <p> The filter applied by the methos is based on the 3x3 kernel that is multiplied by the input image to generate the output. The
		/// output pixels resulting from the filtering are the sum of the pixel values in the matrix kernel all multiplied by the underlying
		/// pixel values in the input page, and then divided by the normalization factor you supply. The position of the center of the matrix
		/// is relative to the position of the filter. This matrix is applied to all pixels of an image.
		/// </p>
		/// <p> You can specify the matrix dimensions, whether or not you want normalization and thresholding, and the normalization value for
		/// this operation. You may also specify the degree of threshold, that is the minimum color difference between a source color and its
		/// blurred version that can be sharpened outside of which sharpening does not occur.
		/// </p>
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="radius">Specifies the radius of the blur. Specify a number ranging from 0 to 4. </param>
		/// <param name="amount">Specifies a percentage value by which to multiply delta values. Specify a number that is greater than 0, for
		/// example 300.0.</param>
		/// <param name="threshold">Minimum level of difference required to elapse before these pixels are affected.</param>
		/// <param name="channels">Specifies the range of channels to which the filtering effect will be applied.  For example, specify all
		/// channels to filter all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to filter only RGB
		/// channels; ALPHA to filter the alpha channel. You can specify any other custom combination of channels.</param>
		public static void FilterWithUnsharpMask(ImGearRasterPage page, double radius, int amount, int threshold, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyFilterWithUnsharpMask(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyGaussianUnsharp(p1Copy.DIB, radius, amount, threshold, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method blurs the specified page image over a limited scope in proportion to the specified factor. This method is similar to
		/// the Despeckle method. The difference is that the Blur method takes the factor (in pixels) into consideration when calculating the
		/// scope for the filter, effectively filtering a larger area; the Despeckle method does not.
		/// </summary>
		/// <remarks>
		/// Like all raster processing calls, this method applies only to most regular DIBs that have between 1 and 16 channels, where each
		/// channel is 3, 8, 16 or 32 bits deep.
		/// </remarks>
		/// <param name="page">The raster page to modify (the page must be regular).</param>
		/// <param name="factor">A factor of blur. Specify a numeric value. You must specify a factor of blur greater than 0 or the entire
		/// operation will fail and no blurring will occur.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if raster image has invalid DIB type. </exception>
		public static void Smooth(ImGearRasterPage page, int factor) {
			CheckPage(page);
			Smooth(page, factor, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method blurs the specified page image over a limited scope in proportion to the specified factor. This method is similar to
		/// the Despeckle method. The difference is that the Blur method takes the factor (in pixels) into consideration when calculating the
		/// scope for the filter, effectively filtering a larger area; the Despeckle method does not.
		/// </summary>
		/// <remarks>
		/// Like all raster processing calls, this method applies only to most regular DIBs that have between 1 and 16 channels, where each
		/// channel is 3, 8, 16 or 32 bits deep.
		/// </remarks>
		/// <param name="page">The raster page to modify (the page must be regular).</param>
		/// <param name="factor">A factor of blur. Specify a numeric value. You must specify a factor of blur greater than 0 or the entire
		/// operation will fail and no blurring will occur.</param>
		/// <param name="channels">Specifies the range of channels to which the filtering effect will be applied.  For example, specify all
		/// channels to filter all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to filter only RGB
		/// channels; ALPHA to filter the alpha channel. You can specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if raster image has invalid DIB type. </exception>
		public static void Smooth(ImGearRasterPage page, int factor, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplySmooth(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.BoxBlur(p1Copy.DIB, factor, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method applies a Gaussian blur to the ROI of each channel in a given image.
		/// </summary>
		/// <remarks> Use the GaussianBlur method to remove detail or fuzz an image. A Gaussian blur is the result of blurring an image by a
		/// Gaussian function. It is a widely used effect, ranging from reducing image noise and variation in detail to being used  as a
		/// pre-processing stage to enhance image structure at different scales.
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="radius">The standard deviation, in pixels, of the Gaussian function to be used. Specify a number that is greater
		///  than 0.0.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if raster image has invalid DIB type
		/// (if you try to apply an effect to an ImGearIrregularDIB image).</exception>
		public static void GaussianBlur(ImGearRasterPage page, double radius) {
			CheckPage(page);
			GaussianBlur(page, radius, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method applies a Gaussian blur to the ROI of each channel in a given image.
		/// </summary>
		/// <remarks> Use the GaussianBlur method to remove detail or fuzz an image. A Gaussian blur is the result of blurring an image by a
		/// Gaussian function. It is a widely used effect, ranging from reducing image noise and variation in detail to being used  as a
		/// pre-processing stage to enhance image structure at different scales.
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="radius">The standard deviation, in pixels, of the Gaussian function to be used. Specify a number that is greater
		/// than 0.0.</param>
		/// <param name="channels">Specifies the range of channels to which the Gaussian blur effect will be applied.  For example, specify all
		/// channels to apply the Gaussian blur to all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR
		/// to filter only RGB channels; ALPHA to filter the alpha channel. You can specify any other custom combination of channels.</param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if raster image has invalid DIB type
		/// (if you try to apply an effect to an ImageGearIrregularDIB image).</exception>
		public static void GaussianBlur(ImGearRasterPage page, double radius, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyFilterWithUnsharpMask(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyGaussianBlur(p1Copy.DIB, radius, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		public static ImGearChannelStatistics[] CalculateStatistics(ImGearRasterPage page) {
			if(!Verifier.CanApplyCalculateStatistics(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// Row 0 is read only to find the sample type. Each row is fetched again inside the
			// loop.
			ImGearArrayRef value = page.DIB.GetRaster(0);
			bool is8bit = false;
			bool is16bit = false;
			bool is32bit = false;
			// Signedness decides how each stored sample is widened, so the same bytes can give
			// different statistics.
			bool signed = page.DIB.Signed;
			// The sample width is taken from row 0 and assumed for every row.
			if(value.Content is byte[]) is8bit = true;
			else if(value.Content is short[]) is16bit = true;
			else if(value.Content is int[]) is32bit = true;
			else ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			byte[] contentByte;
			short[] contentShort;
			int[] contentInt;
			// Without an ROI every pixel counts, and the PointInRegion call is skipped.
			bool rectOutsideROI = (page.ROI == null);
			int x;
			int idx;
			int bandCount = page.DIB.ChannelCount;
			int height = page.DIB.Height;
			int width = page.DIB.Width;
			int v;
			long l, max, min;
			double mean;
			long count;
			ImGearChannelStatistics[] result = new ImGearChannelStatistics[bandCount];
			for(int bnd = 0; bnd < bandCount; bnd++) {
				// If no pixel is counted, Min64 stays at the largest long and Max64 at its
				// starting value.
				min = Int64.MaxValue;
				// For unsigned data max starts at 0, since no sample can be lower. For signed data
				// it starts at the lowest long so negative samples register.
				max = signed ? Int64.MinValue : 0;
				mean = 0;
				count = 0;
				for(int y = 0; y < height; y++) {
					value = page.DIB.GetRaster(y);
					// Samples are interleaved, so channel bnd of pixel x sits at Offset +
					// x*bandCount + bnd.
					idx = value.Offset + bnd;
					if(is8bit) {
						contentByte = value.Content as byte[];
						x = 0;
						while(x < width) {
							if(rectOutsideROI || page.ROI.PointInRegion(x, y)) {
								if(signed) v = (sbyte)contentByte[idx];
								else v = contentByte[idx];
								if(max < v) max = v;
								if(min > v) min = v;
								mean += v;
								count++;
							}
							idx += bandCount;
							x++;
						}
					}
					else if(is16bit) {
						contentShort = value.Content as short[];
						x = 0;
						while(x < width) {
							if(rectOutsideROI || page.ROI.PointInRegion(x, y)) {
								if(signed) v = contentShort[idx];
								else v = (ushort)contentShort[idx];
								if(max < v) max = v;
								if(min > v) min = v;
								mean += v;
								count++;
							}
							idx += bandCount;
							x++;
						}
					}
					else if(is32bit) {
						contentInt = value.Content as int[];
						x = 0;
						while(x < width) {
							if(rectOutsideROI || page.ROI.PointInRegion(x, y)) {
								if(signed) l = contentInt[idx];
								else l = (uint)contentInt[idx];
								if(max < l) max = l;
								if(min > l) min = l;
								mean += l;
								count++;
							}
							idx += bandCount;
							x++;
						}
					}
				}
				result[bnd].Max64 = max;
				result[bnd].Min64 = min;
				// The sum is divided by the number of pixels counted.
				result[bnd].Average = mean / count;
			}
			return result;
		}

		internal static void Demosaic(ImGearRasterPage page, ImGearRectangle region, ImGearCFAColor[,] pattern, int step, ProcessorBase processor) {
			if(!Verifier.CanApplyDemosaic(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			CfaAverager.ApplyCfaBinning(page, region, pattern, step, processor);
		}

		/// <summary>
		/// This method performs mathematical morphology operation called erosion on the given image.
		/// Erosion shrinks image objects by progressively eroding or omitting pixels from the object boundaries. Specifically, any 'black' pixel
		/// of the source image (1 channel image with 0 meaning black and 1 meaning white) is set to 'black' if a specified structuring element
		/// of pixels overlaid on the image has at least one 'black' pixel within the measurement area. This structuring element is represented
		/// by a matrix kernel, called 'matrix' below.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="matrix">The matrix describes a structuring element whose application to the image leads to performing erosion.
		/// Each matrix element's value has meaning of weight. Non-zero values of the matrix are considered as potential new values of the pixel to
		/// erode, so overlaying the source image with the matrix kernel the method, when scanning the source bitmap, determines the minimum value for
		/// each pixel of the bitmap. </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the image case has invalid DIB type
		/// (if you try to apply an effect to an ImageGearIrregularDIB image) or an unexpected error raised.</exception>
		public static void Erode(ImGearRasterPage page, int[,] matrix) {
			CheckPage(page);
			if(!Verifier.CanApplyErode(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.Erode(p1Copy.DIB, matrix, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method performs mathematical morphology operation called dilation on the given image.
		/// Dilation expands image objects by progressively dilating or adding pixels to the object boundaries. Specifically, any 'black' pixel of the
		/// source image (1 channel image with 0 meaning black and 1 meaning white) is set to 'white' if a specified structuring element of pixels
		/// overlaid on the image has at least one 'black' pixel within the measurement area.
		///. A structuring element is represented by a matrix kernel, called 'matrix' below.
		/// </summary>
		/// <remarks>
		///see {@link #Erode(ImGearRasterPage, int[][]) Erode} method for direction of how to construct a structuring element.
		///</remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="matrix">The matrix describes a structuring element whose application to the image leads to performing the
		/// dilation. Each matrix element's value has meaning of weight. Non-zero values of the matrix are considered as potential new values of
		/// the pixel to dilate, so overlaying the source image with the matrix kernel the method, when scanning the source bitmap, determines
		/// the maximum value for each pixel of the  bitmap. </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the image is not a
		/// ImageGearIrregularDIB image) or an unexpected error raised.</exception>
		public static void Dilate(ImGearRasterPage page, int[,] matrix) {
			CheckPage(page);
			if(!Verifier.CanApplyDilate(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.Dilate(p1Copy.DIB, matrix, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method performs mathematical morphology operation called opening on the given image. Opening is the erosion operation followed by the
		/// dilation operation.
		/// Opening or removes small objects from the foreground of the image, placing them in the background. This operation tends to enlarge any
		/// holes that are present in the objects.
		/// </summary>
		/// <remarks>
		///see {@link #Erode(ImGearRasterPage, int[][]) Erode} method for direction of how to construct a structuring element.
		///</remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="matrix">Erode and Dilate methods are used to perform opening. The matrix describes the structuring element used in both,
		/// erosion and dilation. The same structuring element is used for both types of image inversion. Structuring element is an integer matrix
		/// whose each element represents a weight. Non-zero elements of the matrix are considered as potential new values of the pixel to process
		/// (erode or dilate), so overlaying the source image with the matrix kernel the method, when scanning the source bitmap, determines the
		/// minimum or maximum value for a pixel that correspond to an empty matrix element.
		/// </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the image is not a
		/// ImageGearIrregularDIB image) or an unexpected error raised.</exception>
		/// <see cref="Erode(ImGearRasterPage, int[,])"/>
		/// <see cref="Dilate(ImGearRasterPage, int[,])"/>
		public static void Open(ImGearRasterPage page, int[,] matrix) {
			CheckPage(page);
			// Both steps have their own checks. This one rejects the page before the first pass
			// can change it.
			if(!Verifier.CanApplyOpen(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// Erode then dilate. Swapping the order gives Close.
			Erode(page, matrix);
			Dilate(page, matrix);
		}

		/// <summary>
		/// This method performs mathematical morphology operation called closing on the given image. Closing is the dilation operation followed by
		/// the erosion operation.
		/// Closing removes small holes in the objects of an image and connects adjacent objects. This operation enlarges the objects in an image.
		/// </summary>
		/// <remarks>
		///see {@link #Erode(ImGearRasterPage, int[][]) Erode} method for direction of how to construct a structuring element.
		///</remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="matrix">Erode and Dilate methods are used to perform closing. The matrix describes the structuring element used in both,
		/// erosion and dilation. The same structuring element is used for both types of image inversion. Structuring element is an integer matrix
		/// whose each element represents a weight. Non-zero elements of the matrix are considered as potential new values of the pixel to process
		/// (erode or dilate), so overlaying the source image with the matrix kernel the method, when scanning the source bitmap, determines the
		/// minimum or maximum value for a pixel that correspond to an empty matrix element.
		/// </param>
		/// <exception cref="ImGearOperationFailedException">An error occured during the method execution: if the image is not a
		/// ImageGearIrregularDIB image) or an unexpected error raised.</exception>
		/// <see cref="Erode(ImGearRasterPage, int[,])"/>
		/// <see cref="Dilate(ImGearRasterPage, int[,])"/>
		public static void Close(ImGearRasterPage page, int[,] matrix) {
			CheckPage(page);
			if(!Verifier.CanApplyClose(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			// Dilate then erode, the reverse order of Open.
			Dilate(page, matrix);
			Erode(page, matrix);
		}

		/// <summary>
		/// This method enhances the contrast of an image on a local bases. This operation sharpens an image without enhancing noise.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="windowWidth">Specifies the window width. Specify an odd number. Use windows with dimensions of
		/// approximately 5% to 15% of the total image height.</param>
		/// <param name="windowHeight">Specifies the window height.Specify an odd number.</param>
		/// <param name="scaleFactor">Specifies the scale factor. Specify a decimal number close to 1.0.</param>
		/// <param name="minStandardDeviation">Specifies the minimum local standard deviation. Specify a number close
		/// to 0. Use any number in the range from 0 to 100. The larger the minStandardDeviation, the more smoothing is done.</param>
		public static void EnhanceLocal(ImGearRasterPage page, int windowWidth, int windowHeight, double scaleFactor, double minStandardDeviation) {
			CheckPage(page);
			EnhanceLocal(page, windowWidth, windowHeight, scaleFactor, minStandardDeviation, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method enhances the contrast of an image on a local bases. This operation sharpens an image without enhancing noise.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="windowWidth">Specifies the window width. Specify an odd number. Use windows with dimensions of approximately 5% to
		/// 15% of the total image height.</param>
		/// <param name="windowHeight">Specifies the window height.Specify an odd number.</param>
		/// <param name="scaleFactor">Specifies the scale factor. Specify a decimal number close to 1.0.</param>
		/// <param name="minStandardDeviation">Specifies the minimum local standard deviation. Specify a number close
		/// to 0. Use any number in the range from 0 to 100. The larger the minStandardDeviation, the more smoothing is done.</param>
		/// <param name="channels">Specifies the range of channels to which the local contrast adjustment will be applied.  For example,
		/// specify all channels to adjust all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to
		/// adjust only RGB channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels.</param>
		private static void EnhanceLocal(ImGearRasterPage page, int windowWidth, int windowHeight, double scaleFactor, double minStandardDeviation,
										 ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyEnhanceLocal(page))
				ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8BIT_GRAYSCALE_1CHANNEL);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyAdaptiveFilter(p1Copy.DIB, windowWidth, windowHeight, scaleFactor, minStandardDeviation,
					channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method adds a linear tilt to an image, that is is a flux with a constant gradient in two orthogonal directions. A linear tilt
		/// is often used master flat fielding which is a minimalistic illumination correction technique.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="slopeX">Specifies the slope of the tilt (linear gradient) in the x direction. The higher the number, the sharper is
		/// the slope.</param>
		/// <param name="slopeY">Specifies the slope of the tilt (linear gradient) in the y direction. The higher the number, the sharper
		/// is the slope.</param>
		public static void AddTilt(ImGearRasterPage page, double slopeX, double slopeY) {
			CheckPage(page);
			AddTilt(page, slopeX, slopeY, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method adds a linear tilt to an image, that is is a flux with a constant gradient in two orthogonal directions. A linear tilt
		/// is often used master flat fielding which is a minimalistic illumination correction technique.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="slopeX">Specifies the slope of the tilt (linear gradient) in the x direction. The higher the number, the sharper is
		/// the slope.</param>
		/// <param name="slopeY">Specifies the slope of the tilt (linear gradient) in the y direction. The higher the number, the sharper
		/// is the slope.</param>
		/// <param name="channels">Specifies the range of channels to which the tilt adding effect will be applied.  For example, specify all
		/// channels to add tilt to all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to add tilt to only
		/// RGB channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels.</param>
		private static void AddTilt(ImGearRasterPage page, double slopeX, double slopeY, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyAddTilt(page))
				ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyEdgeEnhance(p1Copy.DIB, slopeX, slopeY, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method removes tilt from image.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="removeMean">The method performs background subtraction. If true, the tilt mean is removed. This ensures that the
		/// brightness of the image after removing the tilt is the same as the brightness of the image before tilt was removed. If false,
		/// the tilt mean is not removed.</param>
		public static void RemoveTilt(ImGearRasterPage page, bool removeMean) {
			CheckPage(page);
			RemoveTilt(page, removeMean, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method removes tilt from image.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="removeMean">The method performs background subtraction. If true, the tilt mean is removed. This ensures that the
		/// brightness of the image after removing the tilt is the same as the brightness of the image before tilt was removed. If false, the
		/// tilt mean is not removed.</param>
		/// <param name="channels">Specifies the range of channels to which the tilt removing effect will be applied.  For example,
		/// specify all channels to remove tilt from all channels in the DIB of this raster page. Specify
		/// ImageGear.Core.ImGearChannelRange.COLOR to remove tilt from only RGB channels; ALPHA to change the alpha channel. You can specify
		/// any other custom combination of channels.</param>
		private static void RemoveTilt(ImGearRasterPage page, bool removeMean, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyRemoveTilt(page))
				ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyDirectionalFilter(p1Copy.DIB, removeMean, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// This method searches an image for any tilt it contains and returns the X and Y tilt and the piston tilt values.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="slopeX">Slope of the tilt (linear gradient) in the x direction.</param>
		/// <param name="slopeY">Slope of the tilt (linear gradient) in the y direction.</param>
		/// <param name="piston">Zero tilt.</param>
		public static void FindTilt(ImGearRasterPage page, out double slopeX, out double slopeY, out double piston) {
			CheckPage(page);
			FindTilt(page, out slopeX, out slopeY, out piston, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method searches an image for any tilt it contains and returns the X and Y tilt and the piston tilt values.
		/// </summary>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="slopeX">Slope of the tilt (linear gradient) in the x direction.</param>
		/// <param name="slopeY">Slope of the tilt (linear gradient) in the y direction.</param>
		/// <param name="piston">Zero tilt.</param>
		/// <param name="channels">Specifies the range of channels in which the tilt will be looked for.  For example, specify all channels to
		/// look for tilt in all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to look for tilt in only
		/// RGB channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels.</param>
		private static void FindTilt(ImGearRasterPage page, out double slopeX, out double slopeY, out double piston, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyFindTilt(page))
				ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8_16_32BIT_GRAYSCALE_1CHANNEL);
			ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
			ImGearRasterPage p1Copy = page;

			if(page.ROI != null) {
				if(page.ROI is ImGearROIMask) {
					p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
					// When the mask crop fails, all three outputs are set to zero so the out
					// parameters are always assigned.
					if(p1Copy == null) {
						slopeX = slopeY = piston = 0.0;
						return;
					}
				}
				else
					clipArea = page.ROI.BoundRectangle;
			}

			ImageFilters.ComputeStatistics(p1Copy.DIB, out slopeX, out slopeY, out piston, channels.Start, channels.Count, clipArea);
		}

		/// <summary>
		/// This method performs geometry driven despeckling on an image which is the process of detecting noise (speckles) in objects of
		/// different colors and observed brightness levels and removing the detected noise.
		/// </summary>
		/// <remarks>
		/// Values at the successive iterations change from black to white and vice versa. Therefore 'black' and 'white' are accounted as belonging
		/// to the same color, ad the number of iterations as applicable to an image with relatively high noise is expected to be odd
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="iterations">Since improvement of the quality of an image with relatively high noise may require more than one call
		/// of the method, 'iterations' specifies number of the method calls.</param>
		public static void GeomDespeckle(ImGearRasterPage page, int iterations) {
			CheckPage(page);
			GeomDespeckle(page, iterations, new ImGearChannelRange(page.DIB.ColorSpace, ImGearChannelGroups.COLOR));
		}

		/// <summary>
		/// This method performs geometry driven despeckling on an image which is the process of detecting noise (speckles) in objects of
		/// different colors and observed brightness levels and removing the detected noise.
		/// </summary>
		/// <remarks>
		/// Values at the successive iterations change from black to white and vice versa. Therefore 'black' and 'white' are accounted as belonging
		/// to the same color, ad the number of iterations as applicable to an image with relatively high noise is expected to be odd
		/// </remarks>
		/// <param name="page">ImGearRasterPage object, representing the image.</param>
		/// <param name="iterations">Since improvement of the quality of an image with relatively high noise may require more than one call of
		/// the method, 'iterations' specifies number of the method calls.</param>
		/// <param name="channels">Specifies the range of channels to which the despeckling effect will be applied.  For example, specify all
		/// channels to despeckle all channels in the DIB of this raster page. Specify ImageGear.Core.ImGearChannelRange.COLOR to despeckle
		/// only RGB channels; ALPHA to change the alpha channel. You can specify any other custom combination of channels.</param>
		private static void GeomDespeckle(ImGearRasterPage page, int iterations, ImGearChannelRange channels) {
			CheckPage(page);
			if(!Verifier.CanApplyGeomDespeckle(page))
				ImGearException.ThrowError(ImGearErrorCodes.REQUIRE_8BIT_GRAYSCALE_1CHANNEL);
			else {
				ImGearRectangle clipArea = ImGearRectangle.OriginRectangle;
				ImGearRasterPage p1Copy = page;

				if(page.ROI != null) {
					if(page.ROI is ImGearROIMask) {
						p1Copy = page.DuplicateRect(page.ROI.BoundRectangle);
						if(p1Copy == null) return;
					}
					else
						clipArea = page.ROI.BoundRectangle;
				}

				p1Copy.SetDIB(ImageFilters.ApplyRankFilter(p1Copy.DIB, iterations, channels.Start, channels.Count, clipArea));
				if(p1Copy != page) page.A(p1Copy);
			}
		}

		/// <summary>
		/// Tabulates the histogram of the specified channels of a raster page. Only the pixels inside the page's ROI are counted, if the
		/// page has one.
		/// </summary>
		public static void TabulateHistogram(ImGearRasterPage page, int[,] histogram, ImGearChannelRange channels) {
			if(!Verifier.CanApplyTabulateHistogram(page))
				ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
			byte[] v8;
			short[] v16;
			int numc = page.DIB.ChannelCount;
			int i, j;
			// Only the first channels.Count rows are cleared, and channel ch is counted into row
			// ch - channels.Start.
			for(i = 0; i < channels.Count; i++)
				for(j = 0; j < histogram.GetLength(1); j++) histogram[i, j] = 0;
			for(i = 0; i < page.DIB.Height; i++) {
				if(page.DIB is AlignedDib) {
					ImGearArrayRef raster = page.DIB.GetRaster(i);
					if(raster.Content is byte[]) {
						v8 = raster.Content as byte[];
						for(j = 0; j < page.DIB.Width; j++) {
							// With an ROI, only pixels inside it are counted.
							if((page.ROI != null && page.ROI.PointInRegion(j, i)) || page.ROI == null) {
								for(int k, ch = channels.Start; ch < channels.Start + channels.Count;
								  ch++) {
									// Bins are indexed by the raw sample, so the second dimension
									// must cover the full value range: 256 for 8-bit data, 65536
									// for 16-bit data.
									k = v8[raster.Offset + j * numc + ch];
									histogram[ch - channels.Start, k]++;
								}
							}
						}
					}
					else if(raster.Content is short[]) {
						v16 = raster.Content as short[];
						for(j = 0; j < page.DIB.Width; j++) {
							if((page.ROI != null && page.ROI.PointInRegion(j, i)) || page.ROI == null) {
								for(int k, ch = channels.Start; ch < channels.Start + channels.Count;
								  ch++) {
									// 16-bit samples are read as unsigned for indexing.
									k = (ushort)v16[raster.Offset + j * numc + ch];
									histogram[ch - channels.Start, k]++;
								}
							}
						}
					}
				}
				else {
					int[] v = (page.DIB.GetRaster(i).Content as int[]);
					if(v != null) {
						// A non-aligned row is read as run boundaries. Counting starts in bin 1
						// from index 1 of the row, and the bin flips between 1 and 0 at each
						// boundary. Only histogram row 0 is used.
						int count = 1, sel = 1;
						if(page.ROI != null) {
							for(j = 0; j < page.DIB.Width; j++)
								if(page.ROI.PointInRegion(j, i)) {
									// Inside an ROI the bin flips once x reaches the next
									// boundary, so each pixel falls in the bin of its run.
									if(j >= v[count]) {
										sel = 1 - sel;
										count++;
									}
									histogram[0, sel]++;
								}
						}
						else {
							// Without an ROI, each run adds its length, v[count] minus the
							// previous boundary, to the current bin. The last three entries of the
							// row are not read as boundaries.
							int end = v.Length - 3, startPrev = 0;
							while(count <= end) {
								histogram[0, sel] += (v[count] - startPrev);
								startPrev = v[count];
								count++;
								sel = 1 - sel;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Created once when the class is first used and shared by all calls.
		/// </summary>
		private static ImGearRasterProcessingVerifier verifier = new ImGearRasterProcessingVerifier();

		/// <summary>
		/// The image rectangle of the page drawn into the draw rectangle, as a 24-bit bitmap of the clip rectangle
		/// (the thumbnails of the WinForms controls, 060): the page display's renderer with the page's display LUT;
		/// bilinear interpolation blends, the others take the nearest pixel; device pixels outside the draw rectangle
		/// take the background colour. The resolution is the device's (its callers pass Graphics.DpiX and DpiY), in dots per
		/// inch. Null when the rectangles are empty.
		/// </summary>
		internal static System.Drawing.Bitmap ExportUntracked(ImGearRasterPage page, ImGearRectangle imageRect, ImGearRectangle drawRect,
			ImGearRectangle clipRect, ImGearInterpolationOptions interpolation, ImGearRGBQuad background, int resolutionX, int resolutionY) {
			ImageGear.Display.ImageRenderer.RenderState state = ImageGear.Display.ImageRenderer.CreateState();
			ImageGear.Display.ImageScaleMode scaleMode = interpolation != null && interpolation.interpolationType == ImGearInterpolations.BILINEAR
				? ImageGear.Display.ImageScaleMode.Bilinear : ImageGear.Display.ImageScaleMode.NearestNeighbor;
			state.BuildImage(page.DIB, imageRect, drawRect, clipRect, interpolation, scaleMode, resolutionX, resolutionY);
			System.Drawing.Bitmap bitmap = ImageGear.Display.ImageRenderer.CreateBitmap(state, page.DisplaySummaryLUT, null, background, null, null);
			if (bitmap != null && resolutionX > 0 && resolutionY > 0) {
				bitmap.SetResolution(resolutionX, resolutionY);
			}
			return bitmap;
		}

		/// <summary>
		/// The whole page as a 24-bit bitmap of its own size, pixel for pixel, with the given resolution (the page
		/// thumbnails of the OCR documents list, 017).
		/// </summary>
		public static System.Drawing.Bitmap Export(ImGearRasterPage page, int resolutionX, int resolutionY) {
			ImGearRectangle rect = new ImGearRectangle(page.DIB.Width, page.DIB.Height);
			return ExportUntracked(page, rect, rect, rect, null, new ImGearRGBQuad(0, 0, 0), resolutionX, resolutionY);
		}
	}
}

/*
 * Public entry point for frequency-domain work on pages and complex objects. Each processing
 * method in the static facade first checks that FFTW is initialized, then asks the shared verifier
 * whether the input is supported. A failed check goes to ImGearException.ThrowError before the
 * work is delegated. The work itself runs in a filter class, FourierTransform,
 * TrigonometricTransforms or the convolution routine. Page filters and restorations need 8-bit
 * single-channel gray, while transforms from images and convolution also allow 16 and 32 bits.
 */
using A;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace ImageGear.FreqIP
{
	/// <summary>
	/// Holds no fields; the facade keeps one instance and exposes it through Verifier, so callers
	/// can test an input before calling the operation.
	/// </summary>
	public sealed class ImGearFrequencyProcessingVerifier
	{
		/// <summary>
		/// The internal constructor means code outside the assembly reaches the verifier only
		/// through ImGearFrequencyProcessing.Verifier.
		/// </summary>
		internal ImGearFrequencyProcessingVerifier()
		{
		}

		/// <summary>
		/// The null check comes first, so DIB is read only on a non-null page.
		/// </summary>
		internal bool IsValidPage(ImGearRasterPage page)
		{
			return page != null && !page.DIB.IsEmpty();
		}

		/// <summary>
		/// Filtering and restoration accept only gray with one channel and 8 bits; a 16-bit gray
		/// page fails here even though it passes IsSupportedForTransform.
		/// </summary>
		private bool IsSupportedForFiltering(ImGearRasterPage page)
		{
			if (!IsValidPage(page))
			{
				return false;
			}

			ImGearColorSpace ImGearColorSpace = page.DIB.ColorSpace;
			int ChannelCount = page.DIB.ChannelCount;
			int BitDepth = page.DIB.BitDepth;
			if (ImGearColorSpace.Value != ImGearColorSpaceIDs.BASE_IG_CO_SPACE_GRAY || ChannelCount != 1 || BitDepth != 8)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Transforms from images and convolution accept gray with one channel and 8, 16 or 32
		/// bits.
		/// </summary>
		private bool IsSupportedForTransform(ImGearRasterPage page)
		{
			if (!IsValidPage(page))
			{
				return false;
			}

			ImGearColorSpace ImGearColorSpace = page.DIB.ColorSpace;
			int ChannelCount = page.DIB.ChannelCount;
			int BitDepth = page.DIB.BitDepth;
			if (ImGearColorSpace.Value != ImGearColorSpaceIDs.BASE_IG_CO_SPACE_GRAY || ChannelCount != 1 || (BitDepth != 8 && BitDepth != 16 && BitDepth != 32))
			{
				return false;
			}
			return true;
		}

		public bool CanApplyLowPassFilter(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}

		public bool CanApplyHighPassFilter(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}

		public bool CanApplyBandPassFilter(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}

		public bool CanApplyBandStopFilter(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}

		public bool CanApplyConvolve(ImGearRasterPage page)
		{
			return IsSupportedForTransform(page);
		}

		/// <summary>
		/// Complex-object inputs are judged only by their own IsValid result; no page rules apply.
		/// </summary>
		public bool CanApplyForwardFFT(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		/// <summary>
		/// The as-cast yields null for a page that is not a raster page, which IsValidPage then
		/// rejects.
		/// </summary>
		public bool CanApplyForwardFFTFromImage(ImGearPage page)
		{
			return IsSupportedForTransform(page as ImGearRasterPage);
		}

		public bool CanApplyInverseFFT(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyInverseFFTToImage(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyForwardDCT(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyForwardDCTFromImage(ImGearPage page)
		{
			return IsSupportedForTransform(page as ImGearRasterPage);
		}

		public bool CanApplyInverseDCT(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyInverseDCTToImage(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyForwardDST(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyForwardDSTFromImage(ImGearPage page)
		{
			return IsSupportedForTransform(page as ImGearRasterPage);
		}

		public bool CanApplyInverseDST(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		public bool CanApplyInverseDSTToImage(ImGearComplexObject value)
		{
			return value.IsValid();
		}

		/// <summary>
		/// Restoration shares the filtering rule.
		/// </summary>
		public bool CanApplyWienerRestore(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}

		public bool CanApplyInverseRestore(ImGearRasterPage page)
		{
			return IsSupportedForFiltering(page);
		}
	}

	/// <summary>
	/// The private constructor keeps the facade from being instantiated; all members are static.
	/// </summary>
	public sealed class ImGearFrequencyProcessing
	{
		private ImGearFrequencyProcessing()
		{
		}

		/// <summary>
		/// One shared verifier, created with the class and returned by Verifier.
		/// </summary>
		private static ImGearFrequencyProcessingVerifier verifier = new ImGearFrequencyProcessingVerifier();

		/// <summary>
		/// Serialises Convolve calls across threads; no other method here takes this lock.
		/// </summary>
		private static readonly object syncRoot = new object();

		public static ImGearFrequencyProcessingVerifier Verifier
		{
			get { return verifier; }
		}

		/// <summary>
		/// Reflects FourierTransform's initialized state, which every processing method below
		/// checks first, including the DCT and DST methods.
		/// </summary>
		public static bool IsFFTWInitialized
		{
			get { return FourierTransform.IsInitialized; }
		}

		public static bool InitializeFFTW()
		{
			return InitializeFFTW("");
		}

		/// <summary>
		/// Returns FourierTransform.Initialize's result; until it succeeds, processing methods
		/// report FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED.
		/// </summary>
		public static bool InitializeFFTW(string libraryPath)
		{
			return FourierTransform.Initialize(libraryPath);
		}

		/// <summary>
		/// Validation is split: the FFTW and page checks happen here, and the filter constructor
		/// checks cutoff, order and ripple. Ripple is checked even for brands that do not use it.
		/// Apply then edits the page's rasters in place.
		/// </summary>
		public static void LowPassFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double cutoffFrequency, int filterOrder, double rippleFactor)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyLowPassFilter(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			LowPassFrequencyFilter filter = new LowPassFrequencyFilter(page, filterBrand, cutoffFrequency, filterOrder, rippleFactor);
			filter.Apply();
		}

		/// <summary>
		/// Same sequence as LowPassFilter; the single cutoff becomes both bounds of
		/// HighPassFrequencyFilter.
		/// </summary>
		public static void HighPassFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double cutoffFrequency, int filterOrder, double rippleFactor)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyHighPassFilter(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			HighPassFrequencyFilter filter = new HighPassFrequencyFilter(page, filterBrand, cutoffFrequency, filterOrder, rippleFactor);
			filter.Apply();
		}

		/// <summary>
		/// Both cutoffs go to BandPassFilter after the same prechecks as the single-cutoff filters.
		/// </summary>
		public static void BandPassFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double lowerCutoffFrequency, double higherCutoffFrequency, int filterOrder, double rippleFactor)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyBandPassFilter(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			BandPassFilter filter = new BandPassFilter(page, filterBrand, lowerCutoffFrequency, higherCutoffFrequency, filterOrder, rippleFactor);
			filter.Apply();
		}

		/// <summary>
		/// Mirrors BandPassFilter, using BandStopFilter.
		/// </summary>
		public static void BandStopFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double lowerCutoffFrequency, double higherCutoffFrequency, int filterOrder, double rippleFactor)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyBandStopFilter(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			BandStopFilter filter = new BandStopFilter(page, filterBrand, lowerCutoffFrequency, higherCutoffFrequency, filterOrder, rippleFactor);
			filter.Apply();
		}

		/// <summary>
		/// Uses the wider transform rule (8-, 16- or 32-bit gray) and reports its own
		/// FOR_CONVOLVING code. The work runs under syncRoot, so concurrent Convolve calls run one
		/// at a time.
		/// </summary>
		public static void Convolve(ImGearRasterPage page, int[] matrix, int matrixWidth, int matrixHeight, double normalizer, bool addResultToOriginalPixels)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyConvolve(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_CONVOLVING);
			}

			lock (syncRoot)
			{
				ImageGear.Processing.Internal.ConvolutionFilter.Apply(page, matrix, matrixWidth, matrixHeight, normalizer, addResultToOriginalPixels);
			}
		}

		/// <summary>
		/// scalingMethod and useCenteredTransform pass straight through, and the object
		/// FourierTransform.Transform produces is returned.
		/// </summary>
		public static ImGearComplexObject ForwardFFT(ImGearComplexObject value, ImGearFFTScalingMethods scalingMethod, bool useCenteredTransform)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardFFT(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return FourierTransform.Transform(value, TransformDirection.Forward, scalingMethod, useCenteredTransform);
		}

		/// <summary>
		/// The page is wrapped in a new ImGearComplexObject, with null as the second argument,
		/// before the forward transform. An unsupported page is reported with the FOR_CONVOLVING
		/// code, as in the other FromImage methods.
		/// </summary>
		public static ImGearComplexObject ForwardFFTFromImage(ImGearPage page, ImGearFFTScalingMethods scalingMethod, bool useCenteredTransform)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardFFTFromImage(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_CONVOLVING);
			}

			return FourierTransform.Transform(new ImGearComplexObject(page, null), TransformDirection.Forward, scalingMethod, useCenteredTransform);
		}

		public static ImGearComplexObject InverseFFT(ImGearComplexObject value, ImGearFFTScalingMethods scalingMethod, bool useCenteredTransform)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseFFT(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return FourierTransform.Transform(value, TransformDirection.Inverse, scalingMethod, useCenteredTransform);
		}

		/// <summary>
		/// Builds the page from the real part of the inverse result; the minimum and maximum that
		/// ToImage reports are discarded.
		/// </summary>
		public static ImGearPage InverseFFTToImage(ImGearComplexObject value, ImGearFFTScalingMethods scalingMethod, bool useCenteredTransform)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseFFTToImage(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			double minimum;
			double maximum;
			return FourierTransform.Transform(value, TransformDirection.Inverse, scalingMethod, useCenteredTransform).ToImage(ImGearCoObjConvType.REAL, out minimum, out maximum);
		}

		/// <summary>
		/// DCT and DST go through TrigonometricTransforms, which takes no scaling or centring
		/// options, yet they still require FFTW to be initialized.
		/// </summary>
		public static ImGearComplexObject ForwardDCT(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardDCT(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return TrigonometricTransforms.CosineTransform(value, TransformDirection.Forward);
		}

		public static ImGearComplexObject ForwardDCTFromImage(ImGearPage page)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardDCTFromImage(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_CONVOLVING);
			}

			return TrigonometricTransforms.CosineTransform(new ImGearComplexObject(page, null), TransformDirection.Forward);
		}

		public static ImGearComplexObject InverseDCT(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseDCT(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return TrigonometricTransforms.CosineTransform(value, TransformDirection.Inverse);
		}

		public static ImGearPage InverseDCTToImage(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseDCTToImage(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			// Uses the real part through the ToImage overload that has no range outputs.
			return TrigonometricTransforms.CosineTransform(value, TransformDirection.Inverse).ToImage(ImGearCoObjConvType.REAL);
		}

		public static ImGearComplexObject ForwardDST(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardDST(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return TrigonometricTransforms.SineTransform(value, TransformDirection.Forward);
		}

		public static ImGearComplexObject ForwardDSTFromImage(ImGearPage page)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyForwardDSTFromImage(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_CONVOLVING);
			}

			return TrigonometricTransforms.SineTransform(new ImGearComplexObject(page, null), TransformDirection.Forward);
		}

		public static ImGearComplexObject InverseDST(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseDST(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return TrigonometricTransforms.SineTransform(value, TransformDirection.Inverse);
		}

		public static ImGearPage InverseDSTToImage(ImGearComplexObject value)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseDSTToImage(value))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_BROKEN_COMPLEX_OBJECT);
			}

			return TrigonometricTransforms.SineTransform(value, TransformDirection.Inverse).ToImage(ImGearCoObjConvType.REAL);
		}

		/// <summary>
		/// The vector and its length go to WienerRestorationFilter, whose constructor rejects a
		/// negative constant. Its Apply clamps an oversized length to the page buffer and rewrites
		/// the page in place.
		/// </summary>
		public static void WienerRestore(ImGearRasterPage page, double[] spreadFunctionVector, int spreadFunctionVectorSize, double wienerConstant)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyWienerRestore(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			WienerRestorationFilter filter = new WienerRestorationFilter(page, spreadFunctionVector, spreadFunctionVectorSize, wienerConstant);
			filter.Apply();
		}

		/// <summary>
		/// Same flow as WienerRestore, using InverseRestorationFilter, whose constructor rejects a
		/// negative threshold.
		/// </summary>
		public static void InverseRestore(ImGearRasterPage page, double[] spreadFunctionVector, int spreadFunctionVectorSize, double threshold)
		{
			if (!IsFFTWInitialized)
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_FFTW_LIBRARY_IS_NOT_INITIALIZED);
			}
			if (!Verifier.CanApplyInverseRestore(page))
			{
				ImGearException.ThrowError(ImGearErrorCodes.FREQIP_UNSUPPORTED_PAGE_TYPE_FOR_FILTERING);
			}

			InverseRestorationFilter filter = new InverseRestorationFilter(page, spreadFunctionVector, spreadFunctionVectorSize, threshold);
			filter.Apply();
		}

	}
}

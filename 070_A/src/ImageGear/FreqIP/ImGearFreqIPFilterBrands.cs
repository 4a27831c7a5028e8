namespace ImageGear.FreqIP
{
	/// <summary>
	/// Define the brands of frequency filters.
	/// </summary>
	public enum ImGearFreqIPFilterBrands
	{
		/// <summary>
		/// Hard cutoff; the amplitude is 1 or 0, with no middle range.
		/// </summary>
		IDEAL,
		/// <summary>
		/// In this case, the filter will have a middle range of amplitude.
		/// </summary>
		BUTTERWORTH,
		/// <summary>
		/// Strict lowpass or highpass filter. 
		/// </summary>
		GAUSSIAN,
		/// <summary>
		/// Do not use this method for highpass filtering, as it is designed for
		/// lowpass filtering. If you use CHEBYSHEV_I for high pass filtering,
		/// there will be artifact around image.
		/// </summary>
		CHEBYSHEV_I,
		/// <summary>
		/// Chebyshev type II filter; the CHEBYSHEV_I note on highpass use does not cover this
		/// member.
		/// </summary>
		CHEBYSHEV_II
	}
}

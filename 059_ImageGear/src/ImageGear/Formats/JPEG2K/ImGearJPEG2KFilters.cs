using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Wavelet transformation filters.
	/// </summary>
	public enum ImGearJPEG2KFilters
	{

		/// <summary>
		/// Auto-detects the filter to use, based on the compression method
		/// specified.
		/// </summary>
		AUTO = -1,

		/// <summary>
		/// Uses the reversible 5/3 filter.  This filter is required for
		/// lossless compression.
		/// </summary>
		REVERSIBLE,

		/// <summary>
		/// Uses the irreversible 9/7 filter.  This filter is required for
		/// lossy compression.
		/// </summary>
		IRREVERSIBLE,
	}

}

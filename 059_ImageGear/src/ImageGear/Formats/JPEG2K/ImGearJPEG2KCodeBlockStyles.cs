using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// A set of JPEG 2000 code-block styles.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
	public enum ImGearJPEG2KCodeBlockStyles
	{

		/// <summary>
		/// Turn off all code-block styles.
		/// </summary>
		ALL_OFF = 0,

		/// <summary>
		/// Turn on bypass mode in bit-stream coding.
		/// </summary>
		BYPASS = 1,

		/// <summary>
		/// Turn on code-block contexts reset at the end of each coding pass.
		/// </summary>
		RESET = 2,

		/// <summary>
		/// Turn on code-block termination at the end of each coding pass.
		/// </summary>
		RESTART = 4,

		/// <summary>
		/// Turn on causal code-block mode.
		/// </summary>
		CAUSAL = 8,

		/// <summary>
		/// Turn on embedded termination for codeword segments.
		/// </summary>
		ERTERM = 16,

		/// <summary>
		/// Turn on segmentation symbols in each code-block.
		/// </summary>
		SEGMARK = 32,
	}

}

using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Enables or disables specific CPU optimizations.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification="It's expected, it matches the style so far.")]
	public enum ImGearJPEG2KCpuOptimizationMode
	{

		/// <summary>
		/// Enables every possible CPU optimization.
		/// </summary>
		EnableAll,

		/// <summary>
		/// Disables all CPU optimizations.
		/// </summary>
		DisableAll,

		/// <summary>
		/// Disables MMX optimizations.
		/// </summary>
		DisableMmx,

		/// <summary>
		/// Disables Pentium II optimizations.
		/// </summary>
		DisablePentium2,

		/// <summary>
		/// Disables Pentium III optimizations.
		/// </summary>
		DisablePentium3,

		/// <summary>
		/// Disables Pentium IV optimizations.
		/// </summary>
		DisablePentium4,
	}

}

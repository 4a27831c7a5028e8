using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Data compression methods.
	/// </summary>
	public enum ImGearJPEG2KCompressions
	{

		/// <summary>
		/// Deliver compression that is destructive but achieves a
		/// substantially smaller space.
		/// </summary>
		LOSSY,

		/// <summary>
		/// Deliver compression that is non-destructive but achieves a
		/// smaller file size that the original.
		/// </summary>
		LOSSLESS,
	}

}

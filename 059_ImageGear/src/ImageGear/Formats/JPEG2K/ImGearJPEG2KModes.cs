using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Auxiliary behavior modes.
	/// </summary>
	public enum ImGearJPEG2KModes
	{

		/// <summary>
		/// Enables fast arithmetic coding.
		/// </summary>
		FAST,

		/// <summary>
		/// Enables segmentation symbols in each code-block, and lazy coding vs
		/// binary decisions.
		/// </summary>
		FUSSY,

		/// <summary>
		/// Enables resilient and predictable termination.
		/// </summary>
		RESILIENT,
	}

}

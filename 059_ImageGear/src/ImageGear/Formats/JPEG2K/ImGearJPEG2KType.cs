using ImageGear.Core;

namespace ImageGear.Formats.JPEG2K
{
	/// <summary>
	/// Kinds of JPEG 2000 output.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification="It's expected, it matches the style so far.")]
	public enum ImGearJPEG2KType
	{

		/// <summary>
		/// A raw JPEG 2000 codestream.
		/// </summary>
		CODESTREAM,

		/// <summary>
		/// A JPEG 2000 codestream wrapped in the file format.
		/// </summary>
		FILE_FORMAT,
	}

}

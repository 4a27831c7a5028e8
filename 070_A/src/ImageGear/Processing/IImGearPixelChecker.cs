using ImageGear.Core;

namespace ImageGear.Processing
{
	/// <summary>
	/// This interface describes a pixel checker, is used for ImGearImageUtils.IsEmpty.
	/// </summary>
	public interface IImGearPixelChecker
	{
		/// <summary>
		/// Checks if the specified pixel is empty.
		/// </summary>
		/// <param name="pixel">A pixel to be checked.</param>
		/// <returns>If pixel is fulfils to the conditions, it returns true.</returns>
		bool CheckPixel(ImGearPixel pixel);
	}
}

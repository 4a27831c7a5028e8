using ImageGear.Core;
using ImageGear.Processing.Internal;

namespace ImageGear.Processing.ImageClean {
	/// <summary>
	/// Every check here applies the same rule, so any page that passes one check passes all of
	/// them.
	/// </summary>
	public sealed class ImGearICVerifier {

    /// <summary>
    /// Internal constructor, so callers reach the single shared instance through ImGearIC.Verifier.
    /// </summary>
    internal ImGearICVerifier() { }

    /// <summary>
    /// Returns false rather than throwing on null, on non-raster pages and on pages whose DIB is
    /// not a BWImage, so callers can test a page before processing it.
    /// </summary>
    private bool IsImageCleanPage(ImGearPage page) {
      if (page != null) {
        // The null check on DIB keeps the type test from running on a raster page that has no
        // image data.
        return page is ImGearRasterPage && page.DIB != null && page.DIB is BWImage;
      }
      return false;
    }

    /// <summary>
    /// Verifies if CheckForNoise can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if CheckForNoise can be applied, otherwise false</returns>
    public bool CanApplyCheckForNoise(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if CleanBorders can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if CleanBorders can be applied, otherwise false</returns>
    public bool CanApplyCleanBorders(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if InvertWhiteText can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if InvertWhiteText can be applied, otherwise false</returns>
    public bool CanApplyInvertWhiteText(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if AutoOrient can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if AutoOrient can be applied, otherwise false</returns>
    public bool CanApplyAutoOrient(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if InvertBlackImage can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if InvertBlackImage can be applied, otherwise false</returns>
    public bool CanApplyInvertBlackImage(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if AutoCrop can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if AutoCrop can be applied, otherwise false</returns>
    public bool CanApplyAutoCrop(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if RemovePunchHoles can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if RemovePunchHoles can be applied, otherwise false</returns>
    public bool CanApplyRemovePunchHoles(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if RemoveDotLines can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if RemoveDotLines can be applied, otherwise false</returns>
    public bool CanApplyRemoveDotLines(ImGearPage page) {
      return IsImageCleanPage(page);
    }

    /// <summary>
    /// Verifies if RemoveLines can be applied.
    /// </summary>
    /// <param name="page">ImGearRasterPage object containing image data</param>
    /// <returns>true if RemoveLines can be applied, otherwise false</returns>
    public bool CanApplyRemoveLines(ImGearPage page) {
      return IsImageCleanPage(page);
    }

  }
}

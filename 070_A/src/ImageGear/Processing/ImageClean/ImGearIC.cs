namespace ImageGear.Processing.ImageClean {
	using ImageGear.Core;
	using ImageGear.Processing.Internal;

  /// <summary>
  /// Main Image Clean class.
  /// </summary>
  public sealed class ImGearIC {

    // If instantiated, only this class can do it.
    private ImGearIC() { }

    /// <summary>
    /// Image Clean verifier.
    /// </summary>
    private static readonly ImGearICVerifier verifier = new ImGearICVerifier();

    /// <summary>
    /// Image Clean verifier.
    /// </summary>
    public static ImGearICVerifier Verifier { get { return verifier; } }

    /// <summary>
    /// Check for noise.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="objectSize">Size definition in pixels.</param>
    public static int CheckForNoise(ImGearPage page, int objectSize) {
      // This stays 0 when the DIB is not a BWImage, although the verifier has already rejected
      // such pages.
      int imageWithNoise = 0;
      // Each public operation below throws InvalidDIB before the cast, so the cast to
      // ImGearRasterPage cannot fail on a page that got past this check.
      if (!Verifier.CanApplyCheckForNoise(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      // The BWImage test after the cast repeats the verifier's own test; the two must agree or the
      // operation silently does nothing.
      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        imageWithNoise = ImageCleanCore.CheckForNoise(inputPage, objectSize);
      }
      return imageWithNoise;
    }

    /// <summary>
    /// Clean the border.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="cleanBorderOptions">Border clean options.</param>
    public static void CleanBorders(ImGearPage page, ImGearICBorderOptions cleanBorderOptions) {
      // Options are passed on unchecked; a null options object goes straight to the core routine.
      if (!Verifier.CanApplyCleanBorders(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.CleanBorders(inputPage, cleanBorderOptions);
      }
    }

    /// <summary>
    /// Invert the minor white text
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="minWidth">Minimum size of text width.</param>
    /// <param name="minHeight">Minimum size of text height.</param>
    /// <param name="minThickness">Minimum size of text thickness.</param>
    public static void InvertWhiteText(ImGearPage page, int minWidth, int minHeight, int minThickness) {
      if (!Verifier.CanApplyInvertWhiteText(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.InvertWhiteText(inputPage, minWidth, minHeight, minThickness);
      }
    }

    /// <summary>
    /// Invert the minor white text
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="minWidth">Minimum size of text width.</param>
    /// <param name="minHeight">Minimum size of text height.</param>
    /// <param name="minThickness">Minimum size of text thickness.</param>
    /// <param name="minLetterSize">Minimum size of letter.</param>
    /// <param name="maxLetterSize">Maximum size of letter.</param>
    /// <param name="maxBorderSize">Maximum size of border.</param>
    public static void InvertWhiteText(ImGearPage page,
      int minWidth, int minHeight, int minThickness, int minLetterSize, int maxLetterSize, int maxBorderSize) {
      // This overload adds letter-size and border-size limits to the basic white-text inversion
      // and goes through the same verifier check.
      if (!Verifier.CanApplyInvertWhiteText(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.InvertWhiteText(inputPage,
          minWidth, minHeight, minThickness, minLetterSize, maxLetterSize, maxBorderSize);
      }
    }

    /// <summary>
    /// Auto Orientation of document.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="documentType">Document type.</param>
    public static void TextAutoOrientation(ImGearPage page, ImGearICDocumentType documentType) {
      if (!Verifier.CanApplyAutoOrient(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.TextAutoOrientation(inputPage, documentType);
      }
    }

    /// <summary>
    /// Invert the black image.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="percentOfBlack">Main color density of picture.</param>
    public static void InvertBlackImage(ImGearPage page, int percentOfBlack) {
      // percentOfBlack is passed on without a range check.
      if (!Verifier.CanApplyInvertBlackImage(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.InvertBlackImage(inputPage, percentOfBlack);
      }
    }

    /// <summary>
    /// Auto Crop image.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    public static void AutoCrop(ImGearPage page) {
      // The page is cropped in place with no extra parameters, so the page dimensions may change
      // after this call.
      if (!Verifier.CanApplyAutoCrop(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.AutoCrop(inputPage);
      }
    }

    /// <summary>
    /// Remove punch holes.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="options">Punch hole options.</param>
    public static void RemovePunchHoles(ImGearPage page, ImGearICPunchHoleOptions options) {
      // The Unit field of the options says how diameters are read, which is millimetres by
      // default.
      if (!Verifier.CanApplyRemovePunchHoles(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.RemovePunchHoles(inputPage, options);
      }
    }

    /// <summary>
    /// Remove dot lines.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="options">Dot lines options.</param>
    public static void RemoveDotLines(ImGearPage page, ImGearICDotLineOptions options) {
      if (!Verifier.CanApplyRemoveDotLines(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.RemoveDotLines(inputPage, options);
      }
    }

    /// <summary>
    /// Remove lines.
    /// </summary>
    /// <param name="page">Source raster image of the BW bitonal type to be processed.</param>
    /// <param name="options">Lines options.</param>
    public static void RemoveLines(ImGearPage page, ImGearICLineOptions options) {
      if (!Verifier.CanApplyRemoveLines(page)) {
        ImGearException.ThrowError(ImGearErrorCodes.InvalidDIB);
      }

      ImGearRasterPage inputPage = (ImGearRasterPage)page;
      if (inputPage.DIB is BWImage) {
        ImageCleanCore.RemoveLines(inputPage, options);
      }
    }
  }
}

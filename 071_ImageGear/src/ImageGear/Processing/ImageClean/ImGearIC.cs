using System;
using Annotations.Model;
using App.Core;
using ImageGear.Core;

namespace ImageGear.Processing.ImageClean
{
    /// <summary>
    /// The class that verifies if certain functions can be applied to DIB or page.
    /// This class is simply verifying before performing actions on the document.<br />
    /// </summary>
    public sealed class ImGearICVerifier
    {
        internal ImGearICVerifier() { }

        /// <summary>
        /// This is the one rule behind every CanApply method: the page must be non-null, must be an
        /// ImGearRasterPage, and must hold a non-null DIB of type DibBitmap.
        /// </summary>
        private bool CanBeUsedForDocument(ImGearPage page)
        {
            // The order matters because the null check on page runs before page.DIB is read, so a
            // null page returns false instead of throwing.
            return page != null
                && page is ImGearRasterPage
                && page.DIB != null
                && page.DIB is DibBitmap;
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.CheckForNoise.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyCheckForNoise(ImGearPage page)
        {
            // Each CanApply method forwards to the same shared check, so a change to
            // CanBeUsedForDocument changes every cleanup function at once.
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.CleanBorders.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyCleanBorders(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.InvertWhiteText.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyInvertWhiteText(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.TextAutoOrientation.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyAutoOrient(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.InvertBlackImage.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyInvertBlackImage(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.AutoCrop.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyAutoCrop(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.RemovePunchHoles.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyRemovePunchHoles(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.RemoveDotLines.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyRemoveDotLines(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }

        /// <summary>
        /// This function verifies can this action be applied to DIB or not: ImGearIC.RemoveLines.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page of a document which we want to analyze.</param>
        public bool CanApplyRemoveLines(ImGearPage page)
        {
            return this.CanBeUsedForDocument(page);
        }
    }


    /// <summary>
    /// This class represents the Image Cleanup Toolkit for Processing.
    /// These functions are specifically designed for implementing ![ImageGear.Processing](resource/XimProcessingIcon.gif).<br />
    /// They must be used on binary or scaled gray (1bpp or 8Bpp with 1,2,4 or 16 levels of gray) raster DIBs.
    /// <br />
    /// For example, you should use the ImGearConversion.SetColorDepth to a certain value.
    /// To determine if one or more of these functions is applicable, check the validation functions which starts
    /// by Can: ImGearIC.Verifier.CanApplyCheckForNoise, ImGearIC.Verifier.CanApplyCleanBorders,
    /// ImGearIC.Verifier.CanApplyInvertWhiteText, ImGearIC.Verifier.CanApplyAutoOrient,
    /// ImGearIC.Verifier.CanApplyInvertBlackImage, ImGearIC.Verifier.CanApplyAutoCrop,
    /// ImGearIC.Verifier.CanApplyRemovePunchHoles, ImGearIC.Verifier.CanApplyRemoveDotLines and
    /// ImGearIC.Verifier.CanApplyRemoveLines.
    /// <br />
    /// If the function is not applicable to the page, you will receive the IP_FUNCTION_NOT_APPLICABLE_TO_DIB error when using the previous functions.
    /// <br />
    /// Usually, image cleanup should be performed after the image has been read and has not been
    /// modified yet or before other image processing functions have been applied.
    /// Also, before you call these image cleanup functions, it is a good idea to remove noise from image by applying ImGearFiltering.Median function.
    /// <br />
    /// <br />
    /// <b>IMPORTANT!</b> DIB, and it's associate objects ImGearPalette, ImGearRegion, etc. inside ImageGear .NET / ImageGear for WPF should not be set to NULL. ImageGear .NET / ImageGear for WPF will check all parameters of methods, if user call the method with parameters = NULL - method will throw exception with specified errorCode.
    /// <br />
    /// </summary>
    public sealed class ImGearIC
    {
        /// <summary>
        /// The private constructor blocks instances; the class is used only through its static
        /// members.
        /// </summary>
        private ImGearIC() { }

        /// <summary>
        /// The verifier is one shared, stateless instance, so every caller gets the same object.
        /// </summary>
        public static ImGearICVerifier Verifier { get { return instance; } }
        private static readonly ImGearICVerifier instance = new ImGearICVerifier();

        /// <summary>
        /// The function analyzes the objects and delete noise.
        /// This can be used for final pass after first deletion page objects that seem to be noise.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where noise must be removed and objects counted.</param>
        /// <param name="objectSize">The size of potential noise spot in total pixels count.
        /// The objects which consist from pixels less than objectSize may be deleted.</param>
        /// <returns>Return the count of objects on page.</returns>
        public static int CheckForNoise(ImGearPage page, int objectSize)
        {
            int result = 0;

            // Any page that fails the verifier raises IP_FUNCTION_NOT_APPLICABLE_TO_DIB before the
            // cast below runs, and that ordering is what keeps the cast from throwing
            // InvalidCastException.
            if (!ImGearIC.Verifier.CanApplyCheckForNoise(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            // This cast is only reached after the verifier has confirmed the page is an
            // ImGearRasterPage.
            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            // The verifier has already proven this type test, so result keeps its value of 0 only
            // if the check is bypassed.
            if (rasterPage.DIB is DibBitmap)
            {
                result = PageCleaner.MeasureInk(rasterPage, objectSize);
            }
            return result;
        }

        /// <summary>
        /// This function Removes Lines, Punch Holes and borders of a scanned page.
        /// This function should be applied only to binary images.
        /// This function must be used carefully, if dpi are unknown: if value of cleanBorderOptions.SearchForLinesMinSizeX or cleanBorderOptions.SearchForLinesMinSizeY is large than 8 then axial lines are removed. In this case the horizontal or vertical text, textboxes or comb fields can be removed and result can become unacceptable.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB that must be cleaned.</param>
        /// <param name="cleanBorderOptions">ImGearICBorderOptions<br />
        /// The options that show what pixels have to be removed.</param>
        public static void CleanBorders(ImGearPage page, ImGearICBorderOptions cleanBorderOptions)
        {
            // The page must pass the verifier before anything else, since the cast that follows
            // depends on it.
            if (!ImGearIC.Verifier.CanApplyCleanBorders(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                PageCleaner.RemoveBorders(rasterPage, cleanBorderOptions);
            }
        }

        /// <summary>
        /// The function analyzes Page and inverts the color of White Text for Black Text. This function also fills the holes.
        /// This function should be applied only to binary images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the white text is to be found and have it's color inverted.</param>
        /// <param name="minWidth">Minimum width of the line in pixels.</param>
        /// <param name="minHeight">Minimum height of the line in pixels.</param>
        /// <param name="minThickness">Minimum thickness of the line in pixels.</param>
        public static void InvertWhiteText(ImGearPage page, int minWidth, int minHeight, int minThickness)
        {
            // The page must pass the verifier first, since the raster cast below depends on it.
            if (!ImGearIC.Verifier.CanApplyInvertWhiteText(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                // This overload hands only the three line sizes to PageCleaner, leaving out the
                // letter and border sizes.
                PageCleaner.RemoveLines(rasterPage, minWidth, minHeight, minThickness);
            }
        }

        /// <summary>
        /// The function analyzes Page and inverts the color of White Text for Black Text. This function also fills the holes.
        /// This function should be applied only to binary images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the white text is to be found and have it's color inverted.</param>
        /// <param name="minWidth">Minimum width of the line in pixels.</param>
        /// <param name="minHeight">Minimum height of the line in pixels.</param>
        /// <param name="minThickness">Minimum thickness of the line in pixels.</param>
        /// <param name="minLetterSize">The Minimun pixel size on X or Y dimensions allowed for a letter or symbol. Must be an integer value equal to or greater than zero. This parameter effects the functions performance. If it is not known beforehand the general size of a letter it is best to leave it at zero. If it is known beforehand this size should be passed in, and it would allow the function to make some optimizations in the way it functions.</param>
        /// <param name="maxLetterSize">The Maximun pixel size on X or Y dimensions allowed for a letter or symbol. Must be an integer value equal to or grater than zero. If this value is passed in damage of the image may occur.</param>
        /// <param name="maxBorderSize">The Maximum size of borders, in pixels, in the image. If this value is set to zero then the algorithm assumes that there are no borders in the passed in image. This alow for better performance. If this value is set larger than zero the algorithm assumes that there are black borders on the image. The maximum value allowed is 100. If a value of 100 is passed in the algorithm may hang and need to be forcefully closed if the image is larger than 10000 by 10000 pixels.</param>
        public static void InvertWhiteText(ImGearPage page, int minWidth, int minHeight, int minThickness, int minLetterSize, int maxLetterSize, int maxBorderSize)
        {
            // The page must pass the verifier first, for the same reason as in the shorter
            // overload.
            if (!ImGearIC.Verifier.CanApplyInvertWhiteText(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                // The letter and border sizes are passed through as given; the only check in this
                // method is the page check.
                PageCleaner.RemoveLines(rasterPage, minWidth, minHeight, minThickness, minLetterSize, maxLetterSize, maxBorderSize);
            }
        }

        /// <summary>
        /// This function determines whether the document contains text and then automatically orients all pages of the document.
        /// This function should be applied only to binary images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the text has to be oriented.</param>
        /// <param name="documentType">ImGearICDocumentType<br />
        /// Type of document. Refer to ImageGear.Processing.ImageClean.ImGearICDocumentType.</param>
        public static void TextAutoOrientation(ImGearPage page, ImGearICDocumentType documentType)
        {
            // The page must pass the verifier before the cast, as in the other entry points.
            if (!ImGearIC.Verifier.CanApplyAutoOrient(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                PageCleaner.CleanDocument(rasterPage, documentType);
            }
        }

        /// <summary>
        /// This function entirely inverts the color of the black document into white.
        /// This function should be applied only to binary images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the black image has to be inverted.</param>
        /// <param name="percentOfBlack">Percentage of black color to know if we have to invert the page or not: For example inverts if percentOfBlack 50 and the colors are 75% black and 25% white. This function can be used only for binary images.</param>
        public static void InvertBlackImage(ImGearPage page, int percentOfBlack)
        {
            // The page must pass the verifier before the cast below.
            if (!ImGearIC.Verifier.CanApplyInvertBlackImage(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                // percentOfBlack is passed unchanged; nothing in this method checks that it lies
                // between 0 and 100.
                PageCleaner.RemoveSpeckles(rasterPage, percentOfBlack);
            }
        }

        /// <summary>
        /// This function removes any border around the page and reduces memory usage.
        /// This function should be applied only to binary images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the borders should be removed.</param>
        public static void AutoCrop(ImGearPage page)
        {
            // The page must pass the verifier before the cast below.
            if (!ImGearIC.Verifier.CanApplyAutoCrop(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            
            if (rasterPage.DIB is DibBitmap)
            {
                PageCleaner.AutoCrop(rasterPage);
            }
            
        }

        /// <summary>
        /// The function detects all solid black circles and removes them.
        /// This function should be applied only to scaled gray (8bpp) or binary (1bpp) images.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the punch holes have to be removed.</param>
        /// <param name="options">Refer to the ImGearICPunchHoleOptions.</param>
        public static void RemovePunchHoles(ImGearPage page, ImGearICPunchHoleOptions options)
        {
            // The page must pass the verifier before the cast; options is passed on without a null
            // check in this method.
            if (!ImGearIC.Verifier.CanApplyRemovePunchHoles(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                PageCleaner.RemovePunchHoles(rasterPage, options);
            }
        }

        /// <summary>
        /// The function detects all lines of black dots on a page and removes them.
        /// This function should be applied only to binary image.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the dot lines must be removed.</param>
        /// <param name="options">Refer to the ImGearICDotLineOptions.</param>
        public static void RemoveDotLines(ImGearPage page, ImGearICDotLineOptions options)
        {
            // The page must pass the verifier before the cast; options is passed on without a null
            // check in this method.
            if (!ImGearIC.Verifier.CanApplyRemoveDotLines(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                PageCleaner.RemoveDotLines(rasterPage, options);
            }
        }

        /// <summary>
        /// The function detects all lines on a page bigger then 'minLength' and removes them if the length of line less then 'maxWidth' +/- breakGap between some lines.<br />
        /// This function should be applied only to binary image.
        /// </summary>
        /// <param name="page">ImGearPage<br />
        /// Page with DIB, where the lines must be removed.</param>
        /// <param name="options">ImGearICLineOptions<br />
        /// Options of removing lines function. Refer to ImageGear.Processing.ImageClean.ImGearICLineOptions.</param>
        public static void RemoveLines(ImGearPage page, ImGearICLineOptions options)
        {
            // The page must pass the verifier before the cast; options is passed on without a null
            // check in this method.
            if (!ImGearIC.Verifier.CanApplyRemoveLines(page))
            {
                ImGearException.ThrowError(ImGearErrorCodes.IP_FUNCTION_NOT_APPLICABLE_TO_DIB);
            }

            ImGearRasterPage rasterPage = (ImGearRasterPage)page;
            if (rasterPage.DIB is DibBitmap)
            {
                // This overload takes ImGearICLineOptions, which tells it apart from the
                // pixel-size RemoveLines overloads used by InvertWhiteText.
                PageCleaner.RemoveLines(rasterPage, options);
            }
        }
    }
}

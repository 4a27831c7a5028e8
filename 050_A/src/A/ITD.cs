/*
 * Maps each OCR license feature to its core license feature and returns the result of checking
 * that feature. Ocr, FormattedOutput and AsianOcr each have a match. Any other value returns false
 * without a check.
 */
namespace A
{
    using ImageGear.Core;
    using ImageGear.OCR;

    internal class ITD
    {
        public ITD()
        {
        }

        /// <summary>
        /// Returns whatever ImGearLicense.K reports for the given core feature.
        /// </summary>
        private static bool IsLicensed(ImGearLicenseFeature feature)
        {
            return ImGearLicense.K(feature);
        }

        internal static bool B(ImGearOCRLicenseFeature feature)
        {
            switch (feature)
            {
                case ImGearOCRLicenseFeature.Ocr:
                    return IsLicensed(ImGearLicenseFeature.OcrEnabled);

                case ImGearOCRLicenseFeature.FormattedOutput:
                    return IsLicensed(ImGearLicenseFeature.FormattedOutputEnabled);

                case ImGearOCRLicenseFeature.AsianOcr:
                    return IsLicensed(ImGearLicenseFeature.AsianOcrEnabled);
            }
            return false;
        }
    }
}

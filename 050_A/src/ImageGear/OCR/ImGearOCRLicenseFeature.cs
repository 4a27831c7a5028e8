namespace ImageGear.OCR
{
    /// <summary>
    /// Specifies ImGear OCR.
    /// </summary>
    public enum ImGearOCRLicenseFeature
    {
        /// <summary>
        ///OCR.
        /// </summary>
        Ocr,
        /// <summary>
        ///FormattedOutput.
        /// </summary>
        FormattedOutput,
        /// <summary>
        ///AsianOcr.
        /// </summary>
        AsianOcr
    }
}

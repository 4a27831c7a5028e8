namespace ImageGear.OCR
{
    /// <summary>
    /// The ImGearOCRInvertMode enumeration repesents states of image invertion
    /// by inverting mode.
    /// </summary>
    public enum ImGearOCRInvertMode
    {
        /// <summary>
        /// NO inverting of image.
        /// </summary>
        NO,

        /// <summary>
        /// DO inverting of image.
        /// </summary>
        YES,

        /// <summary>
        /// AUTOMATIC determination of image to be inverted.
        /// </summary>
        AUTO
    }
}

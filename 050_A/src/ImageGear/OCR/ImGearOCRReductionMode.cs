namespace ImageGear.OCR
{
    /// <summary>
    /// The ImGearOCRReductionMode enumeration defines modes of image reduction (size reduction mode).
    /// </summary>
    public enum ImGearOCRReductionMode
    {
        /// <summary>
        /// AUTOMATIC selection by OCR engine of best reducing mode (depends on language mostly).
        /// </summary>
        AUTO,

        /// <summary>
        /// SET previously stored reduction factor manually.
        /// </summary>
        SET,

        /// <summary>
        /// NO reduction.
        /// </summary>
        NO,

        /// <summary>
        /// GLOBAL.
        /// </summary>
        GLOBAL
    }
}

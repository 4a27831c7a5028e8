namespace ImageGear.OCR
{
    /// <summary>
    /// The ImGearOCRDeskewMode enumeration defines the mode used for page deskewing.
    /// </summary>
    public enum ImGearOCRDeskewMode
    {
        /// <summary>
		/// AUTOMATIC determination of deskew angle in recognized text (reasonable default).
		/// </summary>
		AUTO,
        /// <summary>
		/// NO deskewing required.
		/// </summary>
		NO,
        /// <summary>
		/// SET deskew angle manually.
		/// </summary>
		SET
    }
}

namespace ImageGear.OCR
{
    /// <summary>
    /// The ImGearOCRResEnhancementMode enumeration defines the image resolution enhancement modes for OCR.
    /// </summary>
    public enum ImGearOCRResEnhancementMode
	{
        /// <summary>
        /// The NO component states that no resolution enhancement needed.
        /// </summary>
		NO				= 0x0000,

        /// <summary>
        /// The YES component states that enhance image resolution for OCR process (very slow but accurate).
        /// </summary>
		YES				= 0x0001,

        /// <summary>
        /// Reserved.
        /// </summary>
		AUTO			= 0x0004
	}
}

namespace ImageGear.OCR
{
    /// <summary>
    /// The ImGearOCROrientationMode enumeration defines the mode used for automatic page orientation determination.
    /// </summary>
    public enum ImGearOCROrientationMode
    {
        /// <summary>
        /// AUTOMATIC determination of text text orientation (reasonable default).
        /// </summary>
        AUTO,

        /// <summary>
        /// NO text rotation required for recognition.
        /// </summary>
        NO,

        /// <summary>
        /// Rotate text 90 clockwise for recognition.
        /// </summary>
        RIGHT,

        /// <summary>
        /// Rotate text 180 for recognition.
        /// </summary>
        DOWN,

        /// <summary>
        /// Rotate text 270 clockwise for recognition (other the 90 counterclockwise).
        /// </summary>
        LEFT,

        /// <summary>
        /// Mirror image and then check for the NO/RIGHT/DOWN/LEFT orientation.
        /// </summary>
        FLIPPED = 0x80 | 0x01,

        /// <summary>
        /// Mirror and rotate 90 clockwise for recognition.
        /// </summary>
        RIGHT_FLIPPED = 0x80 | 0x02,

        /// <summary>
        /// Mirror image and rotate 180 for recognition.
        /// </summary>
        DOWN_FLIPPED = 0x80 | 0x03,

        /// <summary>
        /// Mirror and rotate 270 clockwise for recognition (otherwise 90 counterclockwise).
        /// </summary>
        LEFT_FLIPPED = 0x80 | 0x04
    }
}

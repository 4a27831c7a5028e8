namespace ImageGear.OCR
{
    /// <summary>
    /// Defines the output options for ExportToText() function.
    /// </summary>
    public enum ImGearOCRDirectTextFormat
    {
        /// <summary>
        /// text w/o headers (default).
        /// </summary>
        SimpleText,

        /// <summary>
        /// SimpleText + additional commas to separate words and lines.
        /// </summary>
        CommaSeparatedText,

        /// <summary>
        /// character data w/ paragraph and font attributes.
        /// </summary>
        FormattedText,

        /// <summary>
        /// character data w/ paragraph, font, and (xml) information.
        /// </summary>
        XmlWithCoordinates,

        /// <summary>
        /// the name 015 uses for SimpleText.
        /// </summary>
        PlainText = SimpleText
    }
}

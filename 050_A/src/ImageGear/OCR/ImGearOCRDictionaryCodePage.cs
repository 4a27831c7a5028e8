namespace ImageGear.OCR
{
    /// <summary>
    /// Specifies the CodePage (Charset) to be used for DictionaryFile encoding.
    /// </summary>
    public enum ImGearOCRDictionaryCodePage
    {
        /// <summary>
        ///	Dictionary encoded for Central/Eastern-European CodePage (Windows-1250, ANSI-1250).
        /// </summary>
        CENTRALEUROPE = 1250,

        /// <summary>
        ///	Dictionary encoded for Cyrillic CodePage (Windows-1251, ANSI-1251).
        /// </summary>
        CYRILLIC = 1251,

        /// <summary>
        ///	Dictionary encoded for Western-European CodePage (Windows-1252, ANSI-1252).
        /// </summary>
        LATIN1 = 1252,

        /// <summary>
        ///	Dictionary encoded for Greek CodePage (Windows-1253, ANSI-1253).
        /// </summary>
        GREEK = 1253,

        /// <summary>
        ///	Dictionary encoded for Turkish CodePage (Windows-1254, ANSI-1254).
        /// </summary>
        TURKISH = 1254,

        /// <summary>
        ///	Dictionary encoded for Baltic CodePage (Windows-1257, ANSI-1257).
        /// </summary>
        BALTIC = 1257,
    }
}

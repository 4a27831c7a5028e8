using System;

namespace ImageGear.OCR
{
    /// <summary>
    /// Specifies font filter for OCR engine. Combine any elements to achieve your exect filter definiton.
    /// </summary>
    [Flags]
    public enum ImGearOCRFilter
    {
        /// <summary>
        /// no filtering.
        /// </summary>
        DEFAULT = 0,

        /// <summary>
        /// digit.
        /// </summary>
        DIGIT = 0x01,

        /// <summary>
        /// upper case.
        /// </summary>
        UPPERCASE = 0x02,

        /// <summary>
        /// lowercase.
        /// </summary>
        LOWERCASE = 0x04,

        /// <summary>
        /// punctuation.
        /// </summary>
        PUNCTUATION = 0x08,

        /// <summary>
        /// miscellaneous symbols.
        /// </summary>
        MISCELLANEOUS = 0x10,

        /// <summary>
        /// '+' '-' '*' '/' '=' '#' '%' '^'.
        /// </summary>
        PLUS = 0x20,

        /// <summary>
        /// characters listed in the userdictfile. 
        /// </summary>
        USER_DICT = 0x40,

        /// <summary>
        /// space.
        /// </summary>
        SPACE = 0x80,

        /// <summary>
        /// Equals to DIGIT | UPPERCASE | LOWERCASE | PUNCTUATION | MISCELLANEOUS | SPACE.
        /// </summary>
        ALL = DIGIT | UPPERCASE | LOWERCASE | PUNCTUATION | MISCELLANEOUS | SPACE,

        /// <summary>
        /// Equals to UPPERCASE | LOWERCASE | SPACE.
        /// </summary>
        ALPHA = UPPERCASE | LOWERCASE | SPACE,

        /// <summary>
        /// Equals to DIGIT | PLUS.
        /// </summary>
        NUMBERS = DIGIT | PLUS
    }
}

using System;

namespace ImageGear.OCR
{
    /// <summary>
    /// Each member is a separate bit, so attributes combine with bitwise OR. For example, ITALIC |
    /// BOLD gives 0x06.
    /// </summary>
    [Flags]
    public enum ImGearOCRFontFlags
    {
        /// <summary>
        /// Zero means no attributes. HasFlag(NONE) is true for every value, so test for it with
        /// equality instead.
        /// </summary>
        NONE						= 0x00000000,
	
        /// <summary>
        /// spaced letters.
        /// </summary>
        SPACED						= 0x00000001,

        /// <summary>
        /// italic.
        /// </summary>
	    ITALIC						= 0x00000002,

        /// <summary>
        /// bold.
        /// </summary>
	    BOLD						= 0x00000004,

        /// <summary>
        /// monospaced.
        /// </summary>
	    MONOSPACED					= 0x00000008,

        /// <summary>
        /// proportional.
        /// </summary>
	    PROPORTIONAL				= 0x00000010,

        /// <summary>
        /// serif (Times New Roman).
        /// </summary>
	    SERIF						= 0x00000020,

        /// <summary>
        /// sans serif (Arial, Verdana).
        /// </summary>
	    SANSSERIF					= 0x00000040
    }
}

namespace A
{
    /// <summary>
    /// Defines all possible JPEG markers.
    /// </summary>
    internal enum JpegMarker : ushort
    {
        /// <summary>
        /// Start Of Image (SOI).
        /// </summary>
        SOI = 0xFFD8,

        /// <summary>
        /// End Of Image (EOI).
        /// </summary>
        EOI = 0xFFD9,

        /// <summary>
        /// Baseline DCT (SOF0).
        /// </summary>
        SOF0 = 0xFFC0,

        /// <summary>
        /// Extended Sequential DCT (SOF1).
        /// </summary>
        SOF1 = 0xFFC1,

        /// <summary>
        /// Progressive DCT (SOF2).
        /// </summary>
        SOF2 = 0xFFC2,

        /// <summary>
        /// Lossless (sequential) (SOF3).
        /// </summary>
        SOF3 = 0xFFC3,

        /// <summary>
        /// Differential sequential DCT (SOF5).
        /// </summary>
        SOF5 = 0xFFC5,

        /// <summary>
        /// Differential progressive DCT (SOF6).
        /// </summary>
        SOF6 = 0xFFC6,

        /// <summary>
        /// Differential lossless (SOF7).
        /// </summary>
        SOF7 = 0xFFC7,

        /// <summary>
        /// Extended sequential DCT (SOF9).
        /// </summary>
        SOF9 = 0xFFC9,

        /// <summary>
        /// Progressive DCT (SOF10).
        /// </summary>
        SOF10 = 0xFFCA,

        /// <summary>
        /// Lossless (sequential) (SOF11).
        /// </summary>
        SOF11 = 0xFFCB,

        /// <summary>
        /// Differential sequential DCT (SOF13).
        /// </summary>
        SOF13 = 0xFFCD,

        /// <summary>
        /// Differential progressive DCT (SOF14).
        /// </summary>
        SOF14 = 0xFFCE,

        /// <summary>
        /// Differential lossless (SOF15).
        /// </summary>
        SOF15 = 0xFFCF,

        /// <summary>
        /// Quantization table (DQT).
        /// </summary>
        DQT = 0xFFDB,

        /// <summary>
        /// Huffman table (DHT).
        /// </summary>
        DHT = 0xFFC4,

        /// <summary>
        /// Start of scan (SOS).
        /// </summary>
        SOS = 0xFFDA,

        /// <summary>
        /// Restart interval (DRI).
        /// </summary>
        DRI = 0xFFDD,

        /// <summary>
        /// APP0, part of JFIF.
        /// </summary>
        APP0 = 0xFFE0,

        /// <summary>
        /// APP1, Exif.
        /// </summary>
        APP1 = 0xFFE1,

        /// <summary>
        /// APP2.
        /// </summary>
        APP2 = 0xFFE2,

        /// <summary>
        /// APP3.
        /// </summary>
        APP3 = 0xFFE3,

        /// <summary>
        /// APP4.
        /// </summary>
        APP4 = 0xFFE4,

        /// <summary>
        /// APP5.
        /// </summary>
        APP5 = 0xFFE5,

        /// <summary>
        /// APP6.
        /// </summary>
        APP6 = 0xFFE6,

        /// <summary>
        /// APP7.
        /// </summary>
        APP7 = 0xFFE7,

        /// <summary>
        /// APP8.
        /// </summary>
        APP8 = 0xFFE8,

        /// <summary>
        /// APP9.
        /// </summary>
        APP9 = 0xFFE9,

        /// <summary>
        /// APP10.
        /// </summary>
        APP10 = 0xFFEA,

        /// <summary>
        /// APP11.
        /// </summary>
        APP11 = 0xFFEB,

        /// <summary>
        /// APP12.
        /// </summary>
        APP12 = 0xFFEC,

        /// <summary>
        /// APP13, photoshop markers.
        /// </summary>
        APP13 = 0xFFED,

        /// <summary>
        /// APP14.
        /// </summary>
        APP14 = 0xFFEE,

        /// <summary>
        /// APP15.
        /// </summary>
        APP15 = 0xFFEF,

        /// <summary>
        /// Comment (COM).
        /// </summary>
        COM = 0xFFFE,

        /// <summary>
        /// Arithmetic coding conditioning (DAC).
        /// </summary>
        DAC = 0xFFCC,

        /// <summary>
        /// Hierarchical progression (DHP).
        /// </summary>
        DHP = 0xFFDE,

        /// <summary>
        /// Define number of lines (DNL).
        /// </summary>
        DNL = 0xFFDC,

        /// <summary>
        /// Expand reference (EXP).
        /// </summary>
        EXP = 0xFFDF,

        /// <summary>
        /// Reserved for jpeg extensions (JPG).
        /// </summary>
        JPG = 0xFFC8,

        /// <summary>
        /// Restart modulo 8 (RST0).
        /// </summary>
        RST0 = 0xFFD0,

        /// <summary>
        /// Restart modulo 8 (RST1).
        /// </summary>
        RST1 = 0xFFD1,

        /// <summary>
        /// Restart modulo 8 (RST2).
        /// </summary>
        RST2 = 0xFFD2,

        /// <summary>
        /// Restart modulo 8 (RST3).
        /// </summary>
        RST3 = 0xFFD3,

        /// <summary>
        /// Restart modulo 8 (RST4).
        /// </summary>
        RST4 = 0xFFD4,

        /// <summary>
        /// Restart modulo 8 (RST5).
        /// </summary>
        RST5 = 0xFFD5,

        /// <summary>
        /// Restart modulo 8 (RST6).
        /// </summary>
        RST6 = 0xFFD6,

        /// <summary>
        /// Restart modulo 8 (RST7).
        /// </summary>
        RST7 = 0xFFD7,

        /// <summary>
        /// Temporary private use (TEM).
        /// </summary>
        TEM = 0xFF01
    }
}

#nullable disable
namespace App.Core;

/// <summary>
/// 16-bit JPEG marker codes: 0xFF followed by the marker byte. Casting a big-endian ushort read
/// from the stream compares directly against these values.
/// </summary>
internal enum KeyCode : ushort
{
    /// <summary>
    /// SOI and EOI carry no length field. Most other markers are followed by a 2-byte big-endian
    /// length that includes itself.
    /// </summary>
    SOI = 65496, // 0xFFD8
    EOI = 65497, // 0xFFD9
    /// <summary>
    /// SOF4, SOF8 and SOF12 are absent because 0xFFC4, 0xFFC8 and 0xFFCC are DHT, JPG and DAC.
    /// </summary>
    SOF0 = 65472, // 0xFFC0
    SOF1 = 65473, // 0xFFC1
    SOF2 = 65474, // 0xFFC2
    SOF3 = 65475, // 0xFFC3
    SOF5 = 65477, // 0xFFC5
    SOF6 = 65478, // 0xFFC6
    SOF7 = 65479, // 0xFFC7
    SOF9 = 65481, // 0xFFC9
    SOF10 = 65482, // 0xFFCA
    SOF11 = 65483, // 0xFFCB
    SOF13 = 65485, // 0xFFCD
    SOF14 = 65486, // 0xFFCE
    SOF15 = 65487, // 0xFFCF
    DQT = 65499, // 0xFFDB
    DHT = 65476, // 0xFFC4
    SOS = 65498, // 0xFFDA
    DRI = 65501, // 0xFFDD
    APP0 = 65504, // 0xFFE0
    APP1 = 65505, // 0xFFE1
    APP2 = 65506, // 0xFFE2
    APP3 = 65507, // 0xFFE3
    APP4 = 65508, // 0xFFE4
    APP5 = 65509, // 0xFFE5
    APP6 = 65510, // 0xFFE6
    APP7 = 65511, // 0xFFE7
    APP8 = 65512, // 0xFFE8
    APP9 = 65513, // 0xFFE9
    APP10 = 65514, // 0xFFEA
    APP11 = 65515, // 0xFFEB
    APP12 = 65516, // 0xFFEC
    APP13 = 65517, // 0xFFED
    APP14 = 65518, // 0xFFEE
    APP15 = 65519, // 0xFFEF
    COM = 65534, // 0xFFFE
    DAC = 65484, // 0xFFCC
    DHP = 65502, // 0xFFDE
    DNL = 65500, // 0xFFDC
    EXP = 65503, // 0xFFDF
    JPG = 65480, // 0xFFC8
    /// <summary>
    /// RST0 to RST7 appear only inside entropy-coded data, carry no length, and cycle modulo 8.
    /// </summary>
    RST0 = 65488, // 0xFFD0
    RST1 = 65489, // 0xFFD1
    RST2 = 65490, // 0xFFD2
    RST3 = 65491, // 0xFFD3
    RST4 = 65492, // 0xFFD4
    RST5 = 65493, // 0xFFD5
    RST6 = 65494, // 0xFFD6
    RST7 = 65495, // 0xFFD7
    /// <summary>
    /// TEM is a standalone marker with no length field.
    /// </summary>
    TEM = 65281, // 0xFF01

    // The spellings the JPEG readers and writers use.
    StartOfFrame0 = SOF0,
    Lossless = SOF3,
    StartOfScan = SOS,
    EndOfImage = EOI,
    DefineRestartInterval = DRI,
}

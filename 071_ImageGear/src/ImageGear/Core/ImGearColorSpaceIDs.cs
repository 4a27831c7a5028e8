namespace ImageGear.Core;

public enum ImGearColorSpaceIDs
{
    /// Unspecified.
    NONE    = 0,
    
    /// RGB Color Space
    RGB     = 1,
    
    /// Greyscale Color Space
    Gy      = 2,
    
    /// Index Color Space
    I       = 3,
    
    /// <summary>
    /// These base spaces sit below ColorMask and can be combined with the A, P and Ex bits.
    /// </summary>
    IHS     = 4,
    HLS     = 5,
    LAB     = 6,
    
    /// YIQ Color Space
    YIQ     = 7,
    
    /// CMYK Color Space defines
    CMY     = 8,
    /// <summary>
    /// This value is the four-channel CMYK space; CMY is a separate value.
    /// </summary>
    CMYK    = 9,
    
    /// YCbCr Color Space
    YCbCr   = 10,
    
    /// YUV Color Space
    YUV     = 11,

    /// Mask to get the base for any colorspace
    ColorMask = 0x00FF,

    /// A in bit field means AX has an alpha channel
    A         = 0x0100, 
    MASK      = A,

    /// P in bit field meands AX is premultiplied with it's alpha channel
    P       = 0x0200,

    /// E in bit field means AX has an extra color as the last sample.
    Ex      = 0x0400,

    /// <summary>
    /// Combined IDs join a base space with modifier bits, e.g. RGBA is 1 | 0x0100 = 0x0101; ANDing
    /// with ColorMask gives back the base RGB.
    /// </summary>
    RGBA   = RGB | A,
    RGBPA  = RGB | P,
    GyA    = Gy  | A,
    IA     = I   | A,
    GyPA   = Gy  | P,
    GyPAEx = Gy  | P | Ex,
    RGBAEx = RGBA  | Ex,
    RGBPAEx= RGBPA | Ex,
    RGBEx  = RGB | Ex,
    CMYKEx = CMYK | Ex, 

    /// <summary>
    /// Unknown is NONE, the unset value: the save options and the conversion matcher leave a space
    /// at it to mean "not chosen", and the matcher compares masked IDs with it.
    /// </summary>
    Unknown = NONE,

    // Base models of raw camera data: a colour filter array sample, or undecoded sensor data.
    CFA     = 12,
    XYZ     = 13,
    RAWDATA = 14,

    // Names the callers use for the values above.
    Gray = Gy,
    Grayscale = Gy,
    GRAY = Gy,
    COLORSPACE_GRAYSCALE = Gy,
    SPACE_GRAY = Gy,
    GRAYSCALE = Gy,
    IG_CS_GRAY = Gy,
    igcsGray = Gy,
    GREYSCALE = Gy,
    COLORSPACE_GRAY = Gy,
    GrayScale = Gy,
    ICS_GRAY = Gy,
    IMG_CS_GRAY = Gy,
    IGC_GRAY = Gy,
    BASE_IG_CO_SPACE_GRAY = Gy,
    Intensity = Gy,
    G = Gy,
    COLORSPACE_GRAY_UNCAL = Gy,
    BlackIsZero = Gy,
    COLOR_MONO = Gy,
    BiLevel = I,
    BILEVEL = Gy,
    CS_MONO = Gy,
    ImGearCSMonochrome = Gy,
    CSID_BILEVEL = Gy,
    COLOR_ONE_BIT = I,
    BW = Gy,
    Binary = Gy,
    Bilevel = I,
    BITONAL = Gy,
    Bitonal = Gy,
    MONOCHROME = Gy,
    ICS_MONOCHROME = Gy,
    ID_MONO = Gy,
    IGC_BINARY = Gy,
    IG_CS_BINARY = Gy,
    ImGearColorSpaceMonochrome = Gy,
    IMG_CLR_BLACK1 = Gy,
    Palette = I,
    CSID_PALETTE = I,
    PALETTE = I,
    ImPalette = I,
    IG_CS_PALETTE = I,
    IG_CS_INDEX = I,
    PAL = I,
    INDEXED = I,
    Indexed = I,
    CS_INDEXED = I,
    ICS_Palette = I,
    ID_PALETTE = I,
    IMG_CS_INDEXED = I,
    INDEX_RGB = I,
    ICGEAR_COLOR_SPACE_INDEXED = I,
    PalettedRGB = I,
    SPACE_MAPPED = I,
    IG_CS_RGB_AUTO_PALETTE = I,
    COLOR_RGB = RGB,
    ImGCDSIDRGB = RGB,
    IG_CS_RGB = RGB,
    CSID_RGB = RGB,
    COLORSPACE_RGB = RGB,
    igcsRGB = RGB,
    SRGB = RGB,
    ImGearCSRGB = RGB,
    SPACE_RGB = RGB,
    RT_COLORSPACE_RGB = RGB,
    ImRGB = RGB,
    IGC_RGB = RGB,
    ICS_RGB = RGB,
    CS_RGB = RGB,
    Rgb = RGB,
    IMG_CLR_RGB = RGB,
    IG_COLORSPACE_ID_RGB = RGB,
    ICGEAR_COLOR_SPACE_SRGB = RGB,
    EGEAR_CST_sRGB = RGB,
    DeviceRGB = RGB,
    igCSIRGB = RGB,
    Color = RGB,
    BGR = RGB,
    CSID_RGB_ALPHA = RGBA,
    RGBAlpha = RGBA,
    EXTRA_RGB_ALPHA = RGBA,
    ARGB = RGBA,
    ImGCBargb = RGBA,
    CSID_GRAY_ALPHA = GyA,
    IG_CS_GRAY_ALPHA = GyA,
    GrayAlpha = GyA,
    GrayscaleAlpha = GyA,
    EXTRA_GRAY_ALPHA = GyA,
    AGRAY = GyA,
    CIELab = LAB,
    Lab = LAB,
    CIE_Lab = LAB,
    CieLabD50 = LAB,
    SPACE_CMYK = CMYK,
    DeviceCMYK = CMYK,
    YCC = YCbCr,
    ColorYCC = YCbCr,
    YCBCR = YCbCr,
    YCrCb = YCbCr,
    ImGCDSIDYUV = YUV,
    COLOR_YUV422 = YUV,
    HSL = HLS,
    CIEXYZ = XYZ,
    Alpha = A,
    ALPHA = A,
    ImGCDSIDAlpha = A,
    AlphaFirst = A,
    Premultiplied = P,
    PremultipliedAlpha = P,
    Extra = Ex,
    None = NONE,
    UNKNOWN = Unknown,
    Undefined = Unknown,
    ImGearCSUnknown = Unknown,
    UserIDMask = ColorMask,
    ID_TYPEMASK = ColorMask,
    ICGEAR_COLOR_SPACE_BASE_MASK = ColorMask
}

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
    GyPA   = Gy  | P,
    GyPAEx = Gy  | P | Ex,
    RGBAEx = RGBA  | Ex,
    RGBPAEx= RGBPA | Ex,
    RGBEx  = RGB | Ex,
    CMYKEx = CMYK | Ex, 

    /// <summary>
    /// Unknown equals the Ex bit alone, so its base under ColorMask is NONE.
    /// </summary>
    Unknown = Ex
}

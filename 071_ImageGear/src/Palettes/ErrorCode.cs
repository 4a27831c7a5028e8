#nullable disable
namespace Palettes;

/// <summary>
/// Unknown is int.MinValue, the 0x80000000 sign bit, so it sorts below all other codes. None is 0,
/// and value 47 has no member.
/// </summary>
internal enum ErrorCode
{
    /// <summary>
    /// Equals int.MinValue. Negating it overflows back to itself.
    /// </summary>
    Unknown = -2147483648, // 0x80000000
    None = 0,
    Error1 = 1,
    Error2 = 2,
    Error3 = 3,
    Error4 = 4,
    Error5 = 5,
    Error6 = 6,
    Error7 = 7,
    Error8 = 8,
    Error9 = 9,
    Error10 = 10, // 0x0000000A
    Error11 = 11, // 0x0000000B
    Error12 = 12, // 0x0000000C
    Error13 = 13, // 0x0000000D
    Error14 = 14, // 0x0000000E
    Error15 = 15, // 0x0000000F
    Error16 = 16, // 0x00000010
    Error17 = 17, // 0x00000011
    Error18 = 18, // 0x00000012
    Error19 = 19, // 0x00000013
    Error20 = 20, // 0x00000014
    Error21 = 21, // 0x00000015
    Error22 = 22, // 0x00000016
    Error23 = 23, // 0x00000017
    Error24 = 24, // 0x00000018
    Error25 = 25, // 0x00000019
    Error26 = 26, // 0x0000001A
    Error27 = 27, // 0x0000001B
    Error28 = 28, // 0x0000001C
    Error29 = 29, // 0x0000001D
    Error30 = 30, // 0x0000001E
    Error31 = 31, // 0x0000001F
    Error32 = 32, // 0x00000020
    Error33 = 33, // 0x00000021
    Error34 = 34, // 0x00000022
    Error35 = 35, // 0x00000023
    Error36 = 36, // 0x00000024
    Error37 = 37, // 0x00000025
    Error38 = 38, // 0x00000026
    Error39 = 39, // 0x00000027
    Error40 = 40, // 0x00000028
    Error41 = 41, // 0x00000029
    Error42 = 42, // 0x0000002A
    Error43 = 43, // 0x0000002B
    Error44 = 44, // 0x0000002C
    Error45 = 45, // 0x0000002D
    Error46 = 46, // 0x0000002E
    Error48 = 48, // 0x00000030
    Error49 = 49, // 0x00000031
    Error50 = 50, // 0x00000032
    Error51 = 51, // 0x00000033
    Error52 = 52, // 0x00000034
    Error53 = 53, // 0x00000035
    Error54 = 54, // 0x00000036
    Error55 = 55, // 0x00000037
    Error56 = 56, // 0x00000038
    Error57 = 57, // 0x00000039
    Error58 = 58, // 0x0000003A
    Error59 = 59, // 0x0000003B
    Error60 = 60, // 0x0000003C
    Error61 = 61, // 0x0000003D
    Error62 = 62, // 0x0000003E
    Error63 = 63, // 0x0000003F
    Error64 = 64, // 0x00000040
    Error65 = 65, // 0x00000041
    Error66 = 66, // 0x00000042
    Error67 = 67, // 0x00000043
    Error68 = 68, // 0x00000044
    // the feature codes ImGearLicense.RequireFeature is asked for: the core, processing, the common
    // formats and document loading
    B = Error1,
    Processing = Error2,
    IMG_PROC = Processing,
    InitializeCommonFormats = Error3,
    LoadDocument = Error4,
}

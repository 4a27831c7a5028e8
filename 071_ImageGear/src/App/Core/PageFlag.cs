#nullable disable
namespace App.Core;

/// <summary>
/// Declaration order is not numeric order. Every value is explicit, so reordering members is
/// harmless. Large gaps exist, for example between 65 and 1100.
/// </summary>
internal enum PageFlag
{
    /// <summary>
    /// Flag0 is the zero value, so default(PageFlag) equals Flag0.
    /// </summary>
    Flag0 = 0,
    Flag1 = 1,
    Flag2 = 2,
    Flag29 = 29, // 0x0000001D
    Flag30 = 30, // 0x0000001E
    Flag31 = 31, // 0x0000001F
    Flag32 = 32, // 0x00000020
    /// <summary>
    /// Flag34 is declared before Flag33. The values stay as written.
    /// </summary>
    Flag34 = 34, // 0x00000022
    Flag33 = 33, // 0x00000021
    Flag3 = 3,
    Flag4 = 4,
    Flag5 = 5,
    Flag45 = 45, // 0x0000002D
    Flag46 = 46, // 0x0000002E
    Flag47 = 47, // 0x0000002F
    Flag28 = 28, // 0x0000001C
    Flag9 = 9,
    Flag10 = 10, // 0x0000000A
    Flag11 = 11, // 0x0000000B
    Flag12 = 12, // 0x0000000C
    Flag13 = 13, // 0x0000000D
    Flag14 = 14, // 0x0000000E
    Flag15 = 15, // 0x0000000F
    Flag16 = 16, // 0x00000010
    /// <summary>
    /// 65 is the only member between 63 and 1100.
    /// </summary>
    Flag65 = 65, // 0x00000041
    Flag17 = 17, // 0x00000011
    Flag18 = 18, // 0x00000012
    Flag19 = 19, // 0x00000013
    Flag20 = 20, // 0x00000014
    Flag26 = 26, // 0x0000001A
    Flag35 = 35, // 0x00000023
    Flag36 = 36, // 0x00000024
    Flag37 = 37, // 0x00000025
    Flag38 = 38, // 0x00000026
    Flag39 = 39, // 0x00000027
    Flag40 = 40, // 0x00000028
    Flag41 = 41, // 0x00000029
    Flag42 = 42, // 0x0000002A
    Flag43 = 43, // 0x0000002B
    Flag44 = 44, // 0x0000002C
    Flag6 = 6,
    Flag7 = 7,
    Flag8 = 8,
    Flag50 = 50, // 0x00000032
    Flag63 = 63, // 0x0000003F
    /// <summary>
    /// The block from 1100 to 1150 skips 1105, 1106 and 1114 to 1118.
    /// </summary>
    Flag1100 = 1100, // 0x0000044C
    Flag1101 = 1101, // 0x0000044D
    Flag1102 = 1102, // 0x0000044E
    Flag1103 = 1103, // 0x0000044F
    Flag1104 = 1104, // 0x00000450
    Flag1107 = 1107, // 0x00000453
    Flag1108 = 1108, // 0x00000454
    Flag1109 = 1109, // 0x00000455
    Flag1110 = 1110, // 0x00000456
    Flag1111 = 1111, // 0x00000457
    Flag1112 = 1112, // 0x00000458
    Flag1113 = 1113, // 0x00000459
    Flag1119 = 1119, // 0x0000045F
    Flag1120 = 1120, // 0x00000460
    Flag1121 = 1121, // 0x00000461
    Flag1122 = 1122, // 0x00000462
    Flag1123 = 1123, // 0x00000463
    Flag1124 = 1124, // 0x00000464
    Flag1125 = 1125, // 0x00000465
    Flag1126 = 1126, // 0x00000466
    Flag1127 = 1127, // 0x00000467
    Flag1128 = 1128, // 0x00000468
    Flag1150 = 1150, // 0x0000047E
    /// <summary>
    /// The 1200 block runs without gaps from 1200 to 1211.
    /// </summary>
    Flag1200 = 1200, // 0x000004B0
    Flag1201 = 1201, // 0x000004B1
    Flag1202 = 1202, // 0x000004B2
    Flag1203 = 1203, // 0x000004B3
    Flag1204 = 1204, // 0x000004B4
    Flag1205 = 1205, // 0x000004B5
    Flag1206 = 1206, // 0x000004B6
    Flag1207 = 1207, // 0x000004B7
    Flag1208 = 1208, // 0x000004B8
    Flag1209 = 1209, // 0x000004B9
    Flag1210 = 1210, // 0x000004BA
    Flag1211 = 1211, // 0x000004BB
    /// <summary>
    /// The 1300 block runs from 1300 to 1306.
    /// </summary>
    Flag1300 = 1300, // 0x00000514
    Flag1301 = 1301, // 0x00000515
    Flag1302 = 1302, // 0x00000516
    Flag1303 = 1303, // 0x00000517
    Flag1304 = 1304, // 0x00000518
    Flag1305 = 1305, // 0x00000519
    Flag1306 = 1306, // 0x0000051A
    /// <summary>
    /// The thousands values from 2000 to 6000 are single members with no neighbours.
    /// </summary>
    Flag2000 = 2000, // 0x000007D0
    Flag3000 = 3000, // 0x00000BB8
    Flag4000 = 4000, // 0x00000FA0
    Flag5000 = 5000, // 0x00001388
    Flag6000 = 6000, // 0x00001770
}

#nullable disable
namespace App.Core;

/// <summary>
/// Many values pack a number into the high 16 bits on top of a low 16-bit value. For example,
/// 524289 is 0x00080001, which is (8 &lt;&lt; 16) | 1. Masking with 0xFFFF recovers the low part.
/// </summary>
internal enum ColorFlag
{
    Value0 = 0,
    /// <summary>
    /// 0x00080001 gives a high part of 8 and a low part of 1.
    /// </summary>
    Value524289 = 524289, // 0x00080001
    Value65537 = 65537, // 0x00010001
    Value2 = 2,
    Value29 = 29, // 0x0000001D
    /// <summary>
    /// 0x0005001D gives a high part of 5 and a low part of 29, the same low part as Value29.
    /// </summary>
    Value327709 = 327709, // 0x0005001D
    Value34 = 34, // 0x00000022
    Value23 = 23, // 0x00000017
    Value3 = 3,
    Value524291 = 524291, // 0x00080003
    Value35 = 35, // 0x00000023
    Value4 = 4,
    Value5 = 5,
    Value26 = 26, // 0x0000001A
    Value37 = 37, // 0x00000025
    Value524325 = 524325, // 0x00080025
    Value27 = 27, // 0x0000001B
    Value45 = 45, // 0x0000002D
    Value46 = 46, // 0x0000002E
    Value47 = 47, // 0x0000002F
    Value28 = 28, // 0x0000001C
    /// <summary>
    /// 786442 is (12 &lt;&lt; 16) | 10, and 851978 is (13 &lt;&lt; 16) | 10. They share the low
    /// part 10, but no plain Value10 member exists.
    /// </summary>
    Value786442 = 786442, // 0x000C000A
    Value851978 = 851978, // 0x000D000A
    Value12 = 12, // 0x0000000C
    Value13 = 13, // 0x0000000D
    /// <summary>
    /// This group shares the low part 13, with high parts 1, 7, 3, 5, 4, 8, 10, 9 and 11. For
    /// example, 65549 is 65536 + 13.
    /// </summary>
    Value65549 = 65549, // 0x0001000D
    Value458765 = 458765, // 0x0007000D
    Value196621 = 196621, // 0x0003000D
    Value327693 = 327693, // 0x0005000D
    Value262157 = 262157, // 0x0004000D
    Value524301 = 524301, // 0x0008000D
    Value655373 = 655373, // 0x000A000D
    Value589837 = 589837, // 0x0009000D
    Value720909 = 720909, // 0x000B000D
    Value14 = 14, // 0x0000000E
    Value15 = 15, // 0x0000000F
    /// <summary>
    /// The same set of high parts is repeated over the low part 15.
    /// </summary>
    Value65551 = 65551, // 0x0001000F
    Value458767 = 458767, // 0x0007000F
    Value196623 = 196623, // 0x0003000F
    Value327695 = 327695, // 0x0005000F
    Value262159 = 262159, // 0x0004000F
    Value524303 = 524303, // 0x0008000F
    Value655375 = 655375, // 0x000A000F
    Value589839 = 589839, // 0x0009000F
    Value720911 = 720911, // 0x000B000F
    Value65552 = 65552, // 0x00010010
    Value393232 = 393232, // 0x00060010
    Value65601 = 65601, // 0x00010041
    Value393281 = 393281, // 0x00060041
    Value38 = 38,
    Value524326 = 524326, // 0x00080026
    Value17 = 17, // 0x00000011
    Value18 = 18, // 0x00000012
    Value524306 = 524306, // 0x00080012
    Value65555 = 65555, // 0x00010013
    Value524307 = 524307, // 0x00080013
    /// <summary>
    /// This group has the low part 20 (0x14), with high parts 1 to 10 except 8.
    /// </summary>
    Value65556 = 65556, // 0x00010014
    Value196628 = 196628, // 0x00030014
    Value327700 = 327700, // 0x00050014
    Value262164 = 262164, // 0x00040014
    Value131092 = 131092, // 0x00020014
    Value458772 = 458772, // 0x00070014
    Value589844 = 589844, // 0x00090014
    Value655380 = 655380, // 0x000A0014
    Value393236 = 393236, // 0x00060014
    Value40 = 40, // 0x00000028
    Value43 = 43, // 0x0000002B
    Value44 = 44, // 0x0000002C
    Value41 = 41, // 0x00000029
    Value196614 = 196614, // 0x00030006
    Value262150 = 262150, // 0x00040006
    /// <summary>
    /// 917510 is (14 &lt;&lt; 16) | 6. No plain Value6 exists, only the packed forms.
    /// </summary>
    Value917510 = 917510, // 0x000E0006
    Value196615 = 196615, // 0x00030007
    Value262151 = 262151, // 0x00040007
    Value917511 = 917511, // 0x000E0007
    Value21 = 21, // 0x00000015
    Value22 = 22, // 0x00000016
    Value49 = 49, // 0x00000031
    Value50 = 50, // 0x00000032
    Value64 = 64, // 0x00000040
    Value63 = 63, // 0x0000003F
    Value65602 = 65602, // 0x00010042
    Value65608 = 65608, // 0x00010048
    Value65610 = 65610, // 0x0001004A
    Value65611 = 65611, // 0x0001004B
}

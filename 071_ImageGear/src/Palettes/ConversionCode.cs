#nullable disable
namespace Palettes;

/// <summary>
/// The values from 0 to 10 are implicit, and the groups from 500 onward are explicit. Code519 to
/// Code599, Code602 and Code603 do not exist.
/// </summary>
internal enum ConversionCode
{
    Code0,
    Code1,
    Code2,
    Code3,
    Code4,
    Code5,
    Code6,
    Code7,
    Code8,
    Code9,
    Code10,
    /// <summary>
    /// Explicit 500 starts a new block, so adding a member before it does not shift these values.
    /// </summary>
    Code500 = 500, // 0x000001F4
    Code501 = 501, // 0x000001F5
    Code502 = 502, // 0x000001F6
    Code503 = 503, // 0x000001F7
    Code504 = 504, // 0x000001F8
    Code505 = 505, // 0x000001F9
    Code506 = 506, // 0x000001FA
    Code507 = 507, // 0x000001FB
    Code508 = 508, // 0x000001FC
    Code509 = 509, // 0x000001FD
    Code510 = 510, // 0x000001FE
    Code511 = 511, // 0x000001FF
    Code512 = 512, // 0x00000200
    Code513 = 513, // 0x00000201
    Code514 = 514, // 0x00000202
    Code515 = 515, // 0x00000203
    Code516 = 516, // 0x00000204
    Code517 = 517, // 0x00000205
    Code518 = 518, // 0x00000206
    /// <summary>
    /// Values 602 and 603 have no members.
    /// </summary>
    Code600 = 600, // 0x00000258
    Code601 = 601, // 0x00000259
    Code604 = 604, // 0x0000025C
    Code605 = 605, // 0x0000025D
    Code606 = 606, // 0x0000025E
    Code607 = 607, // 0x0000025F
    Code608 = 608, // 0x00000260
    Code800 = 800, // 0x00000320
}

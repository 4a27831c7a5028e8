/*
 * Action0 to Action14 count up from 0, then the numbering jumps to 516 through 519 and to 600.
 * Those explicit values stay fixed even if members are added earlier.
 */
#nullable disable
namespace Palettes;

internal enum ActionKind
{
    Action0,
    Action1,
    Action2,
    Action3,
    Action4,
    Action5,
    Action6,
    Action7,
    Action8,
    Action9,
    Action10,
    Action11,
    Action12,
    Action13,
    Action14,
    Action516 = 516, // 0x00000204
    Action517 = 517, // 0x00000205
    Action518 = 518, // 0x00000206
    Action519 = 519, // 0x00000207
    Action600 = 600, // 0x00000258
}

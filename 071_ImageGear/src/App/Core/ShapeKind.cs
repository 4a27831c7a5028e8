/*
 * Eight values, each a single bit from 1 to 128, so any combination fits in one byte.
 */
#nullable disable
namespace App.Core;

internal enum ShapeKind
{
    Shape1 = 1,
    Shape2 = 2,
    Shape4 = 4,
    Shape8 = 8,
    Shape16 = 16, // 0x00000010
    Shape32 = 32, // 0x00000020
    Shape64 = 64, // 0x00000040
    Shape128 = 128, // 0x00000080
}

/*
 * Four single-bit values, so any of them can be combined without overlapping.
 */
#nullable disable
namespace Palettes;

internal enum SaveFlags
{
    Flag1 = 1,
    Flag8 = 8,
    Flag16 = 16, // 0x00000010
    Flag65536 = 65536, // 0x00010000
}

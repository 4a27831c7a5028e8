/*
 * Eleven sizes, Size0 to Size10, numbered implicitly from 0.
 */
#nullable disable
namespace Palettes;

internal enum PaperSize
{
    Size0,
    Size1,
    Size2,
    Size3,
    Size4,
    Size5,
    Size6,
    Size7,
    Size8,
    Size9,
    Size10,
}

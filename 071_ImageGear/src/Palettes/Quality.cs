/*
 * Low, Medium and High are 1 to 3, so zero has no name.
 */
#nullable disable
namespace Palettes;

internal enum Quality
{
    Low = 1,
    Medium = 2,
    High = 3,
}

/*
 * Cubic and Smooth share the value 3, so they compare equal and cannot both be case labels.
 */
#nullable disable
namespace Palettes;

internal enum Sampling
{
    Point = 0,
    Box = 1,
    Linear = 2,
    Cubic = 3,
    Smooth = 3,
}

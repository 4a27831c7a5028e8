/*
 * Clockwise is 0, the default, and CounterClockwise is 1.
 */
#nullable disable
namespace Palettes;

internal enum Rotation
{
    Clockwise,
    CounterClockwise,
}

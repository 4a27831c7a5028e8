/*
 * Forward is 0, the default, and Backward is 1.
 */
#nullable disable
namespace Palettes;

internal enum Direction
{
    Forward,
    Backward,
}

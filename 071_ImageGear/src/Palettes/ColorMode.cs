/*
 * Color is 0 and Grayscale is 1, so a default value reads as Color.
 */
#nullable disable
namespace Palettes;

internal enum ColorMode
{
    Color,
    Grayscale,
}

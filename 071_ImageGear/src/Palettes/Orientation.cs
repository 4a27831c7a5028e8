/*
 * Portrait is 0, the default, and Landscape is 1; the annotation interfaces use this type for
 * TextTrimming.
 */
#nullable disable
namespace Palettes;

internal enum Orientation
{
    Portrait,
    Landscape,
}

/*
 * Miter, Round, Bevel and MiterClipped are numbered 0 to 3, with Miter as the default.
 */
#nullable disable
namespace Palettes;

internal enum LineJoin
{
    Miter,
    Round,
    Bevel,
    MiterClipped,
}

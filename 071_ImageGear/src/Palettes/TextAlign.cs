/*
 * The values are 2, 3 and 6, so zero and the gaps between them have no name.
 */
#nullable disable
namespace Palettes;

internal enum TextAlign
{
    Left = 2,
    Center = 3,
    Right = 6,
}

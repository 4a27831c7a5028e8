/*
 * Visible is 1 and Hidden is 2, so a zeroed value is neither.
 */
#nullable disable
namespace Palettes;

internal enum Visibility
{
    Visible = 1,
    Hidden = 2,
}

#nullable disable
namespace Palettes;

/// <summary>
/// Starts at 1, so default(Interpolation) matches no member.
/// </summary>
internal enum Interpolation
{
    Nearest = 1,
    Bilinear = 2,
    Bicubic = 3,
}

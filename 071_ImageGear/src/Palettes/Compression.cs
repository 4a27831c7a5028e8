#nullable disable
namespace Palettes;

/// <summary>
/// None is 0, the default.
/// </summary>
internal enum Compression
{
    None,
    Fast,
    Best,
}

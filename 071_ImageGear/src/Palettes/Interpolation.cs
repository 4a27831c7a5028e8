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

    // BinaryStream.FromBuffer and OpenFile take it as the file access (the FileAccess numbers:
    // 1 read, 2 write, 3 both); these are the spellings the callers use.
    A = Nearest,
    ReadOnly = Nearest,
    None = Nearest,
    Intel = Nearest,
    ReadWrite = Bicubic,
    a = Bicubic,
    Default = Bicubic,
}

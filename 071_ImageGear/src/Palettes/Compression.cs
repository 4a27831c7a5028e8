#nullable disable
namespace Palettes;

/// <summary>
/// None is 0, the default. BinaryStream.Seek takes it as the seek origin: 0 the start, 1 the
/// current position, 2 the end (the SeekOrigin numbers); the other names are the spellings the
/// callers use for them.
/// </summary>
internal enum Compression
{
    None,
    Fast,
    Best,

    Begin = None,
    Start = None,
    Set = None,
    A = None,
    Current = Fast,
    a = Fast,
    B = Fast,
    End = Best,
}

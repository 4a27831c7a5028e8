#nullable disable
namespace App.Core;

/// <summary>
/// Starts at 1, so default(PageMode) is 0 and matches no named member.
/// </summary>
internal enum PageMode
{
    Mode1 = 1,
    Mode2 = 2,
    Mode3 = 3,

    // The flags the format handlers test: 1 read the metadata (the header only, as
    // ImGearFileFormats asks with Info), 2 read the pixels. The full load that ImGearFileFormats
    // asks for with None reads both, so None is 3.
    A = Mode1,
    LoadMetadata = Mode1,
    Info = Mode1,
    a = Mode2,
    LoadImage = Mode2,
    None = Mode3,
}

using System;

#nullable disable
namespace Palettes;

/// <summary>
/// All is 783 (0x30F), which is 1+2+4+8+256+512, every named bit. Add any new bit to All as well.
/// </summary>
[Flags]
internal enum Permissions
{
    Read = 1,
    Write = 2,
    Execute = 4,
    Delete = 8,
    Print = 256, // 0x00000100
    Copy = 512, // 0x00000200
    All = 783, // 0x0000030F
    // what a vector page can do itself (ImGearVectorPage.Capabilities), asked by the processing
    // verifier and the thumbnail maker; a page lacking one is rasterized or refused
    None = 0,
    Rotate = 16,
    Flip = 32,
    Crop = 64,
    Resize = 128,
    Thumbnail = 1024,
    VECTOR = 2048,
}

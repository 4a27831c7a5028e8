#nullable disable
namespace Palettes;

/// <summary>
/// Starts at 1, so 0 is unnamed.
/// </summary>
internal enum Alignment
{
    Near = 1,
    Far = 2,
    // the name the licence validator's version check uses
    AlignEnd = Far,
}

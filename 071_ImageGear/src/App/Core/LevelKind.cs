#nullable disable
namespace App.Core;

/// <summary>
/// Implicit values from 0 to 4.
/// </summary>
internal enum LevelKind
{
    Level0,
    Level1,
    Level2,
    Level3,
    Level4,
    // the names ConversionMatcher ranks by (lower ranks better)
    Exact = Level0,
    Close = Level1,
    Reduced = Level2,
    Partial = Level3,
    Unsupported = Level4,
}

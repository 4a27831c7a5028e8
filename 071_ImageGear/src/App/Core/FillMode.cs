#nullable disable
namespace App.Core;

/// <summary>
/// Implicit values from 0 to 6, so default(FillMode) is Fill0.
/// </summary>
internal enum FillMode
{
    Fill0,
    Fill1,
    Fill2,
    Fill3,
    Fill4,
    Fill5,
    Fill6,
    // the names ConversionMatcher's table uses: indexed, grey, RGB, the other spaces, none
    Secondary = Fill0,
    Primary = Fill1,
    Quaternary = Fill3,
    Other = Fill4,
    Unknown = Fill5,
}

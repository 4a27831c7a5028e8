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
}

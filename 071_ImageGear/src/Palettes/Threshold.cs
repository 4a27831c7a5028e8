/*
 * Nine levels, Level0 to Level8, each equal to its suffix.
 */
#nullable disable
namespace Palettes;

internal enum Threshold
{
    Level0,
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8,
}

/*
 * Six channel groupings numbered 0 to 5 as plain values, not bit flags.
 */
namespace ImageGear.Core;

public enum ImGearChannelGroups
{
    COLOR = 0,
    ALPHA = 1,
    EXTRA = 2,
    COLOR_ALPHA = 3,
    ALPHA_EXTRA = 4,
    ALL = 5
}

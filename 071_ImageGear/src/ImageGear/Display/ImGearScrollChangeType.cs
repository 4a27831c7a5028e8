/*
 * Kinds of scroll change: page scrolled, bar enabled changed, or bar visibility changed.
 */
namespace ImageGear.Display
{
	public enum ImGearScrollChangeType
	{
		PageScrolled,
		ScrollBarEnabledChanged,
		ScrollBarVisibleChanged
	}
}

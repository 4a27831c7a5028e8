/*
 * Scroll bar modes: ENABLE is 1, DISABLE is implicitly 2 and AUTO is 128.
 */
namespace ImageGear.Display
{
	public enum ImGearScrollBarModes
	{
		SCROLLBAR_AUTO = 128,
		SCROLLBAR_ENABLE = 1,
		SCROLLBAR_DISABLE
	}
}

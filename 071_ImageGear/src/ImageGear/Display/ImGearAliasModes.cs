/*
 * Anti-aliasing methods numbered 0 to 3, with NONE as the default.
 */
namespace ImageGear.Display
{
	public enum ImGearAliasModes
	{
		NONE,
		SCALE_TO_GRAY,
		PRESERVE_BLACK,
		PRESERVE_WHITE
	}
}

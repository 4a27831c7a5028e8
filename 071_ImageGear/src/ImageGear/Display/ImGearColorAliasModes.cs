/*
 * Colour anti-aliasing: NONE, the zero default, or INTERPOLATE.
 */
namespace ImageGear.Display
{
	public enum ImGearColorAliasModes
	{
		NONE,
		INTERPOLATE
	}
}

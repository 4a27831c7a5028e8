/*
 * Resampling method: NONE, the zero default, or BILINEAR.
 */
namespace ImageGear.Display
{
	public enum ImGearResampleModes
	{
		NONE,
		BILINEAR
	}
}

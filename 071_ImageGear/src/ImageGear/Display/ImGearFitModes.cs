/*
 * How a page fits the device; FIT_TO_DEVICE is zero and so the default.
 */
namespace ImageGear.Display
{
	public enum ImGearFitModes
	{
		FIT_TO_DEVICE,
		FIT_TO_WIDTH,
		FIT_TO_HEIGHT,
		ACTUAL_SIZE
	}
}

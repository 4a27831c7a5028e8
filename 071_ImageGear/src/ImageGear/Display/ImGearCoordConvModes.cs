/*
 * Direction of a coordinate conversion: image to device, or device to image.
 */
namespace ImageGear.Display
{
	public enum ImGearCoordConvModes
	{
		IMAGE_TO_DEVICE,
		DEVICE_TO_IMAGE
	}
}

namespace ImageGear.Display
{
	public enum ImGearBackgroundModes
	{
		NONE,
		UNDER_IMAGE,
		BEYOND_IMAGE
	}
}

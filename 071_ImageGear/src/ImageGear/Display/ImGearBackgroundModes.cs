namespace ImageGear.Display
{
	public enum ImGearBackgroundModes
	{
		NONE,
		UNDER_IMAGE,
		BEYOND_IMAGE,
		/// <summary>The background colour is drawn under and beyond the image (the display's default).</summary>
		Constant = UNDER_IMAGE | BEYOND_IMAGE
	}
}

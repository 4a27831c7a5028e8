namespace ImageGear.Display
{
	public enum ImGearScrollBarType
	{
		HORIZONTAL = 1,
		VERTICAL
	}
}

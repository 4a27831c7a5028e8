namespace ImageGear.Display
{
	public enum ImGearAlignmentVModes
	{
		TOP,
		CENTER,
		BOTTOM
	}
}

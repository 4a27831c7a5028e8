namespace ImageGear.Display
{
	public enum ImGearScrollBarType
	{
		HORIZONTAL = 1,
		VERTICAL,
		// the spellings the WinForms and WPF controls (055, 060) use
		Horizontal = HORIZONTAL,
		Vertical = VERTICAL
	}
}

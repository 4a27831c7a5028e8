namespace ImageGear.Display
{
	public enum ImGearAlignmentVModes
	{
		TOP,
		CENTER,
		BOTTOM,
		/// <summary>The bits of the vertical alignment, for masking it out of a combined value.</summary>
		MASK = 15
	}
}

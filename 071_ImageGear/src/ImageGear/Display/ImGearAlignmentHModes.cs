namespace ImageGear.Display
{
	public enum ImGearAlignmentHModes
	{
		LEFT,
		/// <summary>
		/// Horizontal values are 0, 16 and 32, not 0, 1 and 2 as in the vertical enum, so the two
		/// must not be cast into each other.
		/// </summary>
		CENTER = 16,
		RIGHT = 32,
		/// <summary>The bits of the horizontal alignment (CENTER and RIGHT), for masking it out of a combined value.</summary>
		MASK = 48
	}
}

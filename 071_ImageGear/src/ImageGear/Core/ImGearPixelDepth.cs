namespace ImageGear.Core
{
	/// <summary>The storage widths of unsigned samples, in bits.</summary>
	public enum ImGearPixelDepth
	{
		UnsignedByte = 8,
		UnsignedShort = 16,
		UnsignedInteger = 32
	}
}

/*
 * Declares the four compass directions used by the XMP EXIF GPS code.
 */
namespace ImageGear.Formats.XMP.EXIF
{
	public enum ImGearXMPGPSDirection
	{
		North,
		South,
		East,
		West,
	}
}

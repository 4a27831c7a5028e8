/*
 * Which handle a resize drags: an edge, a corner, or a point.
 */
namespace ImageGear.ART.Forms
{
	public enum ImGearARTFormsResizeType
	{
		West,
		East,
		North,
		South,
		NorthWest,
		SouthWest,
		NorthEast,
		SouthEast,
		Point
	}
}

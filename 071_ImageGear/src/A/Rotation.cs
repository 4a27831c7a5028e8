/*
 * Quarter-turn rotations numbered 0 to 3, with None as the default.
 */
namespace A
{
	internal enum Rotation
	{
		None,
		Rotate90,
		Rotate180,
		Rotate270
	}
}

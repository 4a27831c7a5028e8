/*
 * Scroll axes 1 and 2, the same numbers as ImGearScrollBarType; zero names neither.
 */
namespace A
{
	internal enum ScrollDirection
	{
		Horizontal = 1,
		Vertical
	}
}

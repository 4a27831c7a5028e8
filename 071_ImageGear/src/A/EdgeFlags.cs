/*
 * Edge bits, with Top implicitly 2; Horizontal and Vertical reuse the values of Right and Bottom.
 */
namespace A
{
	internal enum EdgeFlags
	{
		Left = 1,
		Top,
		Right = 4,
		Bottom = 8,
		Horizontal = 4,
		Vertical = 8
	}
}

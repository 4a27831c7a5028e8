/*
 * Quality levels numbered 1 to 3, so the default zero names no level.
 */
namespace A
{
	internal enum RenderQuality
	{
		Low = 1,
		Medium,
		High
	}
}

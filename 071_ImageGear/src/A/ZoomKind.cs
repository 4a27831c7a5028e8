/*
 * Zoom kinds Fixed, Fit and Custom, numbered 1 to 3.
 */
namespace A
{
	internal enum ZoomKind
	{
		Fixed = 1,
		Fit,
		Custom
	}
}

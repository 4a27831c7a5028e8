/*
 * Object kinds numbered explicitly from 0 to 10; None is the default.
 */
namespace SharpVectors.Runtime;

internal enum SvgObjectType
{
	None = 0,
	Link = 1,
	Text = 2,
	Circle = 3,
	Ellipse = 4,
	Rect = 5,
	Polyline = 6,
	Polygon = 7,
	Marker = 8,
	Image = 9,
	Group = 10,
}

/*
 * Exposes a bounds rectangle as one read-only IImGearRectangle property.
 */
using ImageGear.Core;

namespace A
{
	internal interface IBoundsProvider
	{
		IImGearRectangle Bounds { get; }
	}
}

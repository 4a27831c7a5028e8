/*
 * Bits naming what changed in a display; no member uses 64.
 */
namespace A
{
	internal enum UpdateFlags
	{
		Layout = 1,
		Lut = 2,
		Background = 4,
		Orientation = 8,
		Resampling = 16,
		AntiAliasing = 32,
		Page = 128
	}
}

/*
 * Mutable zoom component: a double value and whether it is fixed.
 */
namespace ImageGear.Display
{
	public struct ImGearZoomComponentInfo
	{
		public bool Fixed;

		public double Value;
	}
}

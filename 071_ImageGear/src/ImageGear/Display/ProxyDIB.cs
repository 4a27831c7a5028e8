using ImageGear.Core;

namespace ImageGear.Display
{
	/// <summary>
	/// A DIB that stands in for another one's pixels; the display gives such a DIB no colour
	/// interpolation of its own (ImGearPageDisplay.GetInterpolationOptions). No page kind of the core
	/// makes one.
	/// </summary>
	internal abstract class ProxyDIB : ImGearDIB
	{
		protected ProxyDIB(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths)
			: base(width, height, colorSpace, channelDepths)
		{
		}
	}
}

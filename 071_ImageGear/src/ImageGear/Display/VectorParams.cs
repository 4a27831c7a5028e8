using System;
using ImageGear.Core;
using A;

namespace ImageGear.Display
{
	/// <summary>
	/// What ImGearPageDisplay hands a vector page to draw itself (ImGearVectorPage.DrawVector): the device,
	/// the page's rectangle on it, its orientation, the clip in device pixels, the background and the window.
	/// </summary>
	internal class VectorParams
	{
		public MBB Device;
		public ImGearRectangle DrawRectangle;
		public ImGearOrientationModes Orientation;
		public ImGearRectangle ClipRectangle;
		public int BackgroundRed;
		public int BackgroundGreen;
		public int BackgroundBlue;
		public bool UseBackground;
		public IntPtr WindowHandle;

		public VectorParams(MBB device, ImGearRectangle drawRectangle, ImGearOrientationModes orientation)
		{
			Device = device;
			DrawRectangle = drawRectangle;
			Orientation = orientation;
		}
	}
}

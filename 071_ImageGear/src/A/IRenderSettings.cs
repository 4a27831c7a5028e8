/*
 * Everything a render call needs: surface and handle, and the image, device and clip rectangles,
 * which are read-only here. It also carries orientation, a three-byte background colour switched
 * by UseBackground, a byte lookup table and an x/y offset.
 */
using System;
using ImageGear.Core;

namespace A
{
	internal interface IRenderSettings
	{
		IDrawingSurface Surface { get; set; }

		IImGearRectangle ImageRect { get; }

		IImGearRectangle DeviceRect { get; }

		IImGearRectangle ClipRect { get; }

		ImGearOrientationModes Orientation { get; set; }

		IntPtr Handle { get; set; }

		byte BackgroundRed { get; set; }

		byte BackgroundGreen { get; set; }

		byte BackgroundBlue { get; set; }

		bool UseBackground { get; set; }

		byte[] LookupTable { get; set; }

		int OffsetX { get; set; }

		int OffsetY { get; set; }
	}
}

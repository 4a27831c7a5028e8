/*
 * Wraps a drawing target: rectangle fills, image draws, page unit, bounds and DPI. GetHdc hands
 * out a device-context handle that goes back through ReleaseHdc.
 */
using System;
using System.Drawing;
using ImageGear.Core;

namespace A
{
	internal interface IDrawingSurface
	{
		void FillRectangle(Color color, int x, int y, int width, int height);

		GraphicsUnit PageUnit { get; set; }

		void DrawImage(Image image, int x, int y);

		ImGearRectangle Bounds { get; }

		IntPtr GetHdc();

		void ReleaseHdc(IntPtr hdc);

		float DpiX { get; }

		float DpiY { get; }
	}
}

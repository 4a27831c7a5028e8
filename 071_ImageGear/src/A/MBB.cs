using System;
using System.Drawing;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// A drawing device the page display draws on: Z its Graphics, J fills a rectangle, K the page unit,
	/// L and M the horizontal and vertical resolution in dots per metre, N draws an image, O and P take and
	/// hand back the device context, Q the bounds to draw in.
	/// </summary>
	internal interface MBB
	{
		Graphics Z();

		void J(Color color, int x, int y, int width, int height);

		GraphicsUnit K { get; set; }

		float L { get; }

		float M { get; }

		void N(Image image, int x, int y);

		IntPtr O();

		void P(IntPtr hdc);

		ImGearRectangle Q { get; }
	}
}

using System;

using ImageGear.Core;

namespace App.ByteConversion
{
	/// <summary>
	/// What a page goes through when it is written without a license: a copy of the page crossed from
	/// corner to corner (every channel of the pixels on both diagonals set to 0) takes its place.
	/// The page itself is left as it is.
	/// </summary>
	internal static class W
	{
		internal static ImGearPage a(ImGearRasterPage page)
		{
			ImGearRasterPage stamped = (ImGearRasterPage)page.Clone();
			int width = stamped.DIB.Width;
			int height = stamped.DIB.Height;
			int steps = Math.Max(width, height);
			for (int i = 0; i < steps; i++)
			{
				int x = steps > 1 ? (int)((long)i * (width - 1) / (steps - 1)) : 0;
				int y = steps > 1 ? (int)((long)i * (height - 1) / (steps - 1)) : 0;
				Clear(stamped, x, y);
				Clear(stamped, width - 1 - x, y);
			}
			return stamped;
		}

		internal static TPage A<TPage>(TPage page, IPageProvider<TPage> provider) where TPage : ImGearPage
		{
			return provider.Provide(page, delegate (ImGearRasterPage rasterPage) { return (ImGearRasterPage)a(rasterPage); });
		}

		private static void Clear(ImGearRasterPage page, int x, int y)
		{
			ImGearPixel pixel = page.DIB.GetPixelCopy(x, y);
			for (int channel = 0; channel < pixel.ChannelCount; channel++)
			{
				pixel[channel] = 0;
			}
			page.DIB.UpdatePixelFrom(x, y, pixel);
		}
	}
}

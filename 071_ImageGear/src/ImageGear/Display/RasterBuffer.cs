using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Display
{
	/// <summary>
	/// A band of rendered pixels: <see cref="Height"/> rows of <see cref="Width"/> pixels, rows
	/// one after the other without padding.
	/// </summary>
	internal abstract class RasterBuffer
	{
		private readonly int width;
		private readonly int height;
		private readonly byte[] data;

		protected RasterBuffer(int width, int height, int bytesPerPixel)
		{
			this.width = width;
			this.height = height;
			data = new byte[width * height * bytesPerPixel];
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		/// <summary>The pixel bytes.</summary>
		public byte[] Data
		{
			get { return data; }
		}

		/// <summary>The number of pixel bytes.</summary>
		public int Length
		{
			get { return data.Length; }
		}

		/// <summary>
		/// The bits a rendered pixel of an image of this colour space and depths takes: 32 for
		/// 32-bit images with alpha, which keep their alpha, and 24 (RGB) for all others.
		/// </summary>
		public static int CalculateBitsPerPixel(ImGearColorSpace colorSpace, int[] channelDepths, ImGearInterpolationOptions options, ImageScaleMode scaleMode)
		{
			int bits = 0;
			foreach (int depth in channelDepths)
			{
				bits += depth;
			}
			return colorSpace.ContainsAlpha && bits == 32 ? 32 : 24;
		}
	}

	/// <summary>A band of 32-bit pixels: blue, green, red and alpha bytes, as 32-bit ARGB bitmaps hold them.</summary>
	internal sealed class Rgba32RasterBuffer : RasterBuffer
	{
		public Rgba32RasterBuffer(int width, int height)
			: base(width, height, 4)
		{
		}
	}
}

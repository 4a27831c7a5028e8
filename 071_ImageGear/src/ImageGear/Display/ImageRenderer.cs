using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using ImageGear.Core;
using ImageGear.Processing;

namespace ImageGear.Display
{
	/// <summary>
	/// Renders a band of a raster image for the page display. BuildImage takes the image, the part of it shown
	/// (image rectangle), where that part lands on the device (draw rectangle) and the device rectangle of the band
	/// (clip rectangle); CreateBitmap then makes the band's 24-bit bitmap and CreateArtImage its 32-bit one with
	/// alpha. Each device pixel takes the image pixel it maps to (nearest neighbour) or the blend of the four around
	/// it (bilinear). Grey and indexed values go through the page's LUT where it has one, the channels of the
	/// others through the display's multichannel LUT; hidden display channels are drawn as 0. Device pixels of the
	/// band outside the draw rectangle take the background colour. The colour profile is not applied.
	/// </summary>
	internal static class ImageRenderer
	{
		/// <summary>The rows of the clip rectangle a band renders.</summary>
		internal sealed class RenderBand
		{
			public ImGearRectangle Rectangle;

			/// <summary>The number of rows rendered; 0 or less renders the whole clip rectangle.</summary>
			public int Height;

			/// <summary>The offset of the band, in rows, from the first band.</summary>
			public int Position;
		}

		internal sealed class RenderRequest
		{
			public RenderBand Band = new RenderBand();
		}

		internal sealed class RenderState
		{
			public RenderRequest Request = new RenderRequest();

			internal ImGearDIB Dib;
			internal ImGearRectangle ImageRectangle;
			internal ImGearRectangle DrawRectangle;
			internal ImGearRectangle ClipRectangle;
			internal ImGearInterpolationOptions Interpolation;
			internal ImageScaleMode ScaleMode;
			internal int ResolutionX;
			internal int ResolutionY;

			public void BuildImage(ImGearDIB dib, ImGearRectangle imageRect, ImGearRectangle drawRect, ImGearRectangle clipRect,
				ImGearInterpolationOptions interpolation, ImageScaleMode scaleMode, int resolutionX, int resolutionY)
			{
				Dib = dib;
				ImageRectangle = new ImGearRectangle(imageRect);
				DrawRectangle = new ImGearRectangle(drawRect);
				ClipRectangle = new ImGearRectangle(clipRect);
				Interpolation = interpolation;
				ScaleMode = scaleMode;
				ResolutionX = resolutionX;
				ResolutionY = resolutionY;
			}
		}

		internal static RenderState CreateState()
		{
			return new RenderState();
		}

		/// <summary>The band as a 24-bit bitmap, or null when nothing was built or the band is empty.</summary>
		internal static Bitmap CreateBitmap(RenderState state, ImGearLUT lut, ImGearMultichannelLUT rasterLut, IImGearRGBQuad background,
			ImGearDisplayChannels channels, ImGearColorProfile colorProfile)
		{
			int width, height;
			if (!GetBandSize(state, out width, out height))
			{
				return null;
			}
			int[] rgba = new int[4];
			byte[] row = new byte[width * 3];
			Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
			try
			{
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						if (!RenderPixel(state, x, y, lut, rasterLut, channels, rgba))
						{
							rgba[0] = background != null ? background.Red : 0;
							rgba[1] = background != null ? background.Green : 0;
							rgba[2] = background != null ? background.Blue : 0;
						}
						row[x * 3] = (byte)rgba[2];
						row[x * 3 + 1] = (byte)rgba[1];
						row[x * 3 + 2] = (byte)rgba[0];
					}
					Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row.Length);
				}
			}
			finally
			{
				bitmap.UnlockBits(data);
			}
			return bitmap;
		}

		/// <summary>
		/// The band as blue, green, red and alpha bytes, for images with an alpha channel; null for others. Device
		/// pixels outside the draw rectangle are transparent.
		/// </summary>
		internal static RasterBuffer CreateArtImage(RenderState state, ImGearLUT lut, ImGearMultichannelLUT rasterLut, ImGearDisplayChannels channels)
		{
			int width, height;
			if (!GetBandSize(state, out width, out height) || !state.Dib.ColorSpace.ContainsAlpha)
			{
				return null;
			}
			Rgba32RasterBuffer buffer = new Rgba32RasterBuffer(width, height);
			byte[] bytes = buffer.Data;
			int[] rgba = new int[4];
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					int offset = (y * width + x) * 4;
					if (RenderPixel(state, x, y, lut, rasterLut, channels, rgba))
					{
						bytes[offset] = (byte)rgba[2];
						bytes[offset + 1] = (byte)rgba[1];
						bytes[offset + 2] = (byte)rgba[0];
						bytes[offset + 3] = (byte)rgba[3];
					}
				}
			}
			return buffer;
		}

		private static bool GetBandSize(RenderState state, out int width, out int height)
		{
			width = state.ClipRectangle.Width;
			height = state.ClipRectangle.Height;
			if (state.Request != null && state.Request.Band.Height > 0 && state.Request.Band.Height < height)
			{
				height = state.Request.Band.Height;
			}
			return state.Dib != null && width > 0 && height > 0 && !state.DrawRectangle.IsEmpty() && !state.ImageRectangle.IsEmpty();
		}

		/// <summary>
		/// The 8-bit red, green, blue and alpha of band pixel (x, y); false when it lies outside the draw rectangle.
		/// </summary>
		private static bool RenderPixel(RenderState state, int x, int y, ImGearLUT lut, ImGearMultichannelLUT rasterLut,
			ImGearDisplayChannels channels, int[] rgba)
		{
			ImGearRectangle draw = state.DrawRectangle;
			ImGearRectangle image = state.ImageRectangle;
			int deviceX = state.ClipRectangle.Left + x;
			int deviceY = state.ClipRectangle.Top + y;
			if (deviceX < draw.Left || deviceX > draw.Right || deviceY < draw.Top || deviceY > draw.Bottom)
			{
				return false;
			}
			// The centre of the device pixel, in image pixels.
			double imageX = image.Left + (deviceX - draw.Left + 0.5) * image.Width / draw.Width - 0.5;
			double imageY = image.Top + (deviceY - draw.Top + 0.5) * image.Height / draw.Height - 0.5;
			if (state.ScaleMode == ImageScaleMode.Bilinear)
			{
				int x0 = (int)Math.Floor(imageX);
				int y0 = (int)Math.Floor(imageY);
				double fx = imageX - x0;
				double fy = imageY - y0;
				int[] c00 = new int[4], c10 = new int[4], c01 = new int[4], c11 = new int[4];
				SampleRgba(state, image, x0, y0, lut, rasterLut, channels, c00);
				SampleRgba(state, image, x0 + 1, y0, lut, rasterLut, channels, c10);
				SampleRgba(state, image, x0, y0 + 1, lut, rasterLut, channels, c01);
				SampleRgba(state, image, x0 + 1, y0 + 1, lut, rasterLut, channels, c11);
				for (int i = 0; i < 4; i++)
				{
					double top = c00[i] + (c10[i] - c00[i]) * fx;
					double bottom = c01[i] + (c11[i] - c01[i]) * fx;
					rgba[i] = (int)Math.Round(top + (bottom - top) * fy);
				}
			}
			else
			{
				SampleRgba(state, image, (int)Math.Round(imageX), (int)Math.Round(imageY), lut, rasterLut, channels, rgba);
			}
			return true;
		}

		/// <summary>The 8-bit red, green, blue and alpha of image pixel (x, y), the position held inside the image rectangle.</summary>
		private static void SampleRgba(RenderState state, ImGearRectangle image, int x, int y, ImGearLUT lut, ImGearMultichannelLUT rasterLut,
			ImGearDisplayChannels channels, int[] rgba)
		{
			ImGearDIB dib = state.Dib;
			x = Math.Max(image.Left, Math.Min(image.Right, Math.Max(0, Math.Min(dib.Width - 1, x))));
			y = Math.Max(image.Top, Math.Min(image.Bottom, Math.Max(0, Math.Min(dib.Height - 1, y))));
			ImGearPixel pixel = dib.GetPixelCopy(x, y);
			int[] depths = dib.ChannelDepths;
			ImGearColorSpaceIDs color = dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
			int colorChannels = Math.Min(dib.ColorSpace.ColorChannelCount, pixel.ChannelCount);
			rgba[3] = 255;
			if (dib.ColorSpace.ContainsAlpha && dib.ColorSpace.AlphaIndex >= 0 && dib.ColorSpace.AlphaIndex < pixel.ChannelCount)
			{
				rgba[3] = ToByte(ChannelValue(pixel, dib.ColorSpace.AlphaIndex, channels), depths[dib.ColorSpace.AlphaIndex]);
			}
			if (color == ImGearColorSpaceIDs.I)
			{
				int index = ChannelValue(pixel, 0, channels);
				if (lut != null)
				{
					index = lut[index];
				}
				ImGearRGBQuad[] palette = dib.Palette;
				if (palette != null && index >= 0 && index < palette.Length)
				{
					rgba[0] = palette[index].Red;
					rgba[1] = palette[index].Green;
					rgba[2] = palette[index].Blue;
				}
				else
				{
					rgba[0] = rgba[1] = rgba[2] = 0;
				}
				return;
			}
			if (colorChannels <= 1)
			{
				int value = ChannelValue(pixel, 0, channels);
				int depth = depths[0];
				if (lut != null)
				{
					value = lut[value];
					depth = lut.OutputDepth;
				}
				rgba[0] = rgba[1] = rgba[2] = ToByte(value, depth);
				return;
			}
			int[] values = new int[colorChannels];
			for (int c = 0; c < colorChannels; c++)
			{
				int value = ChannelValue(pixel, c, channels);
				int depth = depths[c];
				if (rasterLut != null && c < rasterLut.ChannelCount && rasterLut[c] != null)
				{
					value = rasterLut[c][value];
					depth = rasterLut[c].OutputDepth;
				}
				values[c] = ToByte(value, depth);
			}
			switch (color)
			{
				case ImGearColorSpaceIDs.CMYK:
					int k = colorChannels > 3 ? values[3] : 0;
					rgba[0] = Math.Max(0, 255 - values[0] - k);
					rgba[1] = Math.Max(0, 255 - values[1] - k);
					rgba[2] = Math.Max(0, 255 - values[2] - k);
					break;
				case ImGearColorSpaceIDs.CMY:
					rgba[0] = 255 - values[0];
					rgba[1] = 255 - values[1];
					rgba[2] = 255 - values[2];
					break;
				case ImGearColorSpaceIDs.YCbCr:
				case ImGearColorSpaceIDs.YUV:
					double luma = values[0], cb = values[1] - 128, cr = values[2] - 128;
					rgba[0] = Clamp(luma + 1.402 * cr);
					rgba[1] = Clamp(luma - 0.344136 * cb - 0.714136 * cr);
					rgba[2] = Clamp(luma + 1.772 * cb);
					break;
				default:
					rgba[0] = values[0];
					rgba[1] = values[Math.Min(1, colorChannels - 1)];
					rgba[2] = values[Math.Min(2, colorChannels - 1)];
					break;
			}
		}

		private static int ChannelValue(ImGearPixel pixel, int channel, ImGearDisplayChannels channels)
		{
			if (channels != null && channel < channels.Count && !channels[channel].Visible)
			{
				return 0;
			}
			return pixel[channel];
		}

		private static int ToByte(int value, int depth)
		{
			if (depth <= 0 || depth == 8)
			{
				return Math.Max(0, Math.Min(255, value));
			}
			long max = (1L << Math.Min(depth, 32)) - 1;
			return (int)(Math.Max(0L, Math.Min(max, (long)value)) * 255 / max);
		}

		private static int Clamp(double value)
		{
			return (int)Math.Max(0, Math.Min(255, Math.Round(value)));
		}
	}
}

using System;
using System.Runtime.InteropServices;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Exports a 1-bit page as a packed device-independent bitmap in unmanaged memory, the form the
	/// engine's AnalyzeGDIObject takes: a 40-byte BITMAPINFOHEADER, the two palette entries, then
	/// the rows bottom-up, each padded to four bytes. The caller frees the block with IEB.L.
	/// </summary>
	internal class JEB
	{
		private const int HeaderSize = 40;
		private const int PaletteSize = 2 * 4;

		/// <summary>
		/// Returns IntPtr.Zero for a page that is not 1-bit.
		/// </summary>
		internal IntPtr A(ImGearRasterPage page)
		{
			ImGearDIB dib = ((ImGearPage)page).DIB;
			if (dib.BitDepth != 1)
				return IntPtr.Zero;
			int width = dib.Width;
			int height = dib.Height;
			int stride = ((width + 31) / 32) * 4;
			byte[] block = new byte[HeaderSize + PaletteSize + stride * height];
			WriteInt(block, 0, HeaderSize);
			WriteInt(block, 4, width);
			WriteInt(block, 8, height);
			block[12] = 1;  // planes
			block[14] = 1;  // bits per pixel
			WriteInt(block, 20, stride * height);
			WriteInt(block, 24, (int)(dib.GetResolutionX() / 0.0254 + 0.5));
			WriteInt(block, 28, (int)(dib.GetResolutionY() / 0.0254 + 0.5));
			WriteInt(block, 32, 2);
			// Without a palette, 0 is black and 1 is white.
			ImGearRGBQuad[] palette = dib.Palette;
			for (int i = 0; i < 2; i++)
			{
				int offset = HeaderSize + i * 4;
				if (palette != null && palette.Length > i)
				{
					block[offset] = palette[i].Blue;
					block[offset + 1] = palette[i].Green;
					block[offset + 2] = palette[i].Red;
				}
				else
				{
					byte level = (byte)(i == 0 ? 0 : 255);
					block[offset] = block[offset + 1] = block[offset + 2] = level;
				}
			}
			byte[] row = new byte[stride];
			for (int y = 0; y < height; y++)
			{
				Array.Clear(row, 0, stride);
				ImGearArrayRef raster = dib.GetRaster(y);
				if (raster.Content is int[])
					Palettes.PixelRowUtil.PackToBytes((int[])raster.Content, row, 0, (width + 7) / 8);
				else
					Array.Copy((byte[])raster.Content, raster.Offset, row, 0, (width + 7) / 8);
				Array.Copy(row, 0, block, HeaderSize + PaletteSize + (height - 1 - y) * stride, stride);
			}
			IntPtr handle = Marshal.AllocHGlobal(block.Length);
			Marshal.Copy(block, 0, handle, block.Length);
			return handle;
		}

		private static void WriteInt(byte[] block, int offset, int value)
		{
			block[offset] = (byte)value;
			block[offset + 1] = (byte)(value >> 8);
			block[offset + 2] = (byte)(value >> 16);
			block[offset + 3] = (byte)(value >> 24);
		}
	}

	/// <summary>
	/// Releases the native bitmaps JEB hands out.
	/// </summary>
	internal static class IEB
	{
		internal static void L(IntPtr dib)
		{
			Marshal.FreeHGlobal(dib);
		}
	}
}

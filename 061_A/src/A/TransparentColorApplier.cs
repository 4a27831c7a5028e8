/*
 * Replaces an Image's bitmap with a Pbgra32 copy in which every pixel matching a given RGB color
 * becomes fully transparent. Apply picks one of three converters from the source pixel format.
 * Each converter walks the rows from bottom to top, reading a row, rewriting its pixels in B,G,R,A
 * order and writing the row back, then freezes the result. A non-bitmap source or an unhandled
 * format leaves the Image untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace A {
  internal class TransparentColorApplier {
    private Image image;
    private Color transparentColor;

    public TransparentColorApplier(Image image, Color transparentColor) {
      this.image = image;
      this.transparentColor = transparentColor;
    }

    /// <summary>
    /// Returns true only when the source has one of the five handled formats and the Image's Source
    /// was replaced.
    /// </summary>
    public bool Apply() {
      if (image.Source is BitmapSource) {
        BitmapSource bs = image.Source as BitmapSource;
        BitmapSource bitmap = null;
        if (bs.Format == PixelFormats.Indexed8) {
          bitmap = ConvertIndexed8(bs);
        } else if (bs.Format == PixelFormats.Pbgra32) {
          bitmap = ConvertPbgra32(bs);
        } else if (bs.Format == PixelFormats.Bgr24 ||
                   bs.Format == PixelFormats.Rgb24 ||
                   bs.Format == PixelFormats.Bgr32) {
          bitmap = ConvertRgb(bs);
        }
        if (bitmap != null) {
          image.BeginInit();
          image.Source = bitmap;
          image.EndInit();

          return true;
        }
      }

      return false;
    }
    private BitmapSource ConvertIndexed8(BitmapSource source) {
      int z = source.PixelHeight;
      int w = source.PixelWidth;

      // Rounds the row stride up to a multiple of 4 bytes: width 10 gives 80 bits, (80+31) & ~31 =
      // 96 bits, which is 12 bytes.
      int c = (((w * 8) + 31) & (~31)) >> 3;
      byte[] pixels = new byte[c];
      byte[] buffer = new byte[w * 4];
      BitmapPalette palette = source.Palette;
      // Starts at the last row. The same rectangle is used to read the source row and to write the
      // output row, so each row keeps its position as the loop moves upward.
      Int32Rect destrect = new Int32Rect(0, z - 1, w, 1);

      WriteableBitmap bitmap = new WriteableBitmap(w, z, source.DpiX, source.DpiY, PixelFormats.Pbgra32,
                                                   null);

      for (int i = 0; i < z; i++) {
        source.CopyPixels(destrect, pixels, c, 0);
        for (int j = 0; j < w; j++) {
          // Each byte is a palette index. The match ignores alpha; a matching pixel becomes
          // all-zero, while other pixels keep the palette's alpha.
          Color color = palette.Colors[pixels[j]];
          if (color.R == transparentColor.R && color.G == transparentColor.G && color.B == transparentColor.B) {
            color.R = 0;
            color.G = 0;
            color.B = 0;
            color.A = 0;
          }
          int k = j * 4;
          buffer[k] = color.B;
          buffer[k + 1] = color.G;
          buffer[k + 2] = color.R;
          buffer[k + 3] = color.A;
        }
        bitmap.WritePixels(destrect, buffer, 4 * w, 0);
        destrect.Y--;
      }
      // Freezing makes the bitmap read-only before it is handed to the Image.
      bitmap.Freeze();


      return bitmap;
    }
    private BitmapSource ConvertPbgra32(BitmapSource source) {
      int z = source.PixelHeight;
      int w = source.PixelWidth;
      int c = w * 4;
      byte[] buffer = new byte[c];
      Int32Rect rect = new Int32Rect(0, z - 1, w, 1);

      // Starts from a copy of the source so the pixels can be rewritten in place, row by row.
      WriteableBitmap bitmap = new WriteableBitmap(source);
      for (int i = 0; i < z; i++) {
        bitmap.CopyPixels(rect, buffer, c, 0);
        for (int j = 0; j < w; j++) {
          // Pbgra32 stores its bytes as B, G, R, A, so the variable named red holds blue and the
          // one named blue holds red. The test below compares byte 2 with R and byte 0 with B,
          // which matches the real channels.
          byte red = buffer[j * 4];
          byte green = buffer[j * 4 + 1];
          byte blue = buffer[j * 4 + 2];
          if (blue == transparentColor.R && green == transparentColor.G && red == transparentColor.B) {
            buffer[j * 4] = 0;
            buffer[j * 4 + 1] = 0;
            buffer[j * 4 + 2] = 0;
            buffer[j * 4 + 3] = 0;
          } else {
            buffer[j * 4] = red;
            buffer[j * 4 + 1] = green;
            buffer[j * 4 + 2] = blue;
            // Kept pixels are made fully opaque whatever their original alpha.
            buffer[j * 4 + 3] = 255;
          }
        }
        bitmap.WritePixels(rect, buffer, c, 0);
        rect.Y--;
      }
      bitmap.Freeze();

      return bitmap;
    }
    private BitmapSource ConvertRgb(BitmapSource source) {
      int z = source.PixelHeight;
      int w = source.PixelWidth;

      int bpp = source.Format.BitsPerPixel;

      // Bytes per source pixel: 3 for Bgr24 and Rgb24, and 4 for Bgr32, whose fourth byte is never
      // read.
      int cb = bpp / 8;
      bool rgbOrder = source.Format == PixelFormats.Rgb24;

      // Uses the same 4-byte rounding as the indexed path: width 10 at 24 bits gives 240 bits,
      // rounded to 256 bits, which is 32 bytes.
      int c = (((w * bpp) + 31) & (~31)) >> 3;
      byte[] pixels = new byte[c];
      byte[] buffer = new byte[w * 4];

      Int32Rect destrect = new Int32Rect(0, z - 1, w, 1);

      WriteableBitmap bitmap = new WriteableBitmap(w, z, source.DpiX, source.DpiY, PixelFormats.Pbgra32,
                                                   null);

      for (int i = 0; i < z; i++) {
        source.CopyPixels(destrect, pixels, c, 0);
        for (int j = 0; j < w; j++) {
          // js steps through the source at cb bytes per pixel, and jd steps through the 4-byte
          // output pixels.
          int js = j * cb;
          int jd = j * 4;
          // Channels are read according to the source byte order and written back in B,G,R,A
          // order.
          byte red = rgbOrder ? pixels[js] : pixels[js + 2];
          byte green = pixels[js + 1];
          byte blue = rgbOrder ? pixels[js + 2] : pixels[js];
          if (red == transparentColor.R && green == transparentColor.G && blue == transparentColor.B) {
            buffer[jd] = 0;
            buffer[jd + 1] = 0;
            buffer[jd + 2] = 0;
            buffer[jd + 3] = 0;
          } else {
            buffer[jd] = blue;
            buffer[jd + 1] = green;
            buffer[jd + 2] = red;
            buffer[jd + 3] = 255;
          }
        }
        bitmap.WritePixels(destrect, buffer, 4 * w, 0);
        destrect.Y--;
      }
      bitmap.Freeze();

      return bitmap;
    }
  }
}

namespace A {
  using ImageGear.Core;
  using ImageGear.Processing;

  /// <summary>Per-pixel effects over a DIB, limited to a rectangle (an empty one means the whole DIB).</summary>
  internal static class PixelEffects {
    /// <summary>
    /// Solarize: in the channels from <paramref name="start"/> (<paramref name="count"/> of them,
    /// a negative count meaning to the last channel) each sample above the threshold is inverted.
    /// The DIB is changed in place and returned.
    /// </summary>
    internal static ImGearDIB E(ImGearDIB dib, int threshold, int start, int count, ImGearRectangle rect, bool inPlace) {
      Imaging.RectangleHelper.IntersectWithImage(dib, ref rect);
      int last = count < 0 ? dib.ChannelCount : System.Math.Min(start + count, dib.ChannelCount);
      int max = (1 << dib.BitsPerChannel) - 1;
      for (int y = rect.Top; y < rect.Top + rect.Height; y++) {
        for (int x = rect.Left; x < rect.Left + rect.Width; x++) {
          ImGearPixel pixel = dib.GetPixelCopy(x, y);
          for (int c = start; c < last; c++) {
            if (pixel[c] > threshold) {
              pixel[c] = max - pixel[c];
            }
          }
          dib.UpdatePixelFrom(x, y, pixel);
        }
      }
      return dib;
    }

    /// <summary>Puts each pixel of the rectangle through the processor.</summary>
    internal static void J(ImGearDIB dib, IImGearPixelProcessor processor, ImGearRectangle rect) {
      Imaging.RectangleHelper.IntersectWithImage(dib, ref rect);
      for (int y = rect.Top; y < rect.Top + rect.Height; y++) {
        for (int x = rect.Left; x < rect.Left + rect.Width; x++) {
          dib.UpdatePixelFrom(x, y, processor.ProcessPixel(dib.GetPixelCopy(x, y)));
        }
      }
    }
  }
}

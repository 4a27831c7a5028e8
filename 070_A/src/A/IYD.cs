namespace A {
  using ImageGear.Core;

  /// <summary>
  /// Brackets an effect that works on the whole page: when the page has a region of interest, its
  /// pixels are kept at the start and End puts back those outside the region, so the effect shows
  /// only inside it. The name is the operation's (a resource key).
  /// </summary>
  internal class IYD {
    private ImGearRasterPage page;
    private ImGearDIB kept;
    internal string Name;

    public IYD(ImGearRasterPage page, string name) {
      this.page = page;
      this.Name = name;
      if (page.ROI != null) {
        kept = page.DIB.Clone();
      }
    }

    public void End() {
      if (kept == null) {
        return;
      }
      ImGearROI roi = page.ROI;
      ImGearDIB dib = page.DIB;
      int width = System.Math.Min(dib.Width, kept.Width);
      int height = System.Math.Min(dib.Height, kept.Height);
      for (int y = 0; y < height; y++) {
        for (int x = 0; x < width; x++) {
          if (!roi.PointInRegion(x, y)) {
            dib.UpdatePixelFrom(x, y, kept.GetPixelCopy(x, y));
          }
        }
      }
      kept = null;
    }
  }

  /// <summary>Resource keys of operation names (hidden strings: a stable token each).</summary>
  internal static class Res {
    internal const string Effects = "Res.Effects";
  }
}

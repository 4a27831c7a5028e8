namespace A {
  using ImageGear.Core;

  /// <summary>
  /// The aging pass of ImGearEffects.Aging (faded colours, scratch lines, background tint). The code
  /// shows only its inputs, not the pass, so it is not written and Aging fails here.
  /// </summary>
  internal static class TXD {
    internal static ImGearDIB YH(ImGearDIB dib, double saturation, double deviation, double imageContrast, double lineContrast, int lineDensity, double[] backgroundColor, ImGearRectangle rect) {
      throw new System.NotImplementedException("TXD.YH");
    }
  }
}

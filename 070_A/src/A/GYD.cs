namespace A {
  using ImageGear.Core;

  /// <summary>
  /// The drop shadow of ImGearEffects.DropShadow. The code shows only its inputs, not how the shadow
  /// is cast, so it is not written and DropShadow fails here.
  /// </summary>
  internal static class GYD {
    internal static ImGearDIB B(ImGearDIB dib, int width, int distance, int angle, ImGearPixel insideColor, ImGearPixel outsideColor) {
      throw new System.NotImplementedException("GYD.B");
    }
  }
}

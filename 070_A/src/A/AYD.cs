namespace A {
  using ImageGear.Core;

  /// <summary>
  /// The hot-wax pass of ImGearEffects.HotWax over the page, toward the wax colour's white point
  /// (XYZ). The code shows only its inputs, not the pass, so it is not written and HotWax fails here.
  /// </summary>
  internal class AYD {
    public AYD(ImGearRasterPage page, double[] whiteXYZ) {
      throw new System.NotImplementedException("AYD");
    }
  }
}

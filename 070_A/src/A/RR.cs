namespace A {
  using ImageGear.Core;
  using ImageGear.Processing;

  /// <summary>
  /// The matrix adapting colours from one white point (xy) to another, for the temperature and tint
  /// correction. The code does not show which adaptation is meant, so it is not written and the
  /// correction fails here.
  /// </summary>
  internal static class RR {
    internal static IGDoubleMatrix H(ImGearDoublePoint fromWhite, ImGearDoublePoint toWhite) {
      throw new System.NotImplementedException("RR.H");
    }
  }
}

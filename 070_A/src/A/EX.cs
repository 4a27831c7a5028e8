namespace A {
  using ImageGear.Core;
  using ImageGear.Processing;

  /// <summary>
  /// Edge detection (O), edge maps (T) and the edge pass by method number (H) over the channels from
  /// start (count of them) within a rectangle. The code names the methods but does not show how
  /// their results are scaled and stored, so they are not written and the edge effects (and the
  /// Elliptical ripple, whose map goes through H) fail here.
  /// </summary>
  internal static class EX {
    internal static ImGearDIB O(ImGearDIB dib, ImGearEdgeDetectionMethods method, int start, int count, IImGearRectangle rect) {
      throw new System.NotImplementedException("EX.O");
    }

    internal static ImGearDIB T(ImGearDIB dib, ImGearEdgeMapMethods method, int start, int count, IImGearRectangle rect) {
      throw new System.NotImplementedException("EX.T");
    }

    internal static ImGearDIB H(ImGearDIB dib, int method, int start, int count, IImGearRectangle rect) {
      throw new System.NotImplementedException("EX.H");
    }
  }

  /// <summary>Whether edge detection takes the DIB's format; not written with EX (see there).</summary>
  internal static class DV {
    internal static bool D(ImGearDIB dib) {
      throw new System.NotImplementedException("DV.D");
    }
  }
}

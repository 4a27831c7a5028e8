/*
 * Names one channel, by number, of a raster page; construction fails with an invalid-parameter
 * error for a null page or empty DIB, and defaults to channel 0.
 */
namespace ImageGear.Processing {
  using ImageGear.Core;

  public struct ImGearChannelRef {
    public ImGearRasterPage Content;
    public int Number;

    public ImGearChannelRef(ImGearRasterPage content) : this(content, 0) {
    }

    public ImGearChannelRef(ImGearRasterPage content, int number) {
      Content = content;

      if ( Content == null || Content.DIB.IsEmpty() ) {
        ImGearException.ThrowError( ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, global::Resources.ResourceStrings.d() );
      }

      Number = number;
    }
  }
}

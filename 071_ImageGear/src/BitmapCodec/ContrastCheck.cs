/*
 * PALETTE mode applies only when the DIB has a palette; every other mode reports true.
 */
namespace BitmapCodec {
  using ImageGear.Core;
  using ImageGear.Processing;

  internal sealed class ContrastCheck {
    private ContrastCheck() { }

    public static bool NeedsContrast(ImGearDIB dib, ImGearContrastModes mode) {
      if ( mode == ImGearContrastModes.PALETTE ) {
        return ( dib.Palette != null );
      }

      return true;
    }
  }
}

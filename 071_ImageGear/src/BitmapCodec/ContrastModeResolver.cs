/*
 * Resolves AUTO in place to PALETTE when a palette exists and PIXEL otherwise, then returns false
 * if PALETTE lacks a palette or PIXEL meets a palette PaletteHelper does not judge ascending gray.
 */
namespace BitmapCodec {
  using ImageGear.Core;
  using ImageGear.Processing;
  using Palettes;

  internal sealed class ContrastModeResolver {
    private ContrastModeResolver() { }

    public static bool ResolveContrastMode(ImGearDIB dib, ref ImGearContrastModes mode) {
      if ( mode == ImGearContrastModes.AUTO ) {
        mode = dib.Palette != null ? ImGearContrastModes.PALETTE : ImGearContrastModes.PIXEL;
      }

      if ( mode == ImGearContrastModes.PALETTE ) {
        if ( dib.Palette == null ) {
          return false;
        }
      }
      else if ( mode == ImGearContrastModes.PIXEL ) {
        if ( dib.Palette != null && !PaletteHelper.IsAscendingGray(dib.Palette) ) {
          return false;
        }
      }

      return true;
    }
  }
}

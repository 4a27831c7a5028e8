/*
 * Clips a rectangle to a DIB, taking the whole image when rect is null or empty. Left and Top are
 * kept inside the image, Width and Height cut at its edge, and Right and Bottom are inclusive:
 * Left 90, Width 30 on a 100-wide image give Width 10, Right 99.
 */
namespace BitmapCodec {
  using ImageGear.Core;

  internal class ClipBounds {
    public int Left;
    public int Top;
    public int Width;
    public int Height;
    public int Right;
    public int Bottom;

    public ClipBounds(ImGearDIB dib, IImGearRectangle rect) {
      if ( rect == null || rect.IsEmpty() ) {
        Left   = 0;
        Top    = 0;
        Width  = dib.Width;
        Height = dib.Height;
      }
      else{
        Left   = rect.Left;
        Top    = rect.Top;
        Width  = rect.Width;
        Height = rect.Height;
      }

      if ( Left < 0 ) {
        Left = 0;
      }
      else if ( Left >= dib.Width ) {
        Left = dib.Width - 1;
      }

      if ( Left + Width > dib.Width ) {
        Width = dib.Width - Left;
      }

      if ( Top < 0 ) {
        Top = 0;
      }
      else if ( Top >= dib.Height ) {
        Top = dib.Height - 1;
      }

      if ( Top + Height > dib.Height ) {
        Height = dib.Height - Top;
      }

      Right  = Left + Width - 1;
      Bottom = Top + Height - 1;
    }
  }
}

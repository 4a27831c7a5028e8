/*
 * Contrast handling for palette images and for DibBitmaps whose rows in cuv are ascending int
 * lists, element 0 holding the list length and the values ending in repeated Width entries. AUTO
 * mode on a palette image fully covered by rect, or PALETTE mode, inverts the palette in place and
 * returns the same object; other cases get a new DibBitmap from ClipRuns with each row toggled at
 * rect.Left and rect.Right + 1. IsGrayscale separately accepts gray spaces and indexed spaces with
 * an ascending gray palette.
 */
namespace BitmapCodec {
  using ImageGear.Core;
  using ImageGear.Processing;

  using Annotations.Model;

  using Palettes;

  internal sealed class PaletteContrast {
    private PaletteContrast() { }

    public static bool IsGrayscale(ImGearDIB dib) {
      ImGearColorSpaceIDs colorId = dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

      if ( ImGearColorSpaceIDs.Gy == colorId ) {
        return true;
      }
      
      if ( dib.Palette != null && ImGearColorSpaceIDs.I == colorId && PaletteHelper.IsAscendingGray(dib.Palette) ){
        return true;
      }

      return false;
    }

    public static ImGearDIB ApplyContrast(DibBitmap dib, ImGearContrastModes mode, 
      ImGearRectangle rect) {
      if ( ImGearContrastModes.AUTO == mode
        && dib.Palette != null
        && 0 >= rect.Left
        && 0 >= rect.Top
        && dib.Width  <= rect.Width 
        && dib.Height <= rect.Height
          ){
        mode = ImGearContrastModes.PALETTE;
      }

      if ( ImGearContrastModes.PALETTE == mode ) {
        PaletteHelper.InvertPalette(dib.Palette);
        return dib;
      }

      return ClipRuns(dib, rect);
    }

    /// <summary>
    /// Toggles a value 0 at the head of each row and rewrites its terminator. Example: Width 10 and
    /// row [·, 3, 7, 10] give [7, 0, 3, 7, 10, 10, 10], element 0 being the write count; the copy
    /// loop stops only at a value of at least Width.
    /// </summary>
    static public void NormalizeRuns(DibBitmap dib) {
      int[] runs = global::Palettes.D.b(dib.Width);

      for( int row = 0; row < dib.Height; row++ ) {
        int[] source = dib.cuv[ row ];
        int   read   = 1;
        int   write  = 1;

        if ( source[ read ] > 0 ) {
          runs[ write++ ] = 0;
        }
        else{
          read++;
        }

        while( dib.Width > source[ read ] ) {
          runs[ write++ ] = source[ read++ ];
        }

        runs[ write++ ] = dib.Width;
        runs[ write++ ] = dib.Width;
        runs[ write++ ] = dib.Width;

        runs[ 0 ] = write;

        dib.cuv[ row ] = global::Palettes.D.b( runs );
      }
    }

    public  static ImGearDIB ClipRuns(DibBitmap dib, ImGearRectangle rect) {
      DibBitmap result = new DibBitmap( dib.Width, dib.Height, dib.ColorSpace, true );

      ImGearDIB.A( (ImGearDIB)result, (ImGearDIB)dib );

      global::Imaging.RectangleHelper.IntersectWithImage( dib, ref rect );
      global::Imaging.RectangleHelper.CopyOutsideRows( result, dib, rect );

      int[] emptyRuns = global::Palettes.D.a(dib.Width);
      int[] runs      = global::Palettes.D.b(dib.Width);
      int   end       = rect.Right + 1;

      for( int row = rect.Top; row <= rect.Bottom; row++ ) {
        int[] source = dib.cuv[ row ];

        if ( global::Palettes.D.a(source) ) {
          source = emptyRuns;
        }

        int read;
        int write;

        // Copies values below rect.Left, inserts rect.Left if absent or drops it if present, does
        // the same at end, then copies the rest. Example: Width 10, values 2, 6 and rect 4..7 give
        // 2, 4, 6, 8, 10, 10, 10.
        for( read = 1, write = 1; rect.Left > source[ read ]; ) {
          runs[ write++ ] = source[ read++ ];
        }
      
        if ( rect.Left < source[ read ] ) {
          runs[ write++ ] = rect.Left;
        }
        else{
          read++;
        }

        for(; end > source[ read ]; ) {
          runs[ write++ ] = source[ read++ ];
        }

        if ( end < source[ read ] ) {
          runs[ write++ ] = end;
        }
        else{
          read++;
        }

        while( dib.Width > source[ read ] ) {
          runs[ write++ ] = source[ read++ ];
        }

        runs[ write++ ] = dib.Width;
        runs[ write++ ] = dib.Width;
        runs[ write++ ] = dib.Width;

        runs[ 0 ] = write;

        result.cuv[ row ] = global::Palettes.D.b( runs );
      }

      return result;
    }
  }
}

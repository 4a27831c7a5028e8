using System.Linq;
using System.Windows.Media.Effects;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System;
using System.Windows.Media.Imaging;
using System.Reflection;
using ImageGear.Core;
using ImageGear.ART;


namespace A {
  /// <summary>
  /// Shader implementation
  /// </summary>
  internal class OverlayEffect : ShaderEffect {
    /// <summary>
    /// Constructor
    /// </summary>
    public OverlayEffect() {
      // All instances share one static PixelShader loaded from a resource in this assembly.
      this.PixelShader = YourShader;

      // Update each DependencyProperty that's registered with a shader register.  This
      // is needed to ensure the shader gets sent the proper default value.
      UpdateShaderValue( BackgroundProperty );
      UpdateShaderValue( OverlayProperty );
    }

    static string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

    // Create a PixelShader instance
    static PixelShader YourShader = new PixelShader() {
      UriSource = new Uri( string.Format(RXD.B(1038), assemblyName ) )
    };

    /// <summary>
    /// Paramter property for texture (background) implementation.
    /// </summary>
    public static readonly DependencyProperty BackgroundProperty =
      RegisterPixelShaderSamplerProperty( RXD.B(1170), typeof( OverlayEffect ), 0 );

    /// <summary>
    /// Paramter property for texture (overlay) implementation.
    /// </summary>
    public static readonly DependencyProperty OverlayProperty =
      RegisterPixelShaderSamplerProperty( RXD.B(1191), typeof( OverlayEffect ), 1 );

    /// <summary>
    /// Background brush
    /// </summary>
    public Brush Background {
      get {
        return ( Brush )GetValue( BackgroundProperty );
      }
      set {
        SetValue( BackgroundProperty, value );
      }
    }

    /// <summary>
    /// Overlay brush
    /// </summary>
    public Brush Overlay {
      get {
        return ( Brush )GetValue( OverlayProperty );
      }
      set {
        SetValue( OverlayProperty, value );
      }
    }

    #region Helper statics

    /// <summary>
    /// Returns true if the ImGearARTMark object is transparent.
    /// </summary>
    /// 
    /// <param name="mark">The ART mark.</param>
    /// 
    /// <returns>True if the ART mark is a highlighter.</returns>
    internal static bool IsTransparent( ImGearARTMark mark ) {
      // Only rectangle, ellipse, line, polygon and polyline marks can be highlighters; every other
      // mark type returns false.
      ImGearARTRectangle rect = mark as ImGearARTRectangle;
      if ( rect != null )
        return rect.IsHighlighter;

      ImGearARTEllipse el = mark as ImGearARTEllipse;
      if ( el != null )
        return el.IsHighlighter;

      ImGearARTLine ln = mark as ImGearARTLine;
      if ( ln != null )
        return ln.IsHighlighter;

      ImGearARTPolygon pl = mark as ImGearARTPolygon;
      if ( pl != null )
        return pl.IsHighlighter;

      ImGearARTPolyline pll = mark as ImGearARTPolyline;
      if ( pll != null )
        return pll.IsHighlighter;

      return false;
    }

    /// <summary>
    /// Converts source canvas to image source according to palette.
    /// </summary>
    /// 
    /// <param name="canvas">The canvas to convert to image source.</param>
    /// 
    /// <param name="canvasSource">The source canvas..</param>
    /// 
    /// <param name="palette">The palette thet is used in conversion.</param>
    /// 
    /// <returns>Image source that represents  <paramref name="canvas" />. Pixels that are empty or
    /// lie outside the rendered canvas are filled with the <paramref name="palette" /> color.</returns>
    internal ImageSource Convert2ImageSource( Canvas canvas, FrameworkElement canvasSource,
      IImGearRGBQuad palette ) {

      // A null palette falls back to opaque white as the fill colour.
      Color overlayColor = palette != null ? Color.FromArgb( 255, palette.Red, palette.Green,
        palette.Blue ) : Color.FromArgb( 255, 255, 255, 255 );

      // The canvas background and the source's visibility are changed only for the render below
      // and restored right after it.
      Brush savedBackground = canvas.Background;
      canvas.Background = new SolidColorBrush( overlayColor );

      // Get bounds
      Int32Rect cropRect = GetCropBounds( canvas, canvasSource );
      Visibility oldVisibility = canvasSource.Visibility;
      // The source is hidden so that only the canvas's own content and fill colour are captured.
      canvasSource.Visibility = Visibility.Hidden;

      double dpiX = 96.0;
      double dpiY = 96.0;
      // The render size comes from the explicit Width and Height of the canvas, so both must be
      // set to real numbers.
      RenderTargetBitmap rtb = new RenderTargetBitmap( ( int )canvas.Width, ( int )canvas.Height,
                 dpiX, dpiY, PixelFormats.Pbgra32 );

      rtb.Render( canvas );

      canvas.Background = savedBackground;
      canvasSource.Visibility = oldVisibility;

      int w = ( int )Math.Round( rtb.Width );
      int h = ( int )Math.Round( rtb.Height );

      // If crop rect is inside the result image, don't process it and return
      // cropped bitmap.
      if ( cropRect.X >= 0 && cropRect.Y >= 0 &&
          cropRect.X + cropRect.Width <= w && cropRect.Y + cropRect.Height <= h ) {
        return new CroppedBitmap( rtb, cropRect );
      }

      byte[] buffer = new byte[w * 4];
      byte[] finalBuffer = new byte[cropRect.Width * cropRect.Height * 4];

      int finalBufferIndex = 0;
      for ( int y = 0; y < cropRect.Height; y++ ) {
        // Rows outside the render are not copied, so the buffer still holds the previous row.
        // Every pixel in such a row is filled with the overlay colour anyway.
        if ( cropRect.Y + y >= 0 && cropRect.Y + y < h ) {
          rtb.CopyPixels( new Int32Rect( 0, cropRect.Y + y, w, 1 ), buffer, w * 4, 0 );
        }
        for ( int x = 0; x < cropRect.Width; x++ ) {
          // Pixels outside the render, or with zero alpha, take the opaque overlay colour.
          if ( cropRect.X + x < 0 || cropRect.Y + y < 0 || cropRect.X + x >= w
            || cropRect.Y + y >= h || buffer[( x + cropRect.X ) * 4 + 3] == 0 ) {
            finalBuffer[finalBufferIndex] = overlayColor.B;
            finalBuffer[finalBufferIndex + 1] = overlayColor.G;
            finalBuffer[finalBufferIndex + 2] = overlayColor.R;
            finalBuffer[finalBufferIndex + 3] = 255;
          } else {
            finalBuffer[finalBufferIndex] = buffer[( x + cropRect.X ) * 4];
            finalBuffer[finalBufferIndex + 1] = buffer[( x + cropRect.X ) * 4 + 1];
            finalBuffer[finalBufferIndex + 2] = buffer[( x + cropRect.X ) * 4 + 2];
            finalBuffer[finalBufferIndex + 3] = buffer[( x + cropRect.X ) * 4 + 3];
          }
          finalBufferIndex += 4;
        }
      }

      WriteableBitmap finalBitmap = new WriteableBitmap( cropRect.Width, cropRect.Height, rtb.DpiX,
                                                         rtb.DpiY, PixelFormats.Pbgra32, null );

      finalBitmap.WritePixels( new Int32Rect( 0, 0, cropRect.Width, cropRect.Height ),
                               finalBuffer, 4 * cropRect.Width, 0 );

      return finalBitmap;
    }

    Int32Rect GetCropBounds( Canvas canvas, FrameworkElement canvasSource ) {
      // The bounds are those of the source's content plus its offset from its parent, rounded to
      // whole pixels.
      Rect cropRectangle           = VisualTreeHelper.GetDescendantBounds( canvasSource );
      Vector transformOffset       = VisualTreeHelper.GetOffset( canvasSource );

      // An empty result means layout has not run yet. Arranging the canvas at its set size
      // produces real bounds.
      if ( cropRectangle == Rect.Empty ) {
        canvas.Arrange( new Rect( 0, 0, canvas.Width, canvas.Height ) );
        cropRectangle  = VisualTreeHelper.GetDescendantBounds( canvasSource );
        transformOffset = VisualTreeHelper.GetOffset( canvasSource );
      }
      // Width and height are at least 1, so an empty source still gives a 1x1 crop.
      return new Int32Rect( ( int ) (Math.Round( cropRectangle.Left + transformOffset.X) ),
                            ( int ) (Math.Round( cropRectangle.Top + transformOffset.Y ) ),
                            Math.Max ( (int)Math.Ceiling( cropRectangle.Width ), 1 ),
                            Math.Max ( (int)Math.Ceiling( cropRectangle.Height ), 1 ) );
    }
    #endregion
  }
}

using System;
using ImageGear.Core;

namespace ImageGear.ART {
  /// <summary>
  /// Provides an access to various properties of the presentation tied with ART and the mark.
  /// </summary>
  /// 
  /// <remarks>
  /// This class provides an interface between the mark and the device on which it's going to be
  /// applied.
  /// </remarks>
  public class ImGearARTPresentationState {
    internal ImGearARTPresentationState( A.K parameters, A.G converter ) {
      this.Parameters = parameters;
      this.Converter = converter;
    }

    #region Privates
    A.K Parameters { get; set; }
    A.G Converter { get; set; }
    #endregion

    /// <summary>
    /// Gets a Canvas that is used to display the mark.
    /// </summary>
    public System.Windows.Controls.Canvas Canvas {
      get {
        // The cast assumes the parameters object is a ReferenceLayerContext; any other K yields a null reference
        // exception here.
        return ( Parameters as A.ReferenceLayerContext ).K;
      }
    }

    /// <summary>
    /// Indicates if the mark is selected.
    /// </summary>
    public bool IsSelected {
      get {
        return Parameters.IsMarkSelected;
      }
    }

    /// <summary>
    /// Converts a rectangle from the logical coordinate system into device coordinates.
    /// </summary>
    /// 
    /// <param name="rectangle">A rectangle to convert.</param>
    /// 
    /// <returns>An <b>ImGearRectangle</b> object that contains device coordinates of
    /// <paramref name="rectangle" />.</returns>
    public ImGearRectangle ConvertMarkToDeviceRectangle( ImGearRectangle rectangle ) {
      return new ImGearRectangle( Converter.K( rectangle ) );
    }

    /// <summary>
    /// Converts a rectangle from device coordinates into the logical coordinate system.
    /// </summary>
    /// 
    /// <param name="rectangle">A rectangle to convert.</param>
    /// 
    /// <returns>An <b>ImGearRectangle</b> object that contains coordinates of
    /// <paramref name="rectangle" /> in the logical coordinate system.</returns>
    public ImGearRectangle ConvertDeviceToMarkRectangle( ImGearRectangle rectangle ) {
      return new ImGearRectangle( Converter.L( rectangle ) );
    }

    /// <summary>
    /// Converts a point from the logical coordinate system into device coordinates.
    /// </summary>
    /// 
    /// <param name="point">A point to convert.</param>
    /// 
    /// <returns>An <b>ImGearDoublePoint</b> object that contains device coordinates of
    /// <paramref name="point" />.</returns>
    public ImGearDoublePoint ConvertMarkToDevicePoint( ImGearDoublePoint point ) {
      return new ImGearDoublePoint( Converter.K( point ) );
    }

    /// <summary>
    /// Converts a point from the device coordinate system into the logical coordinates.
    /// </summary>
    /// 
    /// <param name="point">A point to convert.</param>
    /// 
    /// <returns>An <b>ImGearDoublePoint</b> object that contains coordinates of
    /// <paramref name="point" /> in the logical coordinate system.</returns>
    public ImGearDoublePoint ConvertDeviceToMarkPoint( ImGearDoublePoint point ) {
      return new ImGearDoublePoint( Converter.L( point ) );
    }
  }
}

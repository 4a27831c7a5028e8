namespace ImageGear.Windows.Controls
{
  /// <summary>
  /// Defines mouse tools for the PageViewToolbar control.
  /// </summary>
  public enum ImGearPageViewToolbarMouseTool
  {
    /// <summary>
    /// Any custom mouse tool which is not presented in the values below.
    /// </summary>
    Custom                          = 0,
    /// <summary>
    /// No additional mouse functionality
    /// </summary>
    None                            = 1,
    /// <summary>
    /// HandPan allows you to pan the image or document with the mouse.
    /// </summary>
    HandPan	                        = 2,
    /// <summary>
    /// Select allows the user select either the image or marks within the image.
    /// </summary>
    Select                          = 3,
    /// <summary>
    /// RectangleZoom allows the user to set the zoom factor on the fly. 
    /// A sketch appears which tracks the mouse movement.
    /// The sketch maintains the same height-to-width ratio as the target view for the entire file.
    /// While the mouse button is pressed, the parent control uses it to accommodate the 
    /// centers of the old area and the new rectangle. ThumbnailsListControl uses the mouse position to 
    /// determine the center of the zoomed in area.
    /// </summary>
    RectangleZoom                   = 4,
    /// <summary>
    /// ZoomIn allows the user to magnify the image as he clicks.
    /// </summary>
    ZoomIn                          = 5,
    /// <summary>
    /// ZoomOut allows the user to reduce the size of the image as he clicks.
    /// </summary>
    ZoomOut                         = 6,
    /// <summary>
    /// Magnifier (hot lens) displays magnified image under the cursor in zooming area.
    /// </summary>
    Magnifier                       = 7,
    /// <summary>
    /// Selects image marks.
    /// </summary>
    SelectMark                      = 8,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateRectangleMark             = 9,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateEllipseMark               = 10,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateLineMark                  = 11,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreatePolylineMark              = 12,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateFreehandMark              = 13,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreatePolygonMark               = 14,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateTextMark                  = 15,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateRulerMark                 = 16,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreatePolyRulerMark             = 17,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreatePointMark                 = 18,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateCurveMark                 = 19,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateImageMark                 = 20,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateProtractorMark            = 21,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreateCustomMark                = 22,
    /// <summary>
    /// Creates image marks of the indicted type.
    /// </summary>
    CreatePopupTextMark             = 23
  }
}

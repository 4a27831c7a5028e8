namespace ImageGear.Windows.Controls
{
	/// <summary>
  /// Defines enum for mouse drag modes used with WpfImageViewer.
	/// </summary>
	/// <remarks>
  /// WpfImageViewer.MouseTool - specifies the mode in which the mouse tool currently uses.
  /// The user can specify the mode using the toolbar tool if the Toolbar object is attached.
  /// Note that this property returns the current WpfImageViewer.MouseTool even when the user
  /// sets it using the toolbar.
	/// </remarks>
	public enum ImGearMouseTool
	{
		/// <summary>
  	/// Specifies mouse drag mode is none.
		/// </summary>
		None = 0,
		/// <summary>
	 	/// Specifies mouse drag mode is hand panning.
	 	/// </summary>
		HandPan = 1,
 		/// <summary>
 		/// Specifies mouse drag mode to select.
 		/// </summary>
		Select = 2,
		/// <summary>
  	/// Specifies mouse drag mode to rectangle zoom.
		///
  	/// To set the desired zoom factor, the WpfImageViewer.ResizingMinSizeLimit property is used.
  	/// Zooming in can be done continuously by the user.
		/// </summary>
		RectangleZoom = 3,
		/// <summary>
  	/// Specifies mouse drag mode to zooming in.
  	/// When the drag is done, the displayed content will be zoomed in, but not as  much as in the case of the WpfImageViewer::MouseTool::RectangleZoom,
 		/// also the center of the WpfImageViewer object will be attached to the zoomed image. When the wheel mouse is pressed left once, the displayed content is zoomed in. 
 		/// It is possible to go back to the previous state by dragging with the right mouse button or rolling the mouse's wheel backwards once.
 		/// </summary>
		ZoomIn = 4,
 		/// <summary>
 		/// Specifies mouse drag mode to zooming out.
		/// When the drag is completed the displayed content will be zoomed out.
 		/// </summary>
		ZoomOut = 5,
 		/// <summary>
 		/// Specifies mouse drag mode to magnifier zoom.
   	/// Displays magnified image under the cursor in zooming area either transparently or not depending on WpfImageViewer::IsMagnifierTransparent value.
    /// Use WpfImageViewer::MagnifierZoomWidth and  WpfImageViewer::MagnifierZoomHeight properties to customize the size of magnifier cursor.
	  /// Use WpfImageViewer::MagnifierZoomFactor to set a zoom factor for the magnifier cursor.
 		/// </summary>
		Magnifier = 6,
 		/// <summary>
 		/// Specifies mouse drag mode to mark select.
 		/// </summary>
		SelectMark = 7,
 		/// <summary>
 		/// Specifies mouse drag mode to rectangle mark creation.
 		/// </summary>
		CreateRectangleMark = 8,
 		/// <summary>
 		/// Specifies mouse drag mode to ellipse mark creation.
 		/// </summary>
		CreateEllipseMark = 9,
 		/// <summary>
 		/// Specifies mouse drag mode to line mark creation.
 		/// </summary>
		CreateLineMark = 10,
 		/// <summary>
 		/// Specifies mouse drag mode to polyline mark creation.
 		/// </summary>
		CreatePolylineMark = 11,
 		/// <summary>
 		/// Specifies mouse drag mode to freehand mark creation.
 		/// </summary>
		CreateFreehandMark = 12,
 		/// <summary>
 		/// Specifies mouse drag mode to polygon mark creation.
 		/// </summary>
		CreatePolygonMark = 13,
 		/// <summary>
 		/// Specifies mouse drag mode to text mark creation.
 		/// </summary>
		CreateTextMark = 14,
 		/// <summary>
 		/// Specifies mouse drag mode to ruler mark creation.
 		/// </summary>
		CreateRulerMark = 15,
 		/// <summary>
 		/// Specifies mouse drag mode to polyruler mark creation.
 		/// </summary>
		CreatePolyRulerMark = 16,
 		/// <summary>
 		/// Specifies mouse drag mode to point mark creation.
 		/// </summary>
		CreatePointMark = 17,
 		/// <summary>
 		/// Specifies mouse drag mode to curve mark creation.
 		/// </summary>
		CreateCurveMark = 18,
 		/// <summary>
 		/// Specifies mouse drag mode to image mark creation.
 		/// </summary>
		CreateImageMark = 19,
 		/// <summary>
 		/// Specifies mouse drag mode to protractor mark creation.
 		/// </summary>
		CreateProtractorMark = 20,
 		/// <summary>
 		/// Specifies mouse drag mode to custom mark creation.
 		/// </summary>
		CreateCustomMark = 21,
 		/// <summary>
 		/// Specifies mouse drag mode to popup text mark creation.
 		/// </summary>
		CreatePopupTextMark = 22
	}
}

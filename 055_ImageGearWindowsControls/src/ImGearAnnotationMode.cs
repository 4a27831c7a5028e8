namespace ImageGear.Windows.Controls
{
	/// <summary>
  /// defines enum for ImageViewer image mark edit modes.
	/// </summary>
	/// <remarks>
	/// The value set to WpfImageViewer.ImageAnnotationMode property allows marks editing and running in the image/document/file.
	/// </remarks>
	public enum ImGearAnnotationMode
	{
		/// <summary>
		/// All marks are displayed, selected marks can be dragged, copied and deleted.
		/// </summary>
		Edit = 0,
		/// <summary>
		/// New marks can be created by mouse dragging. Current toll must be set to the mark creation.
		/// For instance, ImageViewer.MouseTool.CreateRectangleMark.
		/// </summary>
		Run = 1,
		/// <summary>
		/// None of the marks are dragging, have context menu to the hot marks.
		/// </summary>
		View = 2
	}
}

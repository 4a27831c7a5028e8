namespace ImageGear.Windows.Forms.Thumbnails
{
	public delegate void ImGearThumbnailItemEventHandler( object sender, ImGearThumbnailItemEventArgs e );

	public delegate void ImGearThumbnailBeforeLoadEventHandler( object sender, ImGearThumbnailBeforeLoadEventArgs e );
	
	public delegate void ImGearThumbnailAfterLoadEventHandler( object sender, ImGearThumbnailAfterLoadEventArgs e );

	/// <summary>
	/// Specifies the drag and drop options for thumbnails
	/// </summary>
	public enum ImGearDragDropOptions
	{
		Disable,
		Drag,
		Drop,
		DragDrop,
		// the names the thumbnail controls (this one and the WPF one) also use
		None = Disable,
		Save = Drag,
		Load = Drop,
		Both = DragDrop
	}
	
	/// <summary>
	/// Specifies automatic sorting options for thumbnails
	/// </summary>
	public enum ImGearSortOptions
	{
		NoSort,
		TitleAscending,
		TitleDescending,
		UserSort,
		// the names the thumbnail controls (this one and the WPF one) also use
		None = NoSort,
		Ascending = TitleAscending,
		Descending = TitleDescending
	}

	/// <summary>
	/// Selects the work UpdateVisuals does. ColorsOnly only repaints; the other two re-read the
	/// parent's item size and recompute the picture area.
	/// </summary>
	internal enum ItemUpdateOptions
	{
		ColorsOnly,
		LayoutOnly,
		ColorsAndLayout,
	};
}

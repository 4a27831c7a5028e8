using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Contains loading information together with the page chosen in the file.
	/// </summary>
	/// <remarks>
	/// Returned by ImGearWinForms.SelectLocalFileToLoadEx, whose dialog box also lets the user
	/// pick the page of a multipage file.
	/// </remarks>
	/// <seealso cref='ImGearLoadingSelection'>ImGearLoadingSelection</seealso> 
	public class ImGearLoadingSelectionEx : ImGearLoadingSelection
	{
		/// <summary>
		/// The zero-based index of the page selected for loading.
		/// </summary>
		public readonly int PageIndex;

		/// <summary>
		/// Constructs a new instance of the structure.
		/// </summary>
		public ImGearLoadingSelectionEx( ImGearFile file, ImGearFormats format, int pageIndex )
			: base( file, format )
		{
			this.PageIndex = pageIndex;
		}
	}
}

using System.Windows.Forms;
using System.IO;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Contains saving information.
	/// </summary>
	/// <remarks>
	/// ImGearSavingSelection structure is used by the methods of the ImGearWinForms
	/// class in order to return the saving file and the saving file format that
	/// have been selected by the user to save the page(s). Usually such methods are
	/// called as the file save handler from the application Save/Save As commands.
	/// </remarks>
	/// <seealso cref='ImGearWinForms'>ImGearWinForms</seealso> 
	/// <seealso cref='ImGearLoadingSelection'>ImGearLoadingSelection</seealso> 
	public class ImGearSavingSelection
	{
		/// <summary>
		/// The file that has been selected by the user for saving.
		/// </summary>
		public readonly ImGearFile File;
		/// <summary>
		/// The format of the saving file.
		/// </summary>
		public readonly ImGearSavingFormats Format;

		/// <summary>
		/// Constructs a new instance of the structure.
		/// </summary>
		internal ImGearSavingSelection( ImGearFile file, ImGearSavingFormats format )
		{
			// The constructor is internal, so only this assembly creates saving selections; the
			// file and format are fixed once set.
			this.File = file;
			this.Format = format;
		}
	}
}

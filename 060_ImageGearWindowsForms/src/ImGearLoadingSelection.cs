using System.Windows.Forms;
using System.IO;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Contains loading information.
	/// </summary>
	/// <remarks>
	/// ImGearLoadingSelection structure is used by the methods of the
	/// ImGearWinForms class in order to return the user selection of
	/// a loading format and a file. Usually these methods are called
	/// as the file load handler from the application Open command.
	/// </remarks>
	/// <seealso cref='ImGearWinForms'>ImGearWinForms</seealso> 
	/// <seealso cref='ImGearSavingSelection'>ImGearSavingSelection</seealso> 
	public class ImGearLoadingSelection
	{
		/// <summary>
		/// The file that has been selected by the user for loading.
		/// </summary>
		public readonly ImGearFile File;
		/// <summary>
		/// The format of the loading file.
		/// </summary>
		public readonly ImGearFormats Format;

		/// <summary>
		/// Constructs a new instance of the structure.
		/// </summary>
		public ImGearLoadingSelection( ImGearFile file, ImGearFormats format )
		{
			// Stored as given with no null check; both fields are readonly, so the selection never
			// changes after construction.
			this.File = file;
			this.Format = format;
		}
	}
}

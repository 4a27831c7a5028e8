using System.Windows.Forms;
using System.IO;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Contains ART saving information.
	/// </summary>
	/// <remarks>
	/// ImGearARTSavingSelection structure is used by the methods of the ImGearWinForms
	/// class in order to return the saving file and the saving file ART format that
	/// have been selected by the user to save the page(s).
	/// </remarks>
	/// <seealso cref='ImGearWinForms'>ImGearWinForms</seealso> 
	/// <seealso cref='ImGearARTLoadingSelection'>ImGearARTLoadingSelection</seealso> 
	public class ImGearARTSavingSelection
	{
		/// <summary>
		/// The file that has been selected by the user for saving.
		/// </summary>
		public readonly ImGearFile File;
		/// <summary>
		/// The format of the saving file.
		/// </summary>
		public readonly ImGearARTSaveType Format;

		/// <summary>
		/// Constructs a new instance of the structure.
		/// </summary>
		internal ImGearARTSavingSelection( ImGearFile file, ImGearARTSaveType format )
		{
			// Internal constructor with readonly fields: the file and ART save type cannot change
			// after the selection is made.
			this.File = file;
			this.Format = format;
		}
	}
}

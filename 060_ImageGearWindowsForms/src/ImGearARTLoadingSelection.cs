using System.Windows.Forms;
using System.IO;

using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Contains ART loading information.
	/// </summary>
	/// <remarks>
	/// ImGearARTLoadingSelection structure is used by the methods of the
	/// ImGearWinForms class in order to return the user selection of
	/// a ART loading format and a file. Usually these methods are called
	/// as the file art handler from the application Open command.
	/// </remarks>
	/// <seealso cref='ImGearWinForms'>ImGearWinForms</seealso> 
	/// <seealso cref='ImGearARTSavingSelection'>ImGearARTSavingSelection</seealso> 
	public class ImGearARTLoadingSelection
	{
		/// <summary>
		/// The file that has been selected by the user for loading.
		/// </summary>
		public readonly ImGearFile File;
		/// <summary>
		/// The format of the loading file.
		/// </summary>
		public readonly ImGearARTSaveType Format;

		/// <summary>
		/// Constructs a new instance of the structure.
		/// </summary>
		internal ImGearARTLoadingSelection( ImGearFile file, ImGearARTSaveType format )
		{
			// The loading selection records its format with the ART save type enum; both values
			// are fixed once constructed.
			this.File = file;
			this.Format = format;
		}
	}
}

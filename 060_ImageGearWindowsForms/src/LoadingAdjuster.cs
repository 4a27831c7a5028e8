using System.IO;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Specifies the byte order of raw image data
	/// </summary>
	internal enum IGByteOrder
	{
		LittleEndian = 0,
		BigEndian = 1
	}

	/// <summary>
	/// Specifies how raw images are loaded
	/// </summary>
	internal enum IGRawImageLoadingModes
	{
		Regular = 0,
		Adjust = 1,
		Raw = 2
	}

	/// <summary>
	/// Adjusts the loading of a page before and after it is read
	/// </summary>
	internal interface IIGLoadingAdjuster
	{
		bool IsSuitable( Stream pageStore, ImGearLoadOptions options );

		void Configure( Stream pageStore );

		/// <summary>
		/// Both run steps take an owner window and return a DialogResult, so they can show a modal
		/// dialog. PostLoadRun also receives the page just loaded.
		/// </summary>
		DialogResult PreLoadRun( IWin32Window owner );

		DialogResult PostLoadRun( IWin32Window owner, ImGearPage page );

		void Cleanup();
	}
}

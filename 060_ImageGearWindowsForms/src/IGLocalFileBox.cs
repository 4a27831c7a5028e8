/*
 * Wraps a standard open or save file dialog and stores the chosen path in a single reusable
 * ImGearLocalFile. Each constructor joins its format filters with '|' into the dialog's Filter
 * string, and the properties pass straight through to the dialog. ShowDialog copies the file name
 * into File only when the user confirms.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	#region Internal Class IGLocalFileBox

	internal class IGLocalFileBox: IDisposable
	{
		private static readonly char filterSeparator = '|';

		private FileDialog fileDialog = null;

		/// <summary>
		/// The same instance is kept for the whole life of the box, so a path chosen earlier stays
		/// there after a later Cancel.
		/// </summary>
		public readonly ImGearLocalFile File = new ImGearLocalFile();

		public IGLocalFileBox( IGLoadingFormat[] formats )
		{
			StringBuilder builder = new StringBuilder();

			// Separators go only between entries, so "A|*.a" and "B|*.b" join to "A|*.a|B|*.b".
			foreach( IGLoadingFormat format in formats )
			{
				if ( 0 < builder.Length )
				{
					builder.Append( filterSeparator );
				}

				builder.Append( format.Filter );
			}

			fileDialog = new OpenFileDialog();
			fileDialog.Filter = builder.ToString();
		}

		public IGLocalFileBox( IGSavingFormat[] formats )
		{
			StringBuilder builder = new StringBuilder();

			foreach( IGSavingFormat format in formats )
			{
				if ( 0 < builder.Length )
				{
					builder.Append( filterSeparator );
				}

				builder.Append( format.Filter );
			}

			fileDialog = new SaveFileDialog();
			fileDialog.Filter = builder.ToString();
		}

		/// <summary>
		/// Save selects a SaveFileDialog instead of an OpenFileDialog; each string must already be
		/// a complete "description|pattern" filter pair.
		/// </summary>
		public IGLocalFileBox( string[] customFormats, bool Save )
		{
			StringBuilder builder = new StringBuilder();

			foreach( string format in customFormats )
			{
				if ( 0 < builder.Length )
				{
					builder.Append( filterSeparator );
				}

				builder.Append( format );
			}


			if (Save)
			fileDialog = new SaveFileDialog();
			else
			fileDialog = new OpenFileDialog();
			fileDialog.Filter = builder.ToString();
		}

		public string Title
		{
			get
			{
				return fileDialog.Title;
			}
			set
			{
				fileDialog.Title = value;
			}
		}

		/// <summary>
		/// FileDialog.FilterIndex counts from 1, while this property counts from 0, so setting 0
		/// selects the first filter pair.
		/// </summary>
		public int FormatIndex
		{
			get
			{
				return fileDialog.FilterIndex - 1;
			}
			set
			{
				fileDialog.FilterIndex = value + 1;
			}
		}

		public string InitialDirectory
		{
			get
			{
				return fileDialog.InitialDirectory;
			}
			set
			{
				fileDialog.InitialDirectory = value;
			}
		}

		public DialogResult ShowDialog( IWin32Window owner )
		{
			// Any result other than OK is reported as Cancel, and File.Path is left unchanged.
			if ( DialogResult.OK == fileDialog.ShowDialog( owner ) )
			{
				File.Path = fileDialog.FileName;
				return DialogResult.OK;
			}

			return DialogResult.Cancel;
		}

		public void Dispose()
		{
			Dispose( true );
		}

		private void Dispose( bool disposing )
		{
			if( disposing )
			{
				if ( fileDialog != null )
				{
					fileDialog.Dispose();
					// Clearing the reference makes a second Dispose call do nothing.
					fileDialog = null;
				}
			}
		}
	}

	#endregion
}

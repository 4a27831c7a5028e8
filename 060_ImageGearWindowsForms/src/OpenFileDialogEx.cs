using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Open-file dialog box extended with the choice of a page: after a file is picked, a file
	/// holding more than one page asks which page to load. It runs over the WinForms
	/// OpenFileDialog, so it also works where the common dialog's hook template is not had.
	/// </summary>
	internal class OpenFileDialogEx : IDisposable
	{
		private readonly OpenFileDialog dialog = new OpenFileDialog();
		private readonly IWin32Window owner;
		private string selectedPath;
		private ImGearFormats fileFormat = ImGearFormats.UNKNOWN;
		private int selectedPageIndex;

		/// <summary>
		/// The filter is in the common dialog's form: display text and pattern, each ended by a
		/// NUL, the list closed by an empty entry. The first entry whose text begins with
		/// initialFilter is shown first.
		/// </summary>
		public OpenFileDialogEx( string initialFilter, string filter, IWin32Window owner )
		{
			this.owner = owner;
			string[] parts = filter.Split( '\0' );
			StringBuilder winFormsFilter = new StringBuilder();
			int filterIndex = 0;
			for( int i = 0; i + 1 < parts.Length && parts[i].Length > 0; i += 2 )
			{
				if( winFormsFilter.Length > 0 )
					winFormsFilter.Append( '|' );
				winFormsFilter.Append( parts[i] ).Append( '|' ).Append( parts[i + 1] );
				if( filterIndex == 0 && initialFilter != null && parts[i].StartsWith( initialFilter ) )
					filterIndex = i / 2 + 1;
			}
			dialog.Filter = winFormsFilter.ToString();
			dialog.FilterIndex = Math.Max( filterIndex, 1 );
			dialog.CheckFileExists = true;
		}

		/// <summary>
		/// The path of the file picked.
		/// </summary>
		public string SelectedPath { get { return selectedPath; } }

		/// <summary>
		/// The format of the filter the file was picked with; UNKNOWN for "All Files", which
		/// leaves the format to detection.
		/// </summary>
		public ImGearFormats FileFormat { get { return fileFormat; } }

		/// <summary>
		/// The zero-based index of the page chosen.
		/// </summary>
		public int SelectedPageIndex { get { return selectedPageIndex; } }

		/// <summary>
		/// Shows the dialog box; false when the user cancels the file or the page choice.
		/// </summary>
		public bool Show()
		{
			if( dialog.ShowDialog( owner ) != DialogResult.OK )
				return false;

			selectedPath = dialog.FileName;
			fileFormat = ImGearFormats.UNKNOWN;
			string chosenFilter = GetFilterEntry( dialog.Filter, dialog.FilterIndex );
			foreach( IGLoadingFormat format in IGLoadingFormat.GetAvailable() )
			{
				if( format.Filter == chosenFilter )
				{
					fileFormat = format.ID;
					break;
				}
			}

			selectedPageIndex = 0;
			int pageCount;
			try
			{
				using( FileStream stream = new FileStream( selectedPath, FileMode.Open, FileAccess.Read, FileShare.Read ) )
					pageCount = ImGearFileFormats.GetPageCount( stream, fileFormat );
			}
			catch( ImGearException )
			{
				// Not a file the formats can count: its first page is asked for, and the
				// loading reports why it cannot be read.
				pageCount = 1;
			}
			if( pageCount > 1 )
			{
				int? page = AskPage( pageCount );
				if( page == null )
					return false;
				selectedPageIndex = page.Value;
			}
			return true;
		}

		/// <summary>
		/// "text|pattern" of the one-based entry of a WinForms filter.
		/// </summary>
		private static string GetFilterEntry( string filter, int index )
		{
			string[] parts = filter.Split( '|' );
			int i = ( index - 1 ) * 2;
			return ( i >= 0 && i + 1 < parts.Length ) ? parts[i] + "|" + parts[i + 1] : null;
		}

		/// <summary>
		/// Asks for a page of the file; null when cancelled.
		/// </summary>
		private int? AskPage( int pageCount )
		{
			using( Form box = new Form() )
			{
				Label label = new Label();
				NumericUpDown pageNumber = new NumericUpDown();
				Button okay = new Button();
				Button cancel = new Button();

				label.Location = new Point( 12, 14 );
				label.Size = new Size( 200, 20 );
				label.Text = string.Format( "Page to load (1 - {0}):", pageCount );
				pageNumber.Location = new Point( 12, 38 );
				pageNumber.Size = new Size( 96, 20 );
				pageNumber.Minimum = 1;
				pageNumber.Maximum = pageCount;
				pageNumber.Value = 1;
				okay.DialogResult = DialogResult.OK;
				okay.Location = new Point( 56, 72 );
				okay.Text = "&OK";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Location = new Point( 140, 72 );
				cancel.Text = "&Cancel";

				box.Text = Path.GetFileName( selectedPath );
				box.ClientSize = new Size( 228, 108 );
				box.FormBorderStyle = FormBorderStyle.FixedDialog;
				box.MaximizeBox = false;
				box.MinimizeBox = false;
				box.ShowInTaskbar = false;
				box.StartPosition = FormStartPosition.CenterParent;
				box.AcceptButton = okay;
				box.CancelButton = cancel;
				box.Controls.AddRange( new Control[] { label, pageNumber, okay, cancel } );

				if( box.ShowDialog( owner ) != DialogResult.OK )
					return null;
				return (int)pageNumber.Value - 1;
			}
		}

		public void Dispose()
		{
			dialog.Dispose();
		}
	}
}

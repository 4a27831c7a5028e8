/*
 * Drives a scan-view-save cycle: the constructor initializes the imaging library and creates one
 * TWAIN object, the File menu opens a data source manager and a data source, and acquisition fills
 * igDocument with scanned pages. NavigateToPage picks a page from igDocument, records it in
 * currentPage and igPage, and rebuilds the page view's display, so rotation and page stepping
 * always act on the page being shown. Menu items start disabled in the designer and are enabled
 * step by step: opening a source enables Acquire, a scan enables Rotate and Save As, and
 * UpdateGoToViewMenu enables paging only for documents with more than one page.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using ImageGear.Core;
using ImageGear.Windows.Forms;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.TWAIN;
using ImageGear.Processing;
using ImageGear.Evaluation;

namespace TWAINScanning
{
	public partial class MainForm : Form
	{
		/// <summary>
		/// Created once in the constructor and disposed in MainForm_FormClosing; every TWAIN step
		/// in this form goes through this single instance.
		/// </summary>
		public ImGearTWAIN imGearTWAIN { get; set; }
		/// <summary>
		/// Holds the acquired pages; it is null before the first scan, after DisposeData, and after
		/// a cancelled scan, which is why the save and rotate handlers return early on null.
		/// </summary>
		ImGearDocument igDocument = null;
		ImGearPage igPage = null;
		const int firstPage = 0;
		/// <summary>
		/// Zero-based index into igDocument.Pages of the page shown; it is changed only by
		/// NavigateToPage.
		/// </summary>
		int currentPage;
		/// <summary>
		/// This initial value is replaced in the constructor by the Images folder when that folder
		/// exists.
		/// </summary>
		string fileOpenDialogInitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
		System.Text.StringBuilder filters;

		public MainForm()
		{
			InitializeComponent();

			imGearTWAIN = null;

			// Set default input/output directory to ..\..\Images, or MyPictures if it doesn't exist

			String CurDir = System.AppDomain.CurrentDomain.BaseDirectory;
			// Resolves two levels above the executable's folder, e.g. a base directory of
			// C:\app\bin\Debug\ gives C:\app\Images.
			String Directory = System.IO.Path.GetFullPath(System.IO.Path.Combine(CurDir, @"..\..\Images"));
			if (!System.IO.Directory.Exists(Directory))
			{
				Directory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
			}
			fileOpenDialogInitialDirectory = Directory;

			try
			{
				// Initializes ImageGear library. This method must be called before use of any other 
				// ImageGear for .NET methods.
				ImGearEvaluationManager.Initialize();
				// Must follow Initialize, and the format setup below must follow both, since the
				// comment above requires initialization before any other library call.
				ImGearEvaluationManager.Mode = ImGearEvaluationMode.EvaluationLimited;
				// Initializes the common formats
				ImGearCommonFormats.Initialize();
				// Initializes the PDF format
				ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
				ImGearPDF.Initialize();
				// Insert JPEG format into the ImageGearFileFormats.Filters collection so Save As JPEG menu option will be filled
				ImGearFileFormats.Filters.Add(ImGearCommonFormats.CreateJpegFormat());
				// Registers handlers for unhandled exceptions in Windows Forms.
				ImGearWinForms.RegisterExceptionHandler();
			}
			catch (Exception e)
			{
				// Errors are only displayed; construction continues and the TWAIN object is still
				// created below.
				ImGearWinForms.ShowExceptionInfo(null, e);
			}

			// instantiate the acquisition class
			imGearTWAIN = new ImGearTWAIN();
			// associate class with the handle
			imGearTWAIN.WindowHandle = this.Handle;
			// show the scanner GUI
			imGearTWAIN.UseUI = true;
			//Enforce the use of the TWAIN 2.0 data source manager
			imGearTWAIN.DataSourceManagerVersion = ImGearTWAIN.DSMVersion.DSM_2_0;

			// force 64bit users to TWAIN 2 and disable the option
			if (IntPtr.Size == 8)
			{
				// IntPtr.Size is 8 only in a 64-bit process, where the check is forced on and the
				// item is locked so the user cannot toggle it.
				this.tWAINToolStripMenuItem.Checked = true;
				this.tWAINToolStripMenuItem.Enabled = false;
			}
		}

		void openTWAINDataSourceManager()
		{
			ImGearTWAIN.DSMVersion dsmVersion;
			// The check state is read before any connection change, so the version chosen here
			// depends on the state left by the previous successful call.
			if (this.tWAINToolStripMenuItem.Checked)
			{
				dsmVersion = ImGearTWAIN.DSMVersion.DSM_1_9;
			}
			else
			{
				dsmVersion = ImGearTWAIN.DSMVersion.DSM_2_0;
			}

			// An open source is closed before the manager is reopened, and the user may cancel
			// only when a source is actually open.
			if (this.imGearTWAIN.DataSourceManagerOpen)
			{
				if ((this.imGearTWAIN.DataSourceOpen) &&
					(MessageBox.Show("Performing this action will close the active connection to the data source. Do you want to continue?", "ImageGear .NET TWAIN Scanning", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel))
				{
					return;
				}

				closeTWAINDataSource();
			}

			try
			{
				this.imGearTWAIN.DataSourceManagerVersion = dsmVersion;
				this.imGearTWAIN.OpenSourceManager();
				// Flipped only after OpenSourceManager succeeds; if it throws, the check and the
				// version choice stay as they were for the next click.
				this.tWAINToolStripMenuItem.Checked = !this.tWAINToolStripMenuItem.Checked;
				this.toolStripStatusLabel.Text = "Successfully opened connection to TWAIN DSM " + this.imGearTWAIN.DriverVersionMajor + "." + this.imGearTWAIN.DriverVersionMinor;
			}
			catch (ImGearException ex)
			{
				MessageBox.Show(String.Format(ex.Message), "TWAIN Scanning", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.toolStripStatusLabel.Text = "Failed to open connection to TWAIN DSM";
			}
		}

		void openTWAINDataSource()
		{
			// Reopening first closes the current source, which also disables Acquire until the new
			// open succeeds.
			if (this.imGearTWAIN.DataSourceOpen)
			{
				this.closeTWAINDataSource();
			}

			try
			{
				this.imGearTWAIN.OpenSource(string.Empty);
				this.acquireToolStripMenuItem.Enabled = true;
				this.toolStripStatusLabel.Text = "Successfully opened connection to TWAIN Data Source";
			}
			catch (Exception)
			{
				// Any exception, including a user dismissing the source dialog, ends here with the
				// same message, and Acquire stays disabled.
				this.toolStripStatusLabel.Text = "Operation Canceled.";
			}
		}

		void closeTWAINDataSource()
		{
			this.imGearTWAIN.CloseSource();
			// Keeps the Acquire menu in step with whether a source is open.
			this.acquireToolStripMenuItem.Enabled = false;
		}

		void selectDataSourceToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openTWAINDataSource();
		}

		// toggle between TWAIN data source manager versions
		void twainToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openTWAINDataSourceManager();
		}

		void withoutGUIToolStripMenuItem_Click(object sender, EventArgs e)
		{
			GUIOptions options = new GUIOptions( this );
			options.ShowDialog();
			// Runs after the modal dialog closes, so the paging menu reflects whatever scan
			// happened while it was open.
			UpdateGoToViewMenu();
		}

		public void ScanWithoutGUI()
		{
			this.Cursor = Cursors.WaitCursor;
			// The previous document is released before scanning, so a cancelled scan leaves no
			// document at all rather than the old one.
			DisposeData();
			// Turns off the scanner's own interface for this scan only; the finally block restores
			// it for later scans.
			this.imGearTWAIN.UseUI = false;
			try
			{
				this.igDocument = this.imGearTWAIN.AcquireToDoc(-1);
				NavigateToPage(firstPage);
				this.igPageView1.Invalidate();
			}
			catch 
			{
				this.toolStripStatusLabel.Text = "Operation Canceled.";
			}
			finally
			{
				this.imGearTWAIN.UseUI = true;
				this.Cursor = Cursors.Default;
				// Called even after a cancelled scan; Rotate and Save As are then enabled, but
				// their handlers return because igDocument is null.
				EnableMenuItems();
			}
		}

		void withScannerGUIToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			DisposeData();
			this.imGearTWAIN.UseUI = true;
			try
			{
				this.igDocument = this.imGearTWAIN.AcquireToDoc(-1);
				// NavigateToPage assumes igDocument is not null; if acquisition throws, this line
				// is skipped and the catch runs.
				NavigateToPage(firstPage);
				
			}
			catch
			{
				this.toolStripStatusLabel.Text = "Operation Canceled.";
				this.Cursor = Cursors.Default;
				UpdateGoToViewMenu();
				// Returns before EnableMenuItems, so after a failure here Rotate and Save As keep
				// their previous enabled state.
				return;
			}
			this.igPageView1.Invalidate();
			EnableMenuItems();
			UpdateGoToViewMenu();
			this.Cursor = Cursors.Default;
		}

		private void DisposeData()
		{
			if (igDocument != null)
			{
				igDocument.Dispose();
				igDocument = null;
			}
		}
		
		void UpdateGoToViewMenu()
		{
			// With zero or one page there is nowhere to go, so the whole Go to menu is disabled.
			if (igDocument == null || igDocument.Pages.Count <= 1)
			{
				goToToolStripMenuItem.Enabled = false;
				return;
			}
			else
			{
				goToToolStripMenuItem.Enabled = true;
				// For 3 pages at currentPage 2, Next is disabled (2 < 2 is false) and Previous is
				// enabled (2 > 0).
				nextPageToolStripMenuItem.Enabled = (currentPage < (igDocument.Pages.Count - 1));
				previousPageToolStripMenuItem.Enabled = (currentPage > 0);
			}
		}

		void MainForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Terminate the PDF format
			ImGearPDF.Terminate();
			// Paired with the ImGearPDF.Initialize call made in the constructor.
			this.imGearTWAIN.Dispose();
		}

		void lefToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			this.RotatePage(ImGearRotationValues.VALUE_270); // Rotating 90 degrees counterclockwise.
		}

		void rightToolStripMenuItem1_Click(object sender, System.EventArgs e)
		{
			RotatePage(ImGearRotationValues.VALUE_90); // Rotating 90 degrees clockwise.
		}

		void saveAsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (igDocument == null)
				return;
			String FileName = String.Empty;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = "Save Document";
				dlg.OverwritePrompt = true;
				// Offers three filter entries; the save below passes an unknown saving format
				// rather than the selected filter index.
				dlg.Filter = "JPEG Files (*.JPEG; *.JPG)|*.JPG;*.JPEG|PDF Files (*.PDF)|*.pdf|TIF Files (*.tif; *.tiff)|*.TIF;*.TIFF";
				dlg.InitialDirectory = fileOpenDialogInitialDirectory;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				FileName = dlg.FileName;
			}

			// FileMode.Create truncates an existing file before SavePage runs, so the overwrite
			// prompt above is the only confirmation.
			using (FileStream stream = new FileStream(FileName,
												FileMode.Create,
												FileAccess.ReadWrite))
			{
				try
				{
					// Only the first page is written, whichever page is currently displayed.
					ImGearFileFormats.SavePage(igDocument.Pages[0], 
						stream, 
						0, 
						ImGearSavingModes.OVERWRITE,
						ImGearSavingFormats.UNKNOWN, 
						null);
				}
				catch (Exception e1)
				{
					this.toolStripStatusLabel.Text = e1.Message;
					MessageBox.Show(String.Format("Could not save file {0}. {1}", FileName, e1.Message), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				
			}
			this.toolStripStatusLabel.Text = String.Format("File converted to {0}.", FileName);
		}

		void TIFToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (igDocument == null)
				return;

			System.Text.StringBuilder filters = new System.Text.StringBuilder();
			// The filter offers only the uncompressed TIFF entry built by the library.
			filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.TIF_UNCOMPRESSED));

			String FileName = String.Empty;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = "Save Document";
				dlg.OverwritePrompt = true;
				dlg.Filter = filters.ToString();
				dlg.InitialDirectory = fileOpenDialogInitialDirectory;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				FileName = dlg.FileName;
			}

			using (FileStream stream = new FileStream(FileName,
												FileMode.Create,
												FileAccess.ReadWrite))
			{
				try
				{
					// Writes every page of the document into the one stream, unlike the Save As
					// handler, which writes only the first page.
					ImGearFileFormats.SaveDocument(igDocument, 
						stream, 
						0, 
						ImGearSavingModes.OVERWRITE,
						ImGearSavingFormats.UNKNOWN, 
						null);
				}
				catch (Exception e1)
				{
					this.toolStripStatusLabel.Text = e1.Message;
					MessageBox.Show(String.Format("Could not save file {0}. {1}", FileName, e1.Message), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

			}
			this.toolStripStatusLabel.Text = String.Format("File converted to {0}.", FileName);
		}

		void EnableMenuItems()
		{
			this.rotateToolStripMenuItem.Enabled = true;
			this.saveAsToolStripMenuItem.Enabled = true;

			// Go to is only ever enabled here, never disabled; UpdateGoToViewMenu handles
			// disabling.
			if (igDocument != null && igDocument.Pages.Count > 1)
			{
				this.goToToolStripMenuItem.Enabled = true;
			}
		}

		void rightToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Rotating 90 degrees clockwise.
			RotatePage(ImGearRotationValues.VALUE_90);
		}

		void RotatePage(ImGearRotationValues rotation)
		{
			if (igDocument == null)
				return;

			// Checks and validates the arguments of the ImGearProcessing.Rotate method.
			if (!ImGearProcessing.Verifier.CanApplyRotate(igDocument.Pages[this.currentPage], rotation))
			{
				MessageBox.Show("Image processing function not applicable to the given page.", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}

			// Rotates the page object in place, so the existing page display shows the change
			// after the repaint below.
			ImGearProcessing.Rotate(igDocument.Pages[currentPage], rotation); // Rotates the loaded page.
			this.igPageView1.Update();
		}

		void leftToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			// Rotating 90 degrees counterclockwise.
			RotatePage(ImGearRotationValues.VALUE_270);
		}

		void optionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			GUIOptions options = new GUIOptions( this );
			options.ShowDialog();
		}

		void PDFToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (igDocument == null)
				return;

			System.Text.StringBuilder filters = new System.Text.StringBuilder();
			// Saves the whole document, with the dialog limited to the library's PDF filter.
			filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.PDF));

			String FileName = String.Empty;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = "Save Document";
				dlg.OverwritePrompt = true;
				dlg.Filter = filters.ToString();
				dlg.InitialDirectory = fileOpenDialogInitialDirectory;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				FileName = dlg.FileName;
			}

			using (FileStream stream = new FileStream(FileName,
												FileMode.Create,
												FileAccess.ReadWrite))
			{
				try
				{
					ImGearFileFormats.SaveDocument(igDocument, 
						stream, 
						0, 
						ImGearSavingModes.OVERWRITE,
						ImGearSavingFormats.UNKNOWN, 
						null);
				}
				catch (Exception e1)
				{
					this.toolStripStatusLabel.Text = e1.Message;
					MessageBox.Show(String.Format("Could not save file {0}. {1}", FileName, e1.Message), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

			}
			this.toolStripStatusLabel.Text = String.Format("File converted to {0}.", FileName);
		}

		void JPEGToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (igDocument == null)
				return;

			System.Text.StringBuilder filters = new System.Text.StringBuilder();
			filters.Append(ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.JPG));

			String FileName = String.Empty;
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = "Save Document";
				dlg.OverwritePrompt = true;
				dlg.Filter = filters.ToString();
				dlg.InitialDirectory = fileOpenDialogInitialDirectory;
				if (dlg.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				FileName = dlg.FileName;
			}

			using (FileStream stream = new FileStream(FileName,
												FileMode.Create,
												FileAccess.ReadWrite))
			{
				try
				{
					// Like Save As, only page 0 is saved.
					ImGearFileFormats.SavePage(igDocument.Pages[0], 
						stream, 
						0, 
						ImGearSavingModes.OVERWRITE,
						ImGearSavingFormats.UNKNOWN, 
						null);
				}
				catch (Exception e1)
				{
					this.toolStripStatusLabel.Text = e1.Message;
					MessageBox.Show(String.Format("Could not save file {0}. {1}", FileName, e1.Message), string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}

			}
			this.toolStripStatusLabel.Text = String.Format("File converted to {0}.", FileName);
		}
		#region Navigation Menu
		void nextPageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Going past the last page is ignored by NavigateToPage's range check, leaving
			// currentPage unchanged.
			NavigateToPage(currentPage + 1);
			UpdateGoToViewMenu();
		}

		void previousPageToolStripMenuItem_Click(object sender, EventArgs e)
		{
			NavigateToPage(currentPage - 1);
			UpdateGoToViewMenu();			
		}

		private void NavigateToPage(int pageNumber)
		{
			// Out-of-range numbers are ignored silently, e.g. -1 after Previous on page 0.
			if (pageNumber < 0 || pageNumber >= igDocument.Pages.Count) return;
			igPage = igDocument.Pages[pageNumber];
			currentPage = pageNumber;
			// Placeholder 0 receives the unused empty string; with currentPage 0 and 3 pages the
			// text reads "Displaying page 1 of 3".
			this.toolStripStatusLabel.Text = string.Format("Successfully acquired document. Displaying page {1} of {2}.", "", currentPage + 1, igDocument.Pages.Count);
			PopulateImageGearPageDisplay();
		}

		private void PopulateImageGearPageDisplay()
		{
			// Creates an ImGearPageDisplay object and assigns it to the 
			// Display property of the ImGearPageView control.
			ImGearPageDisplay pageDisplay = new ImGearPageDisplay(igPage);
			this.igPageView1.Display = pageDisplay;
			this.igPageView1.Update();
		}
		#endregion
	}
}

using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.Office;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;

namespace ConvertOfficeToPDF
{
	public partial class MainForm : Form
	{
		private ImGearDocument igDocument = null;

		public MainForm()
		{
			InitializeComponent();

			// Register the exception handler within ImageGear.Windows.Forms.
			// Having done so, any ImageGear exception occurring in a message loop call will be 
			// handled by ImageGear.
			// This will warn the user in the event of an Evaluation DLL Expiry or File Save Denied. 
			ImGearWinForms.RegisterExceptionHandler();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// Initialize the ImageGear Evaluation Manager
			ImGearEvaluationManager.Initialize();
			ImGearEvaluationManager.Mode = ImGearEvaluationMode.EnglishOnly;

            // Initialize the ImageGear Formats Engine
            ImGearCommonFormats.Initialize();

            // Add the ImageGear Office format for loading Office documents and PDF to 
            // save the document as
            ImGearFileFormats.Filters.Add(ImGearOffice.CreateWordFormat());
            // Office filters must be registered before LoadDocument can recognise Word, Excel or
            // PowerPoint streams, and the PDF filter before SaveDocument can write PDF.
            ImGearFileFormats.Filters.Add(ImGearOffice.CreateExcelFormat());
            ImGearFileFormats.Filters.Add(ImGearOffice.CreatePowerPointFormat());
			ImGearFileFormats.Filters.Add(ImGearPDF.CreatePDFFormat());
			// Initialize ImageGear for PDF
			ImGearPDF.Initialize();
		}

        private void BrowseInputFileButtonClick(object sender, EventArgs e)
		{
			// Get defualt image path and verify that it exists. If not, set default image path to 
			// the Windows My Pictures path
            string strInitialPath = AppDomain.CurrentDomain.BaseDirectory;
			// The search goes two folders up from the executable's directory, which matches a
			// bin\Debug or bin\Release layout.
			strInitialPath = Path.GetFullPath(
				Path.Combine(strInitialPath, @"..\..\Images"));

			if (!Directory.Exists(strInitialPath))
				strInitialPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

			using (OpenFileDialog openFileDlg = new OpenFileDialog())
			{
				openFileDlg.Title = "Open Document"; 
				openFileDlg.Filter = "Office Files |*.docx;*.doc;*.dotx;*.docm;*.dotm;*.pptx;*.ppt;*.potx;*.pptm;*.potm;*.ppsx;*.ppsm;" +
                    "*.xlsx;*.xls;*.xlsm;*.xltx;*.xltm";

				// Set initial directory to default image path
                openFileDlg.InitialDirectory = strInitialPath;

				// Show the dialog and get result.
				if (openFileDlg.ShowDialog(this) != DialogResult.OK)
					return;

				// Update input file textbox
				InputFilePath.Text = openFileDlg.FileName;
				UpdateConvertButtonState();
			}
		}

		private void BrowseOutputFileButtonClick(object sender, EventArgs e)
		{
			using (SaveFileDialog saveFileDlg = new SaveFileDialog())
			{
				saveFileDlg.Title = "Save Document"; 

				// Filter for generic and optional extensions
				saveFileDlg.Filter = "PDF files (*.pdf)|*.pdf";

				// Ask the user to confirm overwriting the destination file if it exists
				saveFileDlg.OverwritePrompt = true;

				// Show the dialog and get result.
				if (saveFileDlg.ShowDialog(this) != DialogResult.OK)
					return;

				// Update output file textbox
				OutputFilePath.Text = saveFileDlg.FileName;
				UpdateConvertButtonState();
			}
		}

		/// <summary>
		/// Runs only once both paths are set, since the button stays disabled until then. A missing
		/// or locked input file is reported in a message box.
		/// </summary>
		private void ConvertFileButtonClick(object sender, EventArgs e)
		{

            FileStream inputStream;
            try
            {
                inputStream = new FileStream(InputFilePath.Text, FileMode.Open,
						FileAccess.Read, FileShare.Read);
            }
            catch (IOException ex)
            {
                MessageBox.Show(String.Format(
                    "Could not load file {0}. {1}", InputFilePath.Text, ex.Message),
                    "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            using (FileStream stream = inputStream)
			{
				try
				{
                    // Create a ImGearDocument to load the file
                    igDocument = ImGearFileFormats.LoadDocument(stream, 0, -1);
				
				}
				catch (ImGearException ex)
				{
					if (igDocument != null)
					{
						igDocument.Dispose();
						igDocument = null;
					}
					MessageBox.Show(String.Format(
						"Could not load file {0}. {1}", InputFilePath.Text, ex.Message), 
						"", MessageBoxButtons.OK, MessageBoxIcon.Error);


					return;
				}
			}


		    // This point is reached only after a successful load, so igDocument is non-null here.
		    // FileMode.Create truncates an existing output file before the save begins, so a
		    // failed save leaves it empty or partial.
		    using (FileStream stream = new FileStream(OutputFilePath.Text, FileMode.Create, FileAccess.ReadWrite))
			{
				try
				{
					// Save as the document as PDF
                    ImGearFileFormats.SaveDocument(igDocument, stream, 0, ImGearSavingModes.Overwrite, ImGearSavingFormats.PDF, null);
				}
				catch (Exception ex)
				{
					MessageBox.Show(String.Format(
						"Could not save file {0}. {1}", OutputFilePath.Text, ex.Message), 
						"", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				finally
				{
					// Close the document
					if (igDocument != null)
					{
						// The finally block disposes the document on success and on a failed save
						// alike, so each click starts from a null igDocument.
						igDocument.Dispose();
						igDocument = null;
					}
				}
			}

			// Reached only when the save did not throw; both catch paths return before the status
			// update.
			toolStripStatusLabel.Text = String.Format("File converted to {0}.",
					OutputFilePath.Text);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Make sure the document is disposed
            if (igDocument != null)
            {
                // Disposed before ImGearPDF.Terminate so that no document outlives the PDF engine
                // it may depend on.
                igDocument.Dispose();
                igDocument = null;
            }

            // Terminate ImageGear for PDF
            ImGearPDF.Terminate();

            base.OnFormClosed(e);
        }

		private void UpdateConvertButtonState()
        {
			// The button is only ever enabled, never disabled, and both text boxes are read-only,
			// so once both paths are set it stays enabled for the life of the form.
			if (String.IsNullOrEmpty(InputFilePath.Text) || String.IsNullOrEmpty(OutputFilePath.Text))
				return;

			ConvertFileButton.Enabled = true;
		}



	}
}

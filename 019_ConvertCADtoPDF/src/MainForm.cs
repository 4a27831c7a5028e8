/*
 * Turns a DWG, DXF or DGN drawing into a PDF through ImageGear, from a single window. The
 * constructor sets up the library and adds the three CAD formats before any button can be used.
 * The browse buttons fill the two path boxes. The Convert button then calls ValidateParameters,
 * BuildPDFOptions and ExportCADtoPDF in that order, each reading the text boxes and combo boxes as
 * shared state. The conversion runs on the UI thread, so EnableUI locks the controls and SetStatus
 * repaints the status bar to keep progress and results visible.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using ImageGear.Formats.CAD;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Windows.Forms;

namespace ConvertCADtoPDF
{
    public class MainForm : Form
    {
        private IContainer components;
        private GroupBox groupBoxInputFile;
        private Button buttonBrowseInputFilePath;
        private TextBox textBoxInputFilePath;
        private GroupBox groupBoxOutputFile;
        private Button buttonBrowseOutputFilePath;
        private TextBox textBoxOutputFilePath;
        private Button buttonConvert;
        private Button buttonCancel;
        private GroupBox groupExportOptions;
        private ComboBox comboBoxModelExport;
        private Label labelModelExport;
        private Label labelPDFVersion;
        private ComboBox comboBoxPDFVersion;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel statusLabel;

        /// <summary>
        /// Resolves two folders above the executable's directory into Images\CAD; for example, a
        /// base of C:\app\bin\Debug\ gives C:\app\Images\CAD, where both file dialogs start.
        /// </summary>
        private String CommonImagesDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\Images\CAD"));

        public MainForm()
        {
            //If Drarivan image sample directory doesn't exist
            if (!Directory.Exists(CommonImagesDirectory))
                //set the current directory to system's common picture directory
                CommonImagesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            // The folder fallback above runs before the controls are built, and the library setup
            // below runs after them.
            InitializeComponent();

            // Initialize ImageGear for .NET
            try
            {
                // initialize evaluation mode
                ImGearEvaluationManager.Initialize();

                // Sets the evaluation mode.
                // Set the value to ImGearEvaluationMode.RedStamp to stamp the evaluation red 'X'.
                // Note: Setting this value to ImGearEvaluationMode.NoStamp
                // may be in violation of the End-User License Agreement.
                ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;

                // Common formats are initialized after the evaluation mode is set and before the
                // CAD filters are appended to ImGearFileFormats.Filters, the same class whose
                // LoadPage and SavePage the export calls.
                ImGearCommonFormats.Initialize();

                // Add ImageGear CAD support
                ImGearFileFormats.Filters.Add(ImGearCAD.CreateDWGFormat());
                ImGearFileFormats.Filters.Add(ImGearCAD.CreateDXFFormat());
                ImGearFileFormats.Filters.Add(ImGearCAD.CreateDGNFormat());

                ImGearWinForms.RegisterExceptionHandler();
            }
            catch (Exception exception)
            {
                // A setup failure is only reported here; the form still opens, so later
                // conversions depend on how far setup got.
                ImGearWinForms.ShowExceptionInfo(null, exception);
            }
        }

        /// <summary>
        /// Runs after InitializeComponent has filled the lists, so index 2 is the third PDF version
        /// item and index 0 the first model mode; an index outside the item count would throw.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            //comboBoxPDFVersion defaults to PDF v1.5
            comboBoxPDFVersion.SelectedIndex = 2;
            //comboBoxModelExport defaults to 2D
            comboBoxModelExport.SelectedIndex = 0;
        }

        // Select the input CAD file.
        private void ButtonBrowseInputFilePath_Click(object sender, EventArgs e)
        {
            OpenFileDialog OpenDialog = new OpenFileDialog();
            // Text before the bar is the label shown; the three patterns limit the list to the
            // same extensions ValidateParameters accepts.
            OpenDialog.Filter = "CAD Files | *.dwg; *.dxf; *.dgn";
            OpenDialog.Title = "Select a CAD File";
            OpenDialog.Multiselect = false;
            OpenDialog.InitialDirectory = CommonImagesDirectory;

            // A cancelled dialog leaves the current path untouched.
            if (OpenDialog.ShowDialog() == DialogResult.OK)
                textBoxInputFilePath.Text = OpenDialog.FileName;
        }

        // Select the output file name.
        private void ButtonBrowseOutputFilePath_Click(object sender, EventArgs e)
        {
            SaveFileDialog SaveDialog = new SaveFileDialog();

            SaveDialog.Title = "Save As";
            SaveDialog.Filter = "PDF file (*.pdf)|*.pdf";
            // Proposes the input's base name with a .pdf extension, so C:\cad\plan.dwg gives
            // plan.pdf; with an empty input box the proposal is just .pdf.
            SaveDialog.FileName = Path.GetFileNameWithoutExtension(textBoxInputFilePath.Text) + ".pdf";
            SaveDialog.InitialDirectory = CommonImagesDirectory;

            if (SaveDialog.ShowDialog() == DialogResult.OK)
                textBoxOutputFilePath.Text = Path.GetFullPath(SaveDialog.FileName);
        }

        // Close the dialog box.
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        // Convert the CAD file to PDF.
        private void ButtonConvert_Click(object sender, EventArgs e)
        {
            // Status, disabled controls and wait cursor are set before validation because the
            // whole conversion runs synchronously on the UI thread.
            SetStatus("Converting ...");

            EnableUI(false);

            Cursor.Current = Cursors.WaitCursor;

            // When validation fails it has already written its own failure status, so nothing more
            // is shown here.
            if (ValidateParameters())
            {
                // Build PDF options
                 CADPDFSaveOptions options = BuildPDFOptions();

                // Export to PDF
                if (ExportCADtoPDF(options))
                    SetStatus("Successfully converted to: " + Path.GetFileName(textBoxOutputFilePath.Text));
            }
            
            Cursor.Current = Cursors.Default;

            // Controls come back whether validation failed or the export returned true or false.
            EnableUI(true);
        }

        /// <summary>
        /// Checks the input path, the output path and, if needed, overwrite consent, returning true
        /// only when conversion may proceed and writing the failure status itself otherwise.
        /// </summary>
        private bool ValidateParameters()
        {
            bool pass = true;
            String inputFile = textBoxInputFilePath.Text;
            String outputFile = textBoxOutputFilePath.Text;
            String validationErrorMessage = "";

            //Invalid input file
            if (!File.Exists(inputFile) || (!inputFile.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase) && !inputFile.EndsWith(".dxf", StringComparison.OrdinalIgnoreCase) && !inputFile.EndsWith(".dgn", StringComparison.OrdinalIgnoreCase)))
            {
                // The input must exist and end in .dwg, .dxf or .dgn, compared without case, so
                // C:\a\PLAN.DWG passes.
                validationErrorMessage = "Invalid input CAD file specified.\n";
                pass = false;
            }

            //Invalid output file
            if (outputFile.Length == 0 || !OutputDirectoryExists(outputFile) || !outputFile.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
            {
                // Appended with += so a bad input and a bad output are reported together; the
                // output needs a non-empty path, an existing folder and a .pdf ending.
                validationErrorMessage += "Invalid output PDF file specified.";
                pass = false;
            }
            else if (File.Exists(outputFile))				//Validate Overwrite
            {
                String caption = "Confirm Conversion Overwrite";
                // The overwrite prompt appears only when the output path is otherwise valid;
                // answering No sets pass to false without any error text.
                pass = (MessageBox.Show((Path.GetFileName(outputFile) + " already exists.\nDo you want to replace it?"), caption, MessageBoxButtons.YesNo) == DialogResult.Yes);
            }

            //Invalid Options
            if (pass == false)
            {
                // An empty message with pass false can only mean the user declined the overwrite,
                // so that case is reported as cancelled rather than invalid.
                if (validationErrorMessage.Length > 0)
                {
                    MessageBox.Show(validationErrorMessage, "Invalid Export Options", MessageBoxButtons.OK);
                    SetStatus("Conversion failed: " + "Failed to validate parameters.");
                }
                else
                {
                    SetStatus("Conversion failed: Cancelled.");
                }
            }

            return (pass);
        }

        /// <summary>
        /// Path.GetDirectoryName throws ArgumentException for paths with invalid characters, which
        /// counts here as a missing folder; a null directory from a root path also makes
        /// Directory.Exists return false.
        /// </summary>
        private static bool OutputDirectoryExists(String path)
        {
            try
            {
                return Directory.Exists(Path.GetDirectoryName(path));
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        private CADPDFSaveOptions BuildPDFOptions()
        {
            // A fresh object is built on each conversion; the combo boxes' SelectedIndex values
            // are cast straight to the option enums below, so reordering their items in
            // InitializeComponent changes which version and mode get exported.
            CADPDFSaveOptions saveOptions = new CADPDFSaveOptions();

            //pdfVersion
            saveOptions.PDFVersion = (CADPDFSaveOptions.PDFVersionOption)comboBoxPDFVersion.SelectedIndex;

            // Set document properties
            saveOptions.Title = "Convert CAD to PDF with ImageGear .NET";
            saveOptions.Author = "Drarivan";
            saveOptions.Subject = "Convert CAD to PDF with ImageGear .NET";
            saveOptions.Keywords = "Drarivan,CAD,PDF";
            saveOptions.Creator = "Drarivan";
            saveOptions.Producer = "Drarivan";

            // need to specify the raster image DPI
            saveOptions.HatchDPI = 72;
            // Both raster resolutions are fixed at 72 DPI and are not exposed in the UI.
            saveOptions.GeometryDPI = 72;

            // Setting PRCMode
            saveOptions.PRCMode = (CADPDFSaveOptions.PRCModeOption)comboBoxModelExport.SelectedIndex;

            // Setting PRCAllInSingleView
            saveOptions.PRCAllInSingleView = true;
            // Setting ZoomToExtents
            saveOptions.ZoomToExtents = true;

            // Setting EmbedFonts
            saveOptions.EmbedFonts = false;
            // Setting SHXTextAsGeomtery
            saveOptions.SHXTextAsGeomtery = false;
            // Setting TTFTextAsGeomtery
            saveOptions.TTFTextAsGeomtery = false;
            // Setting OptimizeGeometry
            saveOptions.OptimizeGeometry = false;
            // Setting EnableLayers
            saveOptions.EnableLayers = false;
            // Setting IncludeOffLayers
            saveOptions.IncludeOffLayers = false;

            // Setting UseHLR
            saveOptions.UseHLR = false;

            // Setting Encoded
            saveOptions.Encoded = false;

            // Setting IncludeHyperLinks
            saveOptions.IncludeHyperLinks = false;

            // Setting BackgroundColor
            saveOptions.BackgroundColor = BitConverter.ToUInt32(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }, 0);

            // Only the PDF version and the model mode vary with the UI; every other setting above
            // is fixed.
            return saveOptions;
        }

        // Convert the CAD file to PDF.
        private bool ExportCADtoPDF(CADPDFSaveOptions pdfOptions)
        {
            // Loads the page from the input path, attaches the options and writes the PDF,
            // returning false when loading yields null or anything throws.
            bool pass = true;

            try
            {
                // Declared outside the using block so the page outlives the input stream, which is
                // closed before saving.
                ImGearCADPage cadPage = null;

                // Load the CAD file.
                using (Stream inputStream = new FileStream(textBoxInputFilePath.Text, FileMode.Open, FileAccess.Read))
                {
                    // Load the CAD page.
                    cadPage = (ImGearCADPage)ImGearFileFormats.LoadPage(inputStream);
                }

                // Check if the loaded image is null.
                pass = (cadPage != null);
                // A null page skips saving and returns false without any message or status change.
                if (pass)
                {
                    // Set the CAD Page's save options to the PDF options.
                    cadPage.SaveOptions["PDFSaveOptions"] = pdfOptions;

                    // Save the CAD image to a PDF file.
                    using (FileStream outputStream = new FileStream(textBoxOutputFilePath.Text, FileMode.Create, FileAccess.Write))
                    {
                        // The options are stored on the page under the PDFSaveOptions key before
                        // this call; FileMode.Create truncates an existing file, which is why
                        // ValidateParameters asks before overwriting.
                        ImGearFileFormats.SavePage(cadPage, outputStream, ImGearSavingFormats.PDF);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including the explicit cast throwing when the loaded page is not a
                // CAD page, is shown to the user and written to the status bar.
                MessageBox.Show(ex.Message, "Error During Conversion", MessageBoxButtons.OK);
                SetStatus("Conversion failed: " + ex.Message);
                pass = false;
            }
            return pass;
        }        


        // Enable or disable UI.
        private void EnableUI(Boolean enable)
        {
            // Each input control is toggled, while the group boxes and labels stay enabled.
            buttonConvert.Enabled = enable;
            buttonCancel.Enabled = enable;
            buttonBrowseInputFilePath.Enabled = enable;
            buttonBrowseOutputFilePath.Enabled = enable;
            textBoxInputFilePath.Enabled = enable;
            textBoxOutputFilePath.Enabled = enable;
            comboBoxPDFVersion.Enabled = enable;
            comboBoxModelExport.Enabled = enable;
        }

        // Update status bar with a new message.
        private void SetStatus(string message)
        {
            statusLabel.Text = message;
            // Update forces an immediate repaint, since the blocking conversion would otherwise
            // keep the new text from showing until it finishes.
            statusStrip.Update();
        }

        /// Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are disposed only on an explicit dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.groupBoxInputFile = new System.Windows.Forms.GroupBox();
            this.buttonBrowseInputFilePath = new System.Windows.Forms.Button();
            this.textBoxInputFilePath = new System.Windows.Forms.TextBox();
            this.groupBoxOutputFile = new System.Windows.Forms.GroupBox();
            this.buttonBrowseOutputFilePath = new System.Windows.Forms.Button();
            this.textBoxOutputFilePath = new System.Windows.Forms.TextBox();
            this.buttonConvert = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupExportOptions = new System.Windows.Forms.GroupBox();
            this.comboBoxModelExport = new System.Windows.Forms.ComboBox();
            this.labelModelExport = new System.Windows.Forms.Label();
            this.labelPDFVersion = new System.Windows.Forms.Label();
            this.comboBoxPDFVersion = new System.Windows.Forms.ComboBox();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.groupBoxInputFile.SuspendLayout();
            this.groupBoxOutputFile.SuspendLayout();
            this.groupExportOptions.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxInputFile
            // 
            this.groupBoxInputFile.Controls.Add(this.buttonBrowseInputFilePath);
            this.groupBoxInputFile.Controls.Add(this.textBoxInputFilePath);
            this.groupBoxInputFile.Location = new System.Drawing.Point(12, 12);
            this.groupBoxInputFile.Name = "groupBoxInputFile";
            this.groupBoxInputFile.Size = new System.Drawing.Size(380, 55);
            this.groupBoxInputFile.TabIndex = 2;
            this.groupBoxInputFile.TabStop = false;
            this.groupBoxInputFile.Text = "Input CAD File";
            // 
            // buttonBrowseInputFilePath
            // 
            this.buttonBrowseInputFilePath.Location = new System.Drawing.Point(299, 18);
            this.buttonBrowseInputFilePath.Name = "buttonBrowseInputFilePath";
            this.buttonBrowseInputFilePath.Size = new System.Drawing.Size(75, 24);
            this.buttonBrowseInputFilePath.TabIndex = 1;
            this.buttonBrowseInputFilePath.Text = "Browse ...";
            this.buttonBrowseInputFilePath.UseVisualStyleBackColor = true;
            this.buttonBrowseInputFilePath.Click += new System.EventHandler(this.ButtonBrowseInputFilePath_Click);
            // 
            // textBoxInputFilePath
            // 
            this.textBoxInputFilePath.Location = new System.Drawing.Point(7, 20);
            this.textBoxInputFilePath.Name = "textBoxInputFilePath";
            this.textBoxInputFilePath.Size = new System.Drawing.Size(286, 20);
            this.textBoxInputFilePath.TabIndex = 0;
            // 
            // groupBoxOutputFile
            // 
            this.groupBoxOutputFile.Controls.Add(this.buttonBrowseOutputFilePath);
            this.groupBoxOutputFile.Controls.Add(this.textBoxOutputFilePath);
            this.groupBoxOutputFile.Location = new System.Drawing.Point(12, 72);
            this.groupBoxOutputFile.Name = "groupBoxOutputFile";
            this.groupBoxOutputFile.Size = new System.Drawing.Size(380, 55);
            this.groupBoxOutputFile.TabIndex = 3;
            this.groupBoxOutputFile.TabStop = false;
            this.groupBoxOutputFile.Text = "Output PDF File";
            // 
            // buttonBrowseOutputFilePath
            // 
            this.buttonBrowseOutputFilePath.Location = new System.Drawing.Point(300, 18);
            this.buttonBrowseOutputFilePath.Name = "buttonBrowseOutputFilePath";
            this.buttonBrowseOutputFilePath.Size = new System.Drawing.Size(75, 24);
            this.buttonBrowseOutputFilePath.TabIndex = 1;
            this.buttonBrowseOutputFilePath.Text = "Browse ...";
            this.buttonBrowseOutputFilePath.UseVisualStyleBackColor = true;
            this.buttonBrowseOutputFilePath.Click += new System.EventHandler(this.ButtonBrowseOutputFilePath_Click);
            // 
            // textBoxOutputFilePath
            // 
            this.textBoxOutputFilePath.Location = new System.Drawing.Point(7, 20);
            this.textBoxOutputFilePath.Name = "textBoxOutputFilePath";
            this.textBoxOutputFilePath.Size = new System.Drawing.Size(286, 20);
            this.textBoxOutputFilePath.TabIndex = 0;
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(236, 224);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(75, 23);
            this.buttonConvert.TabIndex = 5;
            this.buttonConvert.Text = "Convert";
            this.buttonConvert.UseVisualStyleBackColor = true;
            this.buttonConvert.Click += new System.EventHandler(this.ButtonConvert_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(317, 224);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // groupExportOptions
            // 
            this.groupExportOptions.Controls.Add(this.comboBoxModelExport);
            this.groupExportOptions.Controls.Add(this.labelModelExport);
            this.groupExportOptions.Controls.Add(this.labelPDFVersion);
            this.groupExportOptions.Controls.Add(this.comboBoxPDFVersion);
            this.groupExportOptions.Location = new System.Drawing.Point(12, 134);
            this.groupExportOptions.Name = "groupExportOptions";
            this.groupExportOptions.Size = new System.Drawing.Size(380, 84);
            this.groupExportOptions.TabIndex = 7;
            this.groupExportOptions.TabStop = false;
            this.groupExportOptions.Text = "Export Options";
            // 
            // comboBoxModelExport
            // 
            this.comboBoxModelExport.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxModelExport.FormattingEnabled = true;
            this.comboBoxModelExport.Items.AddRange(new object[] {
            "2D",
            "3D"});
            this.comboBoxModelExport.Location = new System.Drawing.Point(130, 48);
            this.comboBoxModelExport.Name = "comboBoxModelExport";
            this.comboBoxModelExport.Size = new System.Drawing.Size(245, 21);
            this.comboBoxModelExport.TabIndex = 45;
            // 
            // labelModelExport
            // 
            this.labelModelExport.AutoSize = true;
            this.labelModelExport.Location = new System.Drawing.Point(7, 55);
            this.labelModelExport.Name = "labelModelExport";
            this.labelModelExport.Size = new System.Drawing.Size(102, 13);
            this.labelModelExport.TabIndex = 42;
            this.labelModelExport.Text = "Model Export Mode:";
            // 
            // labelPDFVersion
            // 
            this.labelPDFVersion.AutoSize = true;
            this.labelPDFVersion.Location = new System.Drawing.Point(7, 27);
            this.labelPDFVersion.Name = "labelPDFVersion";
            this.labelPDFVersion.Size = new System.Drawing.Size(69, 13);
            this.labelPDFVersion.TabIndex = 34;
            this.labelPDFVersion.Text = "PDF Version:";
            // 
            // comboBoxPDFVersion
            // 
            this.comboBoxPDFVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxPDFVersion.FormattingEnabled = true;
            this.comboBoxPDFVersion.Items.AddRange(new object[] {
            "PDF v1.3",
            "PDF v1.4",
            "PDF v1.5",
            "PDF v1.6",
            "PDF v1.7"});
            this.comboBoxPDFVersion.Location = new System.Drawing.Point(130, 20);
            this.comboBoxPDFVersion.Name = "comboBoxPDFVersion";
            this.comboBoxPDFVersion.Size = new System.Drawing.Size(244, 21);
            this.comboBoxPDFVersion.TabIndex = 27;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 253);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(404, 22);
            this.statusStrip.TabIndex = 8;
            this.statusStrip.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(100, 17);
            this.statusLabel.Text = "                               ";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(404, 275);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.groupExportOptions);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonConvert);
            this.Controls.Add(this.groupBoxOutputFile);
            this.Controls.Add(this.groupBoxInputFile);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximumSize = new System.Drawing.Size(9999, 9999);
            this.MinimumSize = new System.Drawing.Size(16, 39);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Convert CAD to PDF";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.groupBoxInputFile.ResumeLayout(false);
            this.groupBoxInputFile.PerformLayout();
            this.groupBoxOutputFile.ResumeLayout(false);
            this.groupBoxOutputFile.PerformLayout();
            this.groupExportOptions.ResumeLayout(false);
            this.groupExportOptions.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}

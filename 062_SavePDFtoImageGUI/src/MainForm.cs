/*
 * Shows a PDF document one page at a time in an ImageGear page view and writes the displayed page
 * to a JPEG file. The constructor picks the open-dialog folder, puts the library in watermark
 * evaluation mode and registers the JPEG, PDF and PostScript formats before any file can be
 * opened. Opening a file replaces igDocument and resets currentPageIndex to the first page. The
 * View handlers move that index, and ValidateMenuState then enables only the moves that stay
 * inside the page range. The Settings dialog fills the JPEG option fields kept between saves, and
 * OnFormClosed disposes the document before calling ImGearPDF.Terminate.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;


namespace SavePDFtoImageGUI
{
    public partial class MainForm : System.Windows.Forms.Form
    {
        #region Private Declarations

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem menuItemFile;
        private System.Windows.Forms.ToolStripMenuItem menuItemFileOpen;
        private System.Windows.Forms.ToolStripMenuItem menuItemView;        
        private System.Windows.Forms.ToolStripMenuItem menuItemViewFirstPage;
        private System.Windows.Forms.ToolStripMenuItem menuItemViewNextPage;
        private System.Windows.Forms.ToolStripMenuItem menuItemViewPreviousPage;
        private System.Windows.Forms.ToolStripMenuItem menuItemViewLastPage;
        private System.Windows.Forms.StatusStrip statusStrip;
        private ImageGear.Windows.Forms.ImGearPageView igPageView;
        private System.Windows.Forms.ToolStripStatusLabel statusLabel;
        private System.Windows.Forms.ToolStripMenuItem menuItemSaveToJpegSave;
        private System.Windows.Forms.ToolStripMenuItem menuItemSaveToJpegSettings;

        /// <summary>
        /// Zero-based index of the page shown right after a document is opened.
        /// </summary>
        private const int FIRST_PAGE = 0;

        /// <summary>
        /// Folder where the open dialog starts. The constructor replaces it, and each successful
        /// pick replaces it again, so the next dialog opens in the folder of the last file.
        /// </summary>
        private string fileOpenDialogInitialDirectory = Environment.GetFolderPath( Environment.SpecialFolder.MyPictures );
        private string fileSaveDialogInitialDIrectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..\\..\\Images"));

        /// <summary>
        /// JPEG options kept between Settings dialogs. They are bytes, so they hold 0 to 255, and
        /// the settings form allows OK only for text that parses into that range.
        /// </summary>
        private byte chrominance = 30;
        private byte luminance   = 24;        
        /// <summary>
        /// These map to combo indexes in SettingsForm: thumbnail is index 1 of the image size box
        /// and high resolution is index 1 of the resolution box. showPreview makes the save handler
        /// reload the written file and display it.
        /// </summary>
        private bool isHighResolution = false;
        private bool isThumbnail      = false;
        private bool showPreview      = false;
        
        private const int  rasterizationBitDepth = 24;
        /// <summary>
        /// The open PDF document, or null when none is loaded. This form owns it and disposes it
        /// when a new file replaces it or the form closes.
        /// </summary>
        private ImGearPDFDocument igDocument     = null;
        /// <summary>
        /// Zero-based index into igDocument.Pages of the page shown in igPageView; it only has
        /// meaning while igDocument is not null.
        /// </summary>
        private int               currentPageIndex;        

        #endregion

        #region Constructor

        public MainForm()
        {
            //
            // Required designer variable.
            //
            InitializeComponent();

            // Prefers an Images folder two levels above the executable's directory; if that folder
            // does not exist, the open dialog starts in My Pictures instead.
            string executableDirectory = AppDomain.CurrentDomain.BaseDirectory;

            executableDirectory= Path.GetFullPath(Path.Combine(executableDirectory, "..\\..\\Images"));
            if( !Directory.Exists( executableDirectory ) )
                executableDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures);

            fileOpenDialogInitialDirectory = executableDirectory;

            // No document is loaded yet, so this call leaves View and Save disabled until a PDF
            // opens.
            ValidateMenuState();

            //=========================================================================

            // Initialize the ImageGear for .NET Library. This sample program is designed
            // to run in evaluation mode by default.
            ImGearEvaluationManager.Initialize();
            ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;

            //========================================================================

            //========================================================
            // Adding format support

            ImGearCommonFormats.Initialize();
           
            //========================================================
            // With the ImGearCommonFormats class, the JPEG format will appear in any
            // OpenFileDialog or SaveFileDialog. In this case, that means it will be in the
            // ImGearFilters object contained in the ImGearPageView control.
            // Similarly, the JPEG format will also appear in the ImGearFilters object in
			// the ImGearFileFormats class.
            ImGearFileFormats.Filters.Set ( ImGearCommonFormats.CreateJpegFormat() );
          
			
            //========================================================
            // Add PDF and PostScript format support.
            
            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
            // Both inserts go to index 0, so PostScript ends up ahead of PDF, and both sit ahead
            // of the JPEG filter set above.
            ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());

            // ImGearPDF.Initialize runs after the PDF and PostScript filters are registered. The
            // PDF filter's XFAAllowed parameter is then set to true by name.
            ImGearPDF.Initialize();
            ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName("XFAAllowed").Value = true; 
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // It's important to terminate the library before exiting the application or to free its resources.
            if (igDocument != null)
            {
                // The open document is disposed and cleared before ImGearPDF.Terminate is called
                // below.
                igDocument.Dispose();
                igDocument = null;
            }
            ImGearPDF.Terminate();

            // Detach the page display.
            igPageView.Display = null;
            base.OnFormClosed(e);
        }

        #endregion

        #region Dispose

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Only the designer's component container is released here; the PDF document and
            // library are handled in OnFormClosed.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.menuItemFile = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewFirstPage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewNextPage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewPreviousPage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemViewLastPage = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.igPageView = new ImageGear.Windows.Forms.ImGearPageView();
            this.menuItemSaveToJpegSave = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemSaveToJpegSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFile,
            this.menuItemView});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(651, 24);
            this.menuStrip.TabIndex = 0;
            this.menuStrip.Text = "menuStrip1";
            // 
            // menuItemFile
            // 
            this.menuItemFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFileOpen,
            this.menuItemSaveToJpegSave,
            this.menuItemSaveToJpegSettings});
            this.menuItemFile.Name = "menuItemFile";
            this.menuItemFile.Size = new System.Drawing.Size(37, 20);
            this.menuItemFile.Text = "File";
            // 
            // menuItemFileOpen
            // 
            this.menuItemFileOpen.Name = "menuItemFileOpen";
            this.menuItemFileOpen.Size = new System.Drawing.Size(179, 22);
            this.menuItemFileOpen.Text = "Open...";
            this.menuItemFileOpen.Click += new System.EventHandler(this.menuItemFileOpen_Click);
            // 
            // menuItemView
            // 
            this.menuItemView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemViewFirstPage,
            this.menuItemViewNextPage,
            this.menuItemViewPreviousPage,
            this.menuItemViewLastPage});
            this.menuItemView.Name = "menuItemView";
            this.menuItemView.Size = new System.Drawing.Size(44, 20);
            this.menuItemView.Text = "View";
            // 
            // menuItemViewFirstPage
            // 
            this.menuItemViewFirstPage.Name = "menuItemViewFirstPage";
            this.menuItemViewFirstPage.Size = new System.Drawing.Size(152, 22);
            this.menuItemViewFirstPage.Text = "First Page";
            this.menuItemViewFirstPage.Click += new System.EventHandler(this.menuItemViewFirstPage_Click);
            // 
            // menuItemViewNextPage
            // 
            this.menuItemViewNextPage.Name = "menuItemViewNextPage";
            this.menuItemViewNextPage.Size = new System.Drawing.Size(152, 22);
            this.menuItemViewNextPage.Text = "Next Page";
            this.menuItemViewNextPage.Click += new System.EventHandler(this.menuItemViewNextPage_Click);
            // 
            // menuItemViewPreviousPage
            // 
            this.menuItemViewPreviousPage.Name = "menuItemViewPreviousPage";
            this.menuItemViewPreviousPage.Size = new System.Drawing.Size(152, 22);
            this.menuItemViewPreviousPage.Text = "Previous Page";
            this.menuItemViewPreviousPage.Click += new System.EventHandler(this.menuItemViewPreviousPage_Click);
            // 
            // menuItemViewLastPage
            // 
            this.menuItemViewLastPage.Name = "menuItemViewLastPage";
            this.menuItemViewLastPage.Size = new System.Drawing.Size(152, 22);
            this.menuItemViewLastPage.Text = "Last Page";
            this.menuItemViewLastPage.Click += new System.EventHandler(this.menuItemViewLastPage_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 411);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(651, 22);
            this.statusStrip.TabIndex = 1;
            this.statusStrip.Text = "statusStrip1";
            // 
            // statusLabel
            // 
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(636, 17);
            this.statusLabel.Spring = true;
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // igPageView
            // 
            this.igPageView.BindArrowKeyScrolling = false;
            this.igPageView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.igPageView.Display = null;
            this.igPageView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.igPageView.HorizontalArrowIncerment = 1;
            this.igPageView.Location = new System.Drawing.Point(0, 24);
            this.igPageView.Name = "igPageView";
            this.igPageView.NotifyPageDown = null;
            this.igPageView.NotifyPageUp = null;
            this.igPageView.Page = null;
            this.igPageView.Size = new System.Drawing.Size(651, 387);
            this.igPageView.TabIndex = 2;
            this.igPageView.UseConfiguredScrollbarIncrements = false;
            this.igPageView.VerticalArrowIncerment = 1;
            // 
            // menuItemSaveToJpegSave
            // 
            this.menuItemSaveToJpegSave.Name = "menuItemSaveToJpegSave";
            this.menuItemSaveToJpegSave.Size = new System.Drawing.Size(179, 22);
            this.menuItemSaveToJpegSave.Text = "Save Current Page...";
            this.menuItemSaveToJpegSave.Click += new System.EventHandler(this.menuItemSaveToJpegSave_Click);
            // 
            // menuItemSaveToJpegSettings
            // 
            this.menuItemSaveToJpegSettings.Name = "menuItemSaveToJpegSettings";
            this.menuItemSaveToJpegSettings.Size = new System.Drawing.Size(179, 22);
            this.menuItemSaveToJpegSettings.Text = "Settings...";
            this.menuItemSaveToJpegSettings.Click += new System.EventHandler(this.menuItemSaveToJpegSettings_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(651, 433);
            this.Controls.Add(this.igPageView);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.menuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip;
            this.Name = "MainForm";
            this.Text = "Save PDF to Image";
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Recomputes which View and Save items can be used from igDocument, currentPageIndex and
        /// the page in the view. Example: with 3 pages at index 2, First and Previous are enabled
        /// and Last and Next are disabled. With a single page, the whole View menu is disabled.
        /// </summary>
        private void ValidateMenuState()
        {
            if (igDocument != null)
            {
                bool isMultiPage                  = igDocument.Pages.Count > 1;
                menuItemView.Enabled              = isMultiPage;
                menuItemSaveToJpegSave.Enabled    = (igPageView.Page != null);
                menuItemViewFirstPage.Enabled     = isMultiPage && (currentPageIndex > 0);
                menuItemViewLastPage.Enabled      = isMultiPage && (currentPageIndex >= 0 && currentPageIndex < igDocument.Pages.Count - 1);
                // Next shares Last's condition and Previous shares First's, so each pair is
                // enabled together, and the View handlers cannot step outside Pages.
                menuItemViewNextPage.Enabled      = isMultiPage && menuItemViewLastPage.Enabled;
                menuItemViewPreviousPage.Enabled  = isMultiPage && menuItemViewFirstPage.Enabled;
            }
            else
            {
                // With no document, only the View menu and the Save item are turned off; the View
                // sub-items keep their last state but cannot be reached.
                menuItemView.Enabled              = false;
                menuItemSaveToJpegSave.Enabled    = false;
            }
        }

        #endregion

        #region Event Handlers

#region File

        private void menuItemFileExit_Click( object sender, System.EventArgs e )
        {
            this.Close();
        }


        /// <summary>
        /// Lets the user pick a PDF, releases any current document, loads the new one and shows its
        /// first page. Any failure goes to a message box and to the status bar.
        /// </summary>
        private void menuItemFileOpen_Click( object sender, System.EventArgs e )
        {
            //
            // Load the PDF document
            //
            try
            {
                using (OpenFileDialog openFileDialog = new OpenFileDialog())
                {
                    openFileDialog.Filter = "PDF Files (*.PDF)|*.PDF";
                    openFileDialog.InitialDirectory = fileOpenDialogInitialDirectory;

                    if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // Save current open dialog initial directory, because next time
                        // we will want to remember where we left off from..
                        //
                        fileOpenDialogInitialDirectory = Path.GetDirectoryName(openFileDialog.FileName);

                        // Release the previously loaded document.
                        if (igDocument != null)
                        {
                            // The view is detached from the old page before its document is
                            // disposed, so the view never holds a page of a disposed document.
                            igPageView.Page = null;
                            igDocument.Dispose();
                            igDocument = null;
                        }

                        using (Stream streamIn = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read))
                        {
                            // Loads starting at FIRST_PAGE with a count of -1. The as cast gives
                            // null when the result is not an ImGearPDFDocument, and the check
                            // below turns that into an error.
                            igDocument = ImGearFileFormats.LoadDocument(streamIn, FIRST_PAGE, -1) as ImGearPDFDocument;
                            currentPageIndex = FIRST_PAGE;
                        }

                        // By this point the previous document has already been released, so after
                        // this exception no document is loaded.
                        if (igDocument == null)
                        {
                            throw new ApplicationException("File is not PDF document.");
                        }

                        igPageView.Page = igDocument.Pages[currentPageIndex];

                        igPageView.Refresh();
                        ValidateMenuState();
                        statusLabel.Text = "PDF document is successfully loaded from \"" + openFileDialog.FileName + "\".";
                    }
                }
            }
            catch( System.Exception ex )
            {
                // Refreshes the menus for whatever igDocument holds after the failure; it is null
                // if the old document was released, so View and Save become disabled.
                ValidateMenuState();
                MessageBox.Show( this, ex.Message, "PDF Document Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                statusLabel.Text = ex.Message;
            }
        }

#endregion

#region View


        /// <summary>
        /// Each View handler sets currentPageIndex, shows that page, updates the menus and then
        /// redraws. They rely on ValidateMenuState having disabled any move that would leave the
        /// page range.
        /// </summary>
        private void menuItemViewFirstPage_Click( object sender, System.EventArgs e )
        {
            currentPageIndex = 0 ;
            igPageView.Page = igDocument.Pages[currentPageIndex];
            ValidateMenuState();
            igPageView.Refresh();
        }

        private void menuItemViewNextPage_Click( object sender, System.EventArgs e )
        {
            // Next is enabled only while the index is below Count - 1, so this increment stays
            // inside Pages.
            currentPageIndex++;
            igPageView.Page = igDocument.Pages[currentPageIndex];
            ValidateMenuState();
            igPageView.Refresh();
        }

        private void menuItemViewPreviousPage_Click( object sender, System.EventArgs e )
        {
            // Previous is enabled only while the index is above 0, so this decrement never goes
            // below zero.
            currentPageIndex--;
            igPageView.Page = igDocument.Pages[currentPageIndex];
            ValidateMenuState();
            igPageView.Refresh();
        }

        private void menuItemViewLastPage_Click( object sender, System.EventArgs e )
        {
            // The last page is at index Count - 1; for a 5-page document that is index 4.
            currentPageIndex = igDocument.Pages.Count - 1;
            igPageView.Page = igDocument.Pages[currentPageIndex];
            ValidateMenuState();
            igPageView.Refresh();
        }

#endregion

#region SaveToJpeg

        /// <summary>
        /// Copies the current JPEG options into the dialog and writes them back only when it closes
        /// with OK; Cancel leaves every field unchanged.
        /// </summary>
        private void menuItemSaveToJpegSettings_Click( object sender, System.EventArgs e )
        {
            using (SettingsForm settingsForm = new SettingsForm())
            {
                settingsForm.textBoxChrominance.Text  = chrominance.ToString();
                settingsForm.textBoxLuminance.Text    = luminance.ToString();
                settingsForm.comboBoxImageSize.SelectedIndex = (isThumbnail) ? 1 : 0;
                // In thumbnail mode the resolution box has no selection (-1), which matches
                // SettingsForm disabling that box for thumbnails.
                settingsForm.comboBoxResolution.SelectedIndex = (isThumbnail) ? -1 : 
                                                                (isHighResolution) ? 1 : 0;
                settingsForm.checkBoxPreview.Checked = showPreview;

                if (settingsForm.ShowDialog(this) == DialogResult.OK)
                {
                    // Parsing succeeds here because SettingsForm enables OK only while both text
                    // boxes parse as bytes.
                    chrominance = byte.Parse(settingsForm.textBoxChrominance.Text);
                    luminance = byte.Parse(settingsForm.textBoxLuminance.Text);
                    isThumbnail = (settingsForm.comboBoxImageSize.SelectedIndex == 1);
                    // If Thumbnail was chosen, the resolution index is -1, so isHighResolution
                    // becomes false.
                    isHighResolution = (settingsForm.comboBoxResolution.SelectedIndex == 1);
                    showPreview = settingsForm.checkBoxPreview.Checked;
                }
            }
        }

        /// <summary>
        /// Asks for a JPEG file name and writes the current page to it through
        /// SavePdfPageAsJpegImage. If preview is on, it reloads the written file and shows it in a
        /// modal PreviewForm at a fixed zoom of 1 on both axes.
        /// </summary>
        private void menuItemSaveToJpegSave_Click(object sender, System.EventArgs e)
        {
            using (SaveFileDialog saveFileDialog = new SaveFileDialog())
            {
                // This sample project only accepts the JPEG extension, of course, JPEG does not
                // allow for the writing of multi-page files, so only the current page of the
				// PDF will be copied to the JPEG.
				//
                saveFileDialog.Filter = "JPEG Files (*.JPEG; *.JPG)|*.JPG;*.JPEG";

                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    fileSaveDialogInitialDIrectory = Path.GetDirectoryName(saveFileDialog.FileName);
                    try
                    {
                        SavePdfPageAsJpegImage( saveFileDialog.FileName );
                        // currentPageIndex is zero-based, so the message adds 1; index 0 is
                        // reported as Page #1.
                        statusLabel.Text = "Page #" + (currentPageIndex + 1) + " is saved as JPEG image to " + saveFileDialog.FileName;
                        
                        if( showPreview ) {
                            ImGearPage igSavedPage;
                            // The stream closes as soon as the page is loaded, before the preview
                            // window opens.
                            using (Stream streamIn = new FileStream(saveFileDialog.FileName, FileMode.Open, FileAccess.Read))
                            {
                                igSavedPage = ImGearFileFormats.LoadPage(streamIn, 0);
                            }
                            using (PreviewForm previewForm = new PreviewForm())
                            {
                                previewForm.igPageView.Page = igSavedPage;
                                // Fixing both axes at a zoom of 1 keeps the preview from using the
                                // view's default zoom.
                                ImGearZoomInfo zoomInfo = new ImGearZoomInfo();
                                zoomInfo.Horizontal.Fixed = true;
                                zoomInfo.Horizontal.Value = 1;
                                zoomInfo.Vertical.Fixed = true;
                                zoomInfo.Vertical.Value = 1;
                                previewForm.igPageView.Display.UpdateZoomFrom(zoomInfo);
                                previewForm.ShowDialog(this);
                            }
                        }

                    }
                    catch( System.Exception ex )
                    {
                        // Failures from either the save or the preview reach this message, which
                        // shows the one-based page number and the target path.
                        string message = "Page #" + (currentPageIndex + 1) + " is not saved as JPEG image to " + saveFileDialog.FileName + 
                                    " with error \"" + ex.Message + "\"";
                        statusLabel.Text = message; 
                        MessageBox.Show( this, message, "Saving Error", MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    }
                }
            }
        }
#endregion

#endregion

    }
}

/*
 * Loads a PDF with ImageGear, shows one page at a time, stamps an image or a text watermark onto
 * every page, and saves the result under a chosen name. The handlers share two fields: the loaded
 * document, which the open handler replaces, and the current page index, which the navigation
 * handlers move. The watermark and save handlers throw when no document is loaded, and the catch
 * blocks report that. Every menu handler ends by calling RefreshView, which works out which menus
 * are enabled from the document and the index.
 */
using System;
using System.IO;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Windows.Forms;

namespace AddWatermarkToPDFPage
{
	/// <summary>
	/// Main form for the Add Watermark to PDF Page demo
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		// Constants for loading images
		const int FIRST_PAGE = 0;
        /// <summary>
        /// Passed as the page count to LoadDocument and Save so that every page from FIRST_PAGE
        /// onward is read or written.
        /// </summary>
        const int ALL_PAGES = -1;
        const int ONE_PAGE = 1;

        const string TITLE = "Add Watermark to PDF";

        const string OPEN_FILTER = "PDF (*.PDF)|*.PDF";
        const string SAVE_FILTER = "PDF (*.PDF)|*.PDF";

        /// <summary>
        /// Null until a file is opened successfully. Each open disposes the previous document, and
        /// a failed open leaves this null.
        /// </summary>
        private ImGearPDFDocument igDocument;
        /// <summary>
        /// Zero-based index into igDocument.Pages. It is reset to 0 on each successful open and
        /// otherwise changed only by DisplayAnotherPdfPage.
        /// </summary>
        private int currentPageIndex = 0;
        private string openFileDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        private string currentFilePath = String.Empty;
        /// <summary>
        /// Page of the watermark image file passed to LoadPage. A single-page PNG has only page 0.
        /// </summary>
        private int watermarkImagePageIndex = 0;
        private string watermarkText = "Draft";
        /// <summary>
        /// Resolved two folders above the executable's folder. For example, an executable in
        /// project\bin\Debug resolves this to project\Images\SampleWatermark.png.
        /// </summary>
        private string watermarkImagePath = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"..\..\Images\SampleWatermark.png"));

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem watermarkToolStripMenuItem;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.ToolStripStatusLabel statusLabel;
		private System.Windows.Forms.ToolStripMenuItem openPDFToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem goToToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nextPageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem previousPageToolStripMenuItem;
		private ImGearPageView igPageView;
		private System.Windows.Forms.ToolStripMenuItem savePDFAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addImageWatermarkToAllPagesToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem addTextWatermarkToAllPagesTextToolStripMenuItem;

		/// <summary>
		/// Constructor
		/// </summary>
		public MainForm()
		{
			// Must run before RefreshView, because RefreshView sets the Enabled state of menu
			// items that are created here.
			InitializeComponent();

			// Set the title
			this.Text = TITLE;

			// Initialize the status strip
			statusLabel.Text = string.Empty;

			// Initialize items
			RefreshView();

			// restore the cursor in case it was cleared elsewhere
			this.Cursor = System.Windows.Forms.Cursors.Default;

			// unlock before anything is done
			Snippets.InitializeImageGear();
			// Both initializations complete before the form is shown, so they finish before any
			// menu handler can load or save a document.
			Snippets.InitializeImageGearPDF();
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
                // Establish the default images folder.
                string defaultImagePath = AppDomain.CurrentDomain.BaseDirectory;
                // From bin\Debug this resolves to the project's Images folder. If that folder does
                // not exist, the dialog starts in My Pictures instead.
                defaultImagePath = Path.GetFullPath(Path.Combine(defaultImagePath, @"..\..\Images"));
                if (!Directory.Exists(defaultImagePath))
                {
                    defaultImagePath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
			    
				using (OpenFileDialog dlg = new OpenFileDialog())
				{
                    dlg.Filter = OPEN_FILTER;

                    // Set the initial directory to the default images folder.
                    dlg.InitialDirectory = defaultImagePath;

                    // Launch the dialog and display the image if the user clicked Open.
                    if (DialogResult.OK == dlg.ShowDialog(this))
					{
                        Cursor = System.Windows.Forms.Cursors.WaitCursor;

						// save the directory the user chose
						defaultImagePath = Path.GetDirectoryName(dlg.FileName);

						// destroy the existing PDF document
                        if (igDocument != null)
                        {
                            // The view is detached from its page before the document is disposed,
                            // so it does not keep a page that belongs to a disposed document.
                            igPageView.Page = null;
                            igDocument.Dispose();
                            igDocument = null;
                        }

						currentFilePath = dlg.FileName;
						statusLabel.Text = string.Format("Opening {0}...", Path.GetFileName(currentFilePath));

						using (Stream stream = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read))
						{
                            // The "as" cast yields null for a file that loads but is not a PDF
                            // document, and that null is turned into the exception below.
                            igDocument = ImGearFileFormats.LoadDocument(stream, FIRST_PAGE, ALL_PAGES) as ImGearPDFDocument;
							if (null == igDocument)
							{
								throw new ApplicationException(string.Format("Unable to load {0}", dlg.FileName));
							}
						}

						// show the document and reset the current page
                        currentPageIndex = 0;
                        igPageView.Page = igDocument.Pages[currentPageIndex];

						// update the status
                        statusLabel.Text = String.Format("Successfully opened {0}", System.IO.Path.GetFileName(currentFilePath));
					}
				}
                // Runs even when the dialog is cancelled, which repaints the unchanged view.
                igPageView.Invalidate();
			}
			catch (Exception ex)
			{
				// If loading failed after the old document was disposed, igDocument is now null,
				// and the RefreshView call in finally disables the document menus.
				MessageBox.Show(this, ex.Message, "Open", MessageBoxButtons.OK, MessageBoxIcon.Error);
				statusLabel.Text = ex.Message;
			}
			finally
			{
				RefreshView();

				// restore cursor
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		/// <summary>
		/// Requests outside the page range, or for the page already shown, return without any
		/// change. Because those returns happen inside try, the finally block still refreshes the
		/// menus and restores the cursor.
		/// </summary>
		private void DisplayAnotherPdfPage(int pageIndex)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;

			try
			{
                if (igDocument == null)
                {
                    throw new ApplicationException("A document is not currently loaded. Open a file and retry.");
                }

                // For example, with 3 pages and index 2, Next asks for 3 and returns here, so
                // overshooting by key or menu is harmless.
                if (pageIndex < 0 || pageIndex >= igDocument.Pages.Count)
                {
                    return;
                }

                if (pageIndex == currentPageIndex)
                {
                    return;
                }

                //ImGearDocument.Pages is indexed from ZERO (0)
                currentPageIndex = pageIndex;
                igPageView.Page = igDocument.Pages[currentPageIndex];

                statusLabel.Text = string.Format("Displaying page {0} of {1} from {2}.",
                    (currentPageIndex + 1), igDocument.Pages.Count, System.IO.Path.GetFileName(currentFilePath));
                igPageView.Invalidate();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "View", MessageBoxButtons.OK, MessageBoxIcon.Error);
				statusLabel.Text = ex.Message;
			}
			finally
			{
				RefreshView();
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		private void nextPageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            // Moves forward one page; out-of-range results are ignored by DisplayAnotherPdfPage.
            DisplayAnotherPdfPage(currentPageIndex + 1);
		}

		private void previousPageToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
            DisplayAnotherPdfPage(currentPageIndex - 1);
        }

		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
            // KeyPreview is set, so the form receives PageDown (Keys.Next) and PageUp (Keys.Prior)
            // before the page view does. The Enabled checks keep the keys in step with the menu
            // state.
            if ((e.KeyCode == Keys.Next) && (nextPageToolStripMenuItem.Enabled == true))
            {
                nextPageToolStripMenuItem_Click(sender, e);
            }
            else if ((e.KeyCode == Keys.Prior) && (previousPageToolStripMenuItem.Enabled == true))
            {
                previousPageToolStripMenuItem_Click(sender, e);
            }
		}

		/// <summary>
		/// Loads the watermark image once and adds that same ImGearPage to every PDF page with
		/// AddImage. The image file stays open until the loop ends.
		/// </summary>
		private void addImageWatermarkToAllPagesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
                if (igDocument == null)
                {
                    throw new ApplicationException("A document is not currently loaded. Open a file and retry.");
                }

                using (FileStream fileStream = new FileStream(watermarkImagePath, FileMode.Open, FileAccess.Read))
                {
                    ImGearPage watermarkImageSampleImageGearPage = null;
                    // Any failure here, such as a missing watermark file, happens before any page
                    // is changed, so the document is left untouched.
                    watermarkImageSampleImageGearPage = ImGearFileFormats.LoadPage(fileStream, watermarkImagePageIndex);
                    foreach (ImGearPDFPage page in igDocument.Pages)
                    {
                        page.AddImage(watermarkImageSampleImageGearPage);
                    }
                }

				// show page
				igPageView.Update();
				
                // Reports the total page count, because the loop above visits every page.
                statusLabel.Text = string.Format("Applied image watermark to {0} pages.", igDocument.Pages.Count);
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Apply Watermark", MessageBoxButtons.OK, MessageBoxIcon.Error);
				statusLabel.Text = ex.Message;
			}
			finally
			{
				RefreshView();
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

		private void addTextWatermarkToAllPagesToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
			try
			{
                if (igDocument == null)
                {
                    throw new ApplicationException("A document is not currently loaded. Open a file and retry.");
                }

                // The loop over pages and the annotation itself are handled by Snippets. This item
                // has no Enabled line in RefreshView and is gated by its parent Watermark menu.
                Snippets.AddFreeTextAnnotationToPdfDocument(igDocument, watermarkText);

				statusLabel.Text = string.Format("Applied text watermark to {0} pages.", igDocument.Pages.Count);

                igPageView.Invalidate();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, "Apply Watermark", MessageBoxButtons.OK, MessageBoxIcon.Error);
				statusLabel.Text = ex.Message;
			}
			finally
			{
				RefreshView();
				this.Cursor = System.Windows.Forms.Cursors.Default;
			}
		}

        private void saveDocumentAsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                if (igDocument == null)
                {
                    throw new ApplicationException("A document is not currently loaded. Open a file and retry.");
                }

                // prepare to save the new document to a file
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    // Pre-fills the dialog with the opened file's folder and name. FileMode.Create
                    // below truncates any existing file at the chosen path.
                    dlg.InitialDirectory = Path.GetDirectoryName(currentFilePath);
                    dlg.FileName = Path.GetFileName(currentFilePath);
                    dlg.Filter = SAVE_FILTER;
                    dlg.Title = "Save As";
                    if (DialogResult.OK == dlg.ShowDialog(this))
                    {
                        using (Stream stream = new FileStream(dlg.FileName, FileMode.Create, FileAccess.Write))
                        {
                            // Writes every page (ALL_PAGES), including watermarks added since the
                            // file was opened, and overwrites the target.
                            igDocument.Save(stream, ImGearSavingFormats.PDF, 0, 0, ALL_PAGES, ImGearSavingModes.OVERWRITE);
                        }
                        statusLabel.Text = string.Format("Saved PDF document to file {0}.", Path.GetFileName(dlg.FileName));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Save As", MessageBoxButtons.OK, MessageBoxIcon.Error);
                statusLabel.Text = ex.Message;
            }
            finally
            {
                RefreshView();
                this.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }
        
        /// <summary>
        /// Refresh the form and other dependent controls
        /// </summary>
        private void RefreshView()
		{
            // For example, with 3 pages, index 0 disables Previous and enables Next, and index 2
            // disables Next. With no document, Next is disabled and the whole Go to menu is
            // disabled through pageExists, even if a stale index leaves Previous enabled.
            bool pageExists = igDocument != null && igDocument.Pages.Count > 0;
            bool atFirstPage = currentPageIndex == 0;
            bool atLastPage = igDocument == null || currentPageIndex + 1 >= igDocument.Pages.Count;
            bool documentExists = igDocument != null;

            // Go to Menu
            nextPageToolStripMenuItem.Enabled = atLastPage ? false : true;
            previousPageToolStripMenuItem.Enabled = atFirstPage ? false : true;

            // File, Go to and Watermark Menus
            addImageWatermarkToAllPagesToolStripMenuItem.Enabled = documentExists;
            savePDFAsToolStripMenuItem.Enabled = documentExists;
            goToToolStripMenuItem.Enabled = pageExists;
            watermarkToolStripMenuItem.Enabled = documentExists;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only designer components are disposed here.
			if ( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openPDFToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.savePDFAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.goToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nextPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.previousPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.watermarkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addImageWatermarkToAllPagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.addTextWatermarkToAllPagesTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.statusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.igPageView = new ImGearPageView();
			this.menuStrip.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip
			// 
			this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.fileToolStripMenuItem,
				this.goToToolStripMenuItem,
				this.watermarkToolStripMenuItem});
			this.menuStrip.Location = new System.Drawing.Point(0, 0);
			this.menuStrip.Name = "menuStrip";
			this.menuStrip.Size = new System.Drawing.Size(449, 24);
			this.menuStrip.TabIndex = 0;
			this.menuStrip.Text = "menuStrip1";
			// 
			// fileToolStripMenuItem
			// 
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.openPDFToolStripMenuItem,
				this.savePDFAsToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.fileToolStripMenuItem.Text = "File";
			// 
			// openPDFToolStripMenuItem
			// 
			this.openPDFToolStripMenuItem.Name = "openPDFToolStripMenuItem";
			this.openPDFToolStripMenuItem.ShowShortcutKeys = false;
			this.openPDFToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
			this.openPDFToolStripMenuItem.Text = "Open PDF...";
			this.openPDFToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// savePDFAsToolStripMenuItem
			// 
			this.savePDFAsToolStripMenuItem.Name = "savePDFAsToolStripMenuItem";
			this.savePDFAsToolStripMenuItem.Size = new System.Drawing.Size(147, 22);
			this.savePDFAsToolStripMenuItem.Text = "Save PDF As...";
			this.savePDFAsToolStripMenuItem.Click += new System.EventHandler(this.saveDocumentAsToolStripMenuItem_Click);
			// 
			// goToToolStripMenuItem
			// 
			this.goToToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.nextPageToolStripMenuItem,
				this.previousPageToolStripMenuItem});
			this.goToToolStripMenuItem.Name = "goToToolStripMenuItem";
			this.goToToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.goToToolStripMenuItem.Text = "Go to";
			// 
			// nextPageToolStripMenuItem
			// 
			this.nextPageToolStripMenuItem.Name = "nextPageToolStripMenuItem";
			this.nextPageToolStripMenuItem.ShortcutKeyDisplayString = "PageDown";
			this.nextPageToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
			this.nextPageToolStripMenuItem.Text = "Next page";
			this.nextPageToolStripMenuItem.Click += new System.EventHandler(this.nextPageToolStripMenuItem_Click);
			// 
			// previousPageToolStripMenuItem
			// 
			this.previousPageToolStripMenuItem.Name = "previousPageToolStripMenuItem";
			this.previousPageToolStripMenuItem.ShortcutKeyDisplayString = "PageUp";
			this.previousPageToolStripMenuItem.Size = new System.Drawing.Size(196, 22);
			this.previousPageToolStripMenuItem.Text = "Previous page";
			this.previousPageToolStripMenuItem.Click += new System.EventHandler(this.previousPageToolStripMenuItem_Click);
			// 
			// watermarkToolStripMenuItem
			// 
			this.watermarkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.addImageWatermarkToAllPagesToolStripMenuItem,
				this.addTextWatermarkToAllPagesTextToolStripMenuItem});
			this.watermarkToolStripMenuItem.Name = "watermarkToolStripMenuItem";
			this.watermarkToolStripMenuItem.Size = new System.Drawing.Size(77, 20);
			this.watermarkToolStripMenuItem.Text = "Watermark";
			// 
			// addImageWatermarkToAllPagesToolStripMenuItem
			// 
			this.addImageWatermarkToAllPagesToolStripMenuItem.Name = "addImageWatermarkToAllPagesToolStripMenuItem";
			this.addImageWatermarkToAllPagesToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.addImageWatermarkToAllPagesToolStripMenuItem.Text = "Apply Image to All Pages";
			this.addImageWatermarkToAllPagesToolStripMenuItem.Click += new System.EventHandler(this.addImageWatermarkToAllPagesToolStripMenuItem_Click);
			// 
			// addTextWatermarkToAllPagesTextToolStripMenuItem
			// 
			this.addTextWatermarkToAllPagesTextToolStripMenuItem.Name = "addTextWatermarkToAllPagesTextToolStripMenuItem";
			this.addTextWatermarkToAllPagesTextToolStripMenuItem.Size = new System.Drawing.Size(206, 22);
			this.addTextWatermarkToAllPagesTextToolStripMenuItem.Text = "Apply Text to All Pages";
			this.addTextWatermarkToAllPagesTextToolStripMenuItem.Click += new System.EventHandler(this.addTextWatermarkToAllPagesToolStripMenuItem_Click);
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.statusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 483);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(449, 22);
			this.statusStrip.TabIndex = 1;
			this.statusStrip.Text = "statusStrip1";
			// 
			// statusLabel
			// 
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(434, 17);
			this.statusLabel.Spring = true;
			this.statusLabel.Text = "toolStripStatusLabel1";
			this.statusLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// igPageView
			// 
			this.igPageView.BindArrowKeyScrolling = false;
			this.igPageView.Display = null;
			this.igPageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.igPageView.HorizontalArrowIncerment = 1;
			this.igPageView.Location = new System.Drawing.Point(0, 24);
			this.igPageView.Name = "igPageView";
			this.igPageView.NotifyPageDown = null;
			this.igPageView.NotifyPageUp = null;
			this.igPageView.Page = null;
			this.igPageView.Size = new System.Drawing.Size(449, 459);
			this.igPageView.TabIndex = 2;
			this.igPageView.UseConfiguredScrollbarIncrements = false;
			this.igPageView.VerticalArrowIncerment = 1;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(449, 505);
			this.Controls.Add(this.igPageView);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip;
			this.Name = "MainForm";
			this.Text = "Add Watermark to PDF Page";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
			this.menuStrip.ResumeLayout(false);
			this.menuStrip.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}

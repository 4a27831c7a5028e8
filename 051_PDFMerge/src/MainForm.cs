/*
 * Loads two PDF files into side-by-side views, merges them into a new PDF saved to a chosen path,
 * and shows the result in a third view. OnLoad sets up the evaluation mode, common formats and PDF
 * support before any menu handler can open a file. Each open handler loads a document through
 * ImGearFileFormats, rejects anything that is not an ImGearPDFDocument, gives it to its view,
 * clears the result view, and enables Merge only once both views hold documents. The merge handler
 * builds the combined document from the two views' documents, writes it to disk and then shows it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Evaluation;
using System.IO;

namespace PDFMerge
{
  public class MainForm : Form
  {
    // Fields
    private string fileOpenDialogFirstInitialDirectory;
    /// <summary>
    /// Each dialog keeps its own last folder, and all of them start from the folder picked in the
    /// constructor.
    /// </summary>
    private string fileOpenDialogSecondInitialDirectory;
    private string fileSaveDialogResultInitialDirectory;
    private IContainer components;

    private SplitContainer splitContainerResult;
    private SplitContainer splitContainerSource;

    /// <summary>
    /// Each view disposes the document it holds when another document, or null, is assigned in its
    /// place.
    /// </summary>
    private ImGearDocumentView pdfDocumentViewSource1;
    private ImGearDocumentView pdfDocumentViewSource2;
    private ImGearDocumentView pdfDocumentViewResult;

    private MenuStrip menuStrip;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem menuItemFileOpenFirst;
    private ToolStripMenuItem menuItemFileOpenSecond;
    private ToolStripMenuItem menuItemFileMerge;

    private StatusStrip statusStrip;
    private ToolStripStatusLabel toolStripStatusLabel;
    private ToolStripStatusLabel toolStripStatusLabel1;


    #region Methods

    /// <summary>
    /// Creates an empty PDF document and copies pages from the first source and then from the
    /// second into it, using INSERT_ALL. The two blocks pass the same index arguments and differ
    /// only in the source document, and neither source is removed from its view.
    /// </summary>
    private ImGearPDFDocument MergePdfDocuments(ImGearPDFDocument igFirstDocument, ImGearPDFDocument igSecondDocument)
    {
      ImGearPDFDocument igMergedDocument = new ImGearPDFDocument();
      {
        int iStartIndex = -2;
        int iFirstPage = 0;
        int iLastPage = -3;

        igMergedDocument.InsertPages(
          iStartIndex,
          igFirstDocument,
          iFirstPage,
          iLastPage,
          ImGearPDFInsertFlags.INSERT_ALL
        );
      }

      {
        int iStartIndex = -2;
        int iFirstPage = 0;
        int iLastPage = -3;

        igMergedDocument.InsertPages(
          iStartIndex,
          igSecondDocument,
          iFirstPage,
          iLastPage,
          ImGearPDFInsertFlags.INSERT_ALL
        );
      }

      return igMergedDocument;
    }

    #endregion Methods


    #region Events Handling

    private void menuItemFileOpenFirst_Click(object sender, EventArgs e)
    {
      try
      {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
          dialog.Filter = "PDF Files (*.PDF)|*.PDF";
          dialog.InitialDirectory = fileOpenDialogFirstInitialDirectory;

          if (dialog.ShowDialog(this) == DialogResult.OK)
          {
            fileOpenDialogFirstInitialDirectory = System.IO.Path.GetDirectoryName(dialog.FileName);
            
            ImGearDocument igDocument;

            using (Stream fileStream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
              igDocument = ImGearFileFormats.LoadDocument(fileStream, 0, -1);

            // Rejecting the file throws into the catch block, which shows the message in a box and
            // in the status bar, and the views keep their earlier documents.
            if( ( igDocument is ImGearPDFDocument ) == false)
              throw new ApplicationException("File is not PDF document.");

            // The assignment disposes the first view's earlier document. The result view is
            // cleared because a merged output no longer matches its sources, and setting it to
            // null disposes that merged document.
            pdfDocumentViewSource1.Document = (ImGearPDFDocument)igDocument;
            pdfDocumentViewResult.Document = null;

            toolStripStatusLabel.Text = "First PDF document is successfully loaded from \"" + dialog.FileName + "\".";

            // Merge stays disabled until the other view also holds a document, so loading only
            // this file leaves it off.
            menuItemFileMerge.Enabled = (pdfDocumentViewSource2.Document != null);

            this.Refresh();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, "First PDF Document Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

        toolStripStatusLabel.Text = ex.Message;
      }
    }

    /// <summary>
    /// Mirrors the first handler, but for the second view and its own dialog folder.
    /// </summary>
    private void menuItemFileOpenSecond_Click(object sender, EventArgs e)
    {
      try
      {
        using (OpenFileDialog dialog = new OpenFileDialog())
        {
          dialog.Filter = "PDF Files (*.PDF)|*.PDF";
          dialog.InitialDirectory = fileOpenDialogSecondInitialDirectory;

          if (dialog.ShowDialog(this) == DialogResult.OK)
          {
            fileOpenDialogSecondInitialDirectory = System.IO.Path.GetDirectoryName(dialog.FileName);

            ImGearDocument igDocument;

            using (Stream fileStream = new FileStream(dialog.FileName, FileMode.Open, FileAccess.Read))
              igDocument = ImGearFileFormats.LoadDocument(fileStream, 0, -1);

            if( ( igDocument is ImGearPDFDocument ) == false)
              throw new ApplicationException("File is not PDF document.");

            pdfDocumentViewSource2.Document = (ImGearPDFDocument)igDocument;
            pdfDocumentViewResult.Document = null;

            toolStripStatusLabel.Text = "Second PDF document is successfully loaded from \"" + dialog.FileName + "\".";

            menuItemFileMerge.Enabled = (pdfDocumentViewSource1.Document != null);

            this.Refresh();
          }
        }
      }
      catch (Exception ex)
      {
        MessageBox.Show(this, ex.Message, "Second PDF Document Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

        toolStripStatusLabel.Text = ex.Message;
      }
    }

    /// <summary>
    /// The menu item is enabled only once both views hold documents, so the casts below each
    /// receive a loaded PDF document.
    /// </summary>
    private void menuItemFileMerge_Click(object sender, EventArgs e)
    {
      try
      {
        using (SaveFileDialog dialog = new SaveFileDialog())
        {
          dialog.Filter = "PDF Files (*.PDF)|*.PDF";
          dialog.InitialDirectory = fileSaveDialogResultInitialDirectory;

          if (dialog.ShowDialog(this) == DialogResult.OK)
          {
            fileSaveDialogResultInitialDirectory = Path.GetDirectoryName(dialog.FileName);

            ImGearPDFDocument igMergedDocument = MergePdfDocuments(((ImGearPDFDocument)pdfDocumentViewSource1.Document), ((ImGearPDFDocument)pdfDocumentViewSource2.Document));

            // FileMode.Create replaces any existing file at the chosen path.
            using (Stream fileStream = new FileStream(dialog.FileName, FileMode.Create, FileAccess.Write))
              ImGearFileFormats.SaveDocument(igMergedDocument, fileStream, 0, ImGearSavingModes.OVERWRITE, ImGearSavingFormats.PDF, (ImGearSaveOptions)null);

            // The result view now owns the merged document and disposes it when the next open
            // replaces it.
            pdfDocumentViewResult.Document = igMergedDocument;

            toolStripStatusLabel.Text = "Merged document is stored as \"" + dialog.FileName + "\".";

            this.Refresh();
          }
        }
      }
      catch (Exception ex)
      {
        // A failure while merging or saving leaves the result view unchanged, because it is
        // assigned only after the save succeeds.
        string strResultErrorMessage = "Document is not created or stored with error: \n" + ex.Message;

        MessageBox.Show(this, strResultErrorMessage, "Documents Merge Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

        toolStripStatusLabel.Text = strResultErrorMessage;
      }
    }

    #endregion Events Handling


    #region Construction, De-Construction

    public MainForm()
    {
      InitializeComponent();

      string sampleImagesDir = AppDomain.CurrentDomain.BaseDirectory;
      // Looks for an Images folder two levels above the executable's directory, and falls back to
      // the user's Pictures folder when it does not exist.
      sampleImagesDir = System.IO.Path.GetFullPath(System.IO.Path.Combine(sampleImagesDir, @"..\..\Images"));

      if (!Directory.Exists(sampleImagesDir))
        sampleImagesDir = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

      fileOpenDialogFirstInitialDirectory = sampleImagesDir;
      fileOpenDialogSecondInitialDirectory = sampleImagesDir;
      fileSaveDialogResultInitialDirectory = sampleImagesDir;
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);

      ImGearEvaluationManager.Initialize();
      ImGearEvaluationManager.Mode = ImGearEvaluationMode.Demo;

      ImGearCommonFormats.Initialize();

      // Each filter is inserted at index 0, ahead of the filters registered by
      // ImGearCommonFormats. The XFAAllowed parameter of the PDF filter is set only after
      // ImGearPDF.Initialize has run.
      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePSFormat());

      ImGearPDF.Initialize();

      ImGearFileFormats.Filters.Get(ImGearFormats.PDF).Parameters.GetByName("XFAAllowed").Value = true;
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      base.OnFormClosed(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #endregion Construction, De-Construction

    #region  Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
      this.splitContainerResult = new System.Windows.Forms.SplitContainer();
      this.splitContainerSource = new System.Windows.Forms.SplitContainer();
      this.menuStrip = new System.Windows.Forms.MenuStrip();
      this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemFileOpenFirst = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemFileOpenSecond = new System.Windows.Forms.ToolStripMenuItem();
      this.menuItemFileMerge = new System.Windows.Forms.ToolStripMenuItem();
      this.statusStrip = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
      this.pdfDocumentViewSource1 = new ImGearDocumentView();
      this.pdfDocumentViewSource2 = new ImGearDocumentView();
      this.pdfDocumentViewResult = new ImGearDocumentView();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerResult)).BeginInit();
      this.splitContainerResult.Panel1.SuspendLayout();
      this.splitContainerResult.Panel2.SuspendLayout();
      this.splitContainerResult.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerSource)).BeginInit();
      this.splitContainerSource.Panel1.SuspendLayout();
      this.splitContainerSource.Panel2.SuspendLayout();
      this.splitContainerSource.SuspendLayout();
      this.menuStrip.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.SuspendLayout();
      // 
      // splitContainerResult
      // 
      this.splitContainerResult.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainerResult.Location = new System.Drawing.Point(0, 27);
      this.splitContainerResult.Name = "splitContainerResult";
      // 
      // splitContainerResult.Panel1
      // 
      this.splitContainerResult.Panel1.Controls.Add(this.splitContainerSource);
      // 
      // splitContainerResult.Panel2
      // 
      this.splitContainerResult.Panel2.Controls.Add(this.pdfDocumentViewResult);
      this.splitContainerResult.Size = new System.Drawing.Size(944, 375);
      this.splitContainerResult.SplitterDistance = 605;
      this.splitContainerResult.TabIndex = 0;
      // 
      // splitContainerSource
      // 
      this.splitContainerSource.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainerSource.Location = new System.Drawing.Point(0, 0);
      this.splitContainerSource.Name = "splitContainerSource";
      // 
      // splitContainerSource.Panel1
      // 
      this.splitContainerSource.Panel1.Controls.Add(this.pdfDocumentViewSource1);
      // 
      // splitContainerSource.Panel2
      // 
      this.splitContainerSource.Panel2.Controls.Add(this.pdfDocumentViewSource2);
      this.splitContainerSource.Size = new System.Drawing.Size(605, 375);
      this.splitContainerSource.SplitterDistance = 279;
      this.splitContainerSource.TabIndex = 0;
      // 
      // menuStrip
      // 
      this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem});
      this.menuStrip.Location = new System.Drawing.Point(0, 0);
      this.menuStrip.Name = "menuStrip";
      this.menuStrip.Size = new System.Drawing.Size(944, 24);
      this.menuStrip.TabIndex = 1;
      this.menuStrip.Text = "menuStrip1";
      // 
      // fileToolStripMenuItem
      // 
      this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuItemFileOpenFirst,
            this.menuItemFileOpenSecond,
            this.menuItemFileMerge});
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
      this.fileToolStripMenuItem.Text = "File";
      // 
      // menuItemFileOpenFirst
      // 
      this.menuItemFileOpenFirst.Name = "menuItemFileOpenFirst";
      this.menuItemFileOpenFirst.Size = new System.Drawing.Size(181, 22);
      this.menuItemFileOpenFirst.Text = "Open First PDF ...";
      this.menuItemFileOpenFirst.Click += new System.EventHandler(this.menuItemFileOpenFirst_Click);
      // 
      // menuItemFileOpenSecond
      // 
      this.menuItemFileOpenSecond.Name = "menuItemFileOpenSecond";
      this.menuItemFileOpenSecond.Size = new System.Drawing.Size(181, 22);
      this.menuItemFileOpenSecond.Text = "Open Second PDF ...";
      this.menuItemFileOpenSecond.Click += new System.EventHandler(this.menuItemFileOpenSecond_Click);
      // 
      // menuItemFileMerge
      // 
      this.menuItemFileMerge.Enabled = false;
      this.menuItemFileMerge.Name = "menuItemFileMerge";
      this.menuItemFileMerge.Size = new System.Drawing.Size(181, 22);
      this.menuItemFileMerge.Text = "Merge PDF To ...";
      this.menuItemFileMerge.Click += new System.EventHandler(this.menuItemFileMerge_Click);
      // 
      // statusStrip
      // 
      this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel,
            this.toolStripStatusLabel1});
      this.statusStrip.Location = new System.Drawing.Point(0, 402);
      this.statusStrip.Name = "statusStrip";
      this.statusStrip.Size = new System.Drawing.Size(944, 22);
      this.statusStrip.TabIndex = 2;
      this.statusStrip.Text = "statusStrip1";
      // 
      // toolStripStatusLabel
      // 
      this.toolStripStatusLabel.Name = "toolStripStatusLabel";
      this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
      // 
      // toolStripStatusLabel1
      // 
      this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
      this.toolStripStatusLabel1.Size = new System.Drawing.Size(898, 17);
      this.toolStripStatusLabel1.Spring = true;

      // 
      // pdfDocumentViewSource1
      // 
      this.pdfDocumentViewSource1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pdfDocumentViewSource1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pdfDocumentViewSource1.Document = null;
      this.pdfDocumentViewSource1.Location = new System.Drawing.Point(0, 0);
      this.pdfDocumentViewSource1.MinimumSize = new System.Drawing.Size(220, 180);
      this.pdfDocumentViewSource1.Name = "pdfDocumentViewSource1";
      this.pdfDocumentViewSource1.Size = new System.Drawing.Size(279, 375);
      this.pdfDocumentViewSource1.TabIndex = 0;
      this.pdfDocumentViewSource1.Title = "First PDF Document";
      // 
      // pdfDocumentViewSource2
      // 
      this.pdfDocumentViewSource2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pdfDocumentViewSource2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pdfDocumentViewSource2.Document = null;
      this.pdfDocumentViewSource2.Location = new System.Drawing.Point(0, 0);
      this.pdfDocumentViewSource2.MinimumSize = new System.Drawing.Size(220, 180);
      this.pdfDocumentViewSource2.Name = "pdfDocumentViewSource2";
      this.pdfDocumentViewSource2.Size = new System.Drawing.Size(322, 375);
      this.pdfDocumentViewSource2.TabIndex = 0;
      this.pdfDocumentViewSource2.Title = "Second PDF Document";
      // 
      // pdfDocumentViewResult
      // 
      this.pdfDocumentViewResult.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
      this.pdfDocumentViewResult.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pdfDocumentViewResult.Document = null;
      this.pdfDocumentViewResult.Location = new System.Drawing.Point(0, 0);
      this.pdfDocumentViewResult.MinimumSize = new System.Drawing.Size(220, 180);
      this.pdfDocumentViewResult.Name = "pdfDocumentViewResult";
      this.pdfDocumentViewResult.Size = new System.Drawing.Size(335, 375);
      this.pdfDocumentViewResult.TabIndex = 0;
      this.pdfDocumentViewResult.Title = "Merged Document";
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(944, 424);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.splitContainerResult);
      this.Controls.Add(this.menuStrip);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.MainMenuStrip = this.menuStrip;
      this.Name = "MainForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "PDF Merge";
      this.splitContainerResult.Panel1.ResumeLayout(false);
      this.splitContainerResult.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerResult)).EndInit();
      this.splitContainerResult.ResumeLayout(false);
      this.splitContainerSource.Panel1.ResumeLayout(false);
      this.splitContainerSource.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerSource)).EndInit();
      this.splitContainerSource.ResumeLayout(false);
      this.menuStrip.ResumeLayout(false);
      this.menuStrip.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }

}

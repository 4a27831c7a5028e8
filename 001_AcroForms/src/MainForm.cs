using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using Field = ImageGear.Formats.PDF.Forms.Field;
using ImageGear.Windows.Forms;

namespace AcroForms
{
  /// <summary>
  /// Opens a PDF, lists its form widgets and shows the selected widget's page in the page view
  /// and its properties in the widget panel.
  /// </summary>
  public class MainForm : Form
  {
    internal ImGearPageView igPageView;
    internal ToolStripStatusLabel toolStripStatusLabel;
    private MenuStrip menuStrip;
    private ToolStripMenuItem fileToolStripMenuItem;
    private ToolStripMenuItem openToolStripMenuItem;
    private ToolStripMenuItem exitToolStripMenuItem;
    private StatusStrip statusStrip;
    private SplitContainer splitContainer;
    private ListBox listBoxWidgets;
    private WidgetProperties widgetProperties;
    private ImGearPDFDocument igDocument;

    public MainForm()
    {
      InitializeComponent();
    }

    private void openToolStripMenuItem_Click(object sender, EventArgs e)
    {
      using (OpenFileDialog dialog = new OpenFileDialog())
      {
        dialog.Filter = "PDF Files (*.pdf)|*.pdf";
        string imagesDirectory = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\Images"));
        if (Directory.Exists(imagesDirectory))
          dialog.InitialDirectory = imagesDirectory;
        if (dialog.ShowDialog(this) != DialogResult.OK)
          return;

        try
        {
          OpenDocument(dialog.FileName);
        }
        catch (Exception exception)
        {
          MessageBox.Show(this, exception.Message, "PDF Document Loading Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
          toolStripStatusLabel.Text = "PDF Document Loading Error: " + exception.Message;
        }
      }
    }

    /// <summary>
    /// Loads the document, shows its first page and lists the widgets of all its fields.
    /// </summary>
    private void OpenDocument(string fileName)
    {
      widgetProperties.Widget = null;
      listBoxWidgets.Items.Clear();
      igPageView.Page = null;
      if (igDocument != null)
      {
        igDocument.Dispose();
        igDocument = null;
      }

      using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
        igDocument = ImGearFileFormats.LoadDocument(stream) as ImGearPDFDocument;
      if (igDocument == null)
        throw new ApplicationException("File is not PDF document.");

      if (igDocument.Form != null)
        foreach (Field field in igDocument.Form.Fields)
          foreach (WidgetAnnotation widget in field.Widgets)
            listBoxWidgets.Items.Add(new WidgetItem(field.FullName, widget));

      igPageView.Page = igDocument.Pages[0];
      igPageView.Refresh();
      toolStripStatusLabel.Text = string.Format("{0} is loaded: {1} widget(s).", Path.GetFileName(fileName), listBoxWidgets.Items.Count);
    }

    private void listBoxWidgets_SelectedIndexChanged(object sender, EventArgs e)
    {
      WidgetItem item = listBoxWidgets.SelectedItem as WidgetItem;
      if (item != null)
      {
        igPageView.Page = igDocument.Pages[item.Widget.PageNumber];
        igPageView.Refresh();
      }
      widgetProperties.Widget = item != null ? item.Widget : null;
    }

    private void exitToolStripMenuItem_Click(object sender, EventArgs e)
    {
      this.Close();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      widgetProperties.Widget = null;
      igPageView.Page = null;
      if (igDocument != null)
      {
        igDocument.Dispose();
        igDocument = null;
      }
      base.OnFormClosed(e);
    }

    /// <summary>
    /// A list entry: the field's full name and the widget's page.
    /// </summary>
    private class WidgetItem
    {
      public readonly string FieldName;
      public readonly WidgetAnnotation Widget;

      public WidgetItem(string fieldName, WidgetAnnotation widget)
      {
        FieldName = fieldName;
        Widget = widget;
      }

      public override string ToString()
      {
        return string.Format("{0} (page {1})", FieldName, Widget.PageNumber + 1);
      }
    }

    private void InitializeComponent()
    {
      this.menuStrip = new MenuStrip();
      this.fileToolStripMenuItem = new ToolStripMenuItem();
      this.openToolStripMenuItem = new ToolStripMenuItem();
      this.exitToolStripMenuItem = new ToolStripMenuItem();
      this.statusStrip = new StatusStrip();
      this.toolStripStatusLabel = new ToolStripStatusLabel();
      this.splitContainer = new SplitContainer();
      this.igPageView = new ImGearPageView();
      this.listBoxWidgets = new ListBox();
      this.widgetProperties = new WidgetProperties();
      this.menuStrip.SuspendLayout();
      this.statusStrip.SuspendLayout();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.SuspendLayout();
      //
      // menuStrip
      //
      this.menuStrip.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem });
      this.menuStrip.Name = "menuStrip";
      //
      // fileToolStripMenuItem
      //
      this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.openToolStripMenuItem, this.exitToolStripMenuItem });
      this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
      this.fileToolStripMenuItem.Text = "File";
      //
      // openToolStripMenuItem
      //
      this.openToolStripMenuItem.Name = "openToolStripMenuItem";
      this.openToolStripMenuItem.Text = "Open...";
      this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
      //
      // exitToolStripMenuItem
      //
      this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
      this.exitToolStripMenuItem.Text = "Exit";
      this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
      //
      // statusStrip
      //
      this.statusStrip.Items.AddRange(new ToolStripItem[] { this.toolStripStatusLabel });
      this.statusStrip.Name = "statusStrip";
      //
      // toolStripStatusLabel
      //
      this.toolStripStatusLabel.Name = "toolStripStatusLabel";
      this.toolStripStatusLabel.Spring = true;
      this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      //
      // splitContainer
      //
      this.splitContainer.Dock = DockStyle.Fill;
      this.splitContainer.Name = "splitContainer";
      this.splitContainer.Panel1.Controls.Add(this.igPageView);
      this.splitContainer.Panel2.Controls.Add(this.widgetProperties);
      this.splitContainer.Panel2.Controls.Add(this.listBoxWidgets);
      this.splitContainer.Size = new System.Drawing.Size(900, 600);
      this.splitContainer.SplitterDistance = 560;
      //
      // igPageView
      //
      this.igPageView.Dock = DockStyle.Fill;
      this.igPageView.Name = "igPageView";
      this.igPageView.Page = null;
      //
      // listBoxWidgets
      //
      this.listBoxWidgets.Dock = DockStyle.Top;
      this.listBoxWidgets.Height = 200;
      this.listBoxWidgets.Name = "listBoxWidgets";
      this.listBoxWidgets.SelectedIndexChanged += new EventHandler(this.listBoxWidgets_SelectedIndexChanged);
      //
      // widgetProperties
      //
      this.widgetProperties.Dock = DockStyle.Fill;
      this.widgetProperties.Name = "widgetProperties";
      //
      // MainForm
      //
      this.ClientSize = new System.Drawing.Size(900, 646);
      this.Controls.Add(this.splitContainer);
      this.Controls.Add(this.statusStrip);
      this.Controls.Add(this.menuStrip);
      this.MainMenuStrip = this.menuStrip;
      this.Name = "MainForm";
      this.Text = "AcroForms";
      this.menuStrip.ResumeLayout(false);
      this.menuStrip.PerformLayout();
      this.statusStrip.ResumeLayout(false);
      this.statusStrip.PerformLayout();
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      this.splitContainer.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}

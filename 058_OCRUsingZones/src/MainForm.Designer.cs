namespace OCRUsingZones
{
  partial class MainForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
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
      this.igPageView1 = new ImageGear.Windows.Forms.ImGearPageView();
      this.statusStrip1 = new System.Windows.Forms.StatusStrip();
      this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
      this.splitContainer1 = new System.Windows.Forms.SplitContainer();
      this.txtRecText = new System.Windows.Forms.TextBox();
      this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.openToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
      this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.zoomInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.zoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.zonesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.drawAZoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.clearCurrentZoneToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.OCRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.menuStrip1 = new System.Windows.Forms.MenuStrip();
      this.resetZoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.statusStrip1.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
      this.splitContainer1.Panel1.SuspendLayout();
      this.splitContainer1.Panel2.SuspendLayout();
      this.splitContainer1.SuspendLayout();
      this.menuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // igPageView1
      // 
      this.igPageView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.igPageView1.BindArrowKeyScrolling = false;
      this.igPageView1.Display = null;
      this.igPageView1.HorizontalArrowIncerment = 1;
      this.igPageView1.Location = new System.Drawing.Point(0, 27);
      this.igPageView1.Name = "igPageView1";
      this.igPageView1.NotifyPageDown = null;
      this.igPageView1.NotifyPageUp = null;
      this.igPageView1.Page = null;
      this.igPageView1.Size = new System.Drawing.Size(683, 273);
      this.igPageView1.TabIndex = 1;
      this.igPageView1.UseConfiguredScrollbarIncrements = false;
      this.igPageView1.VerticalArrowIncerment = 1;
      this.igPageView1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.igPageView1_MouseDown);
      this.igPageView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.igPageView1_MouseMove);
      this.igPageView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.igPageView1_MouseUp);
      // 
      // statusStrip1
      // 
      this.statusStrip1.ImageScalingSize = new System.Drawing.Size(40, 40);
      this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
      this.statusStrip1.Location = new System.Drawing.Point(0, 112);
      this.statusStrip1.Name = "statusStrip1";
      this.statusStrip1.Padding = new System.Windows.Forms.Padding(2, 0, 14, 0);
      this.statusStrip1.Size = new System.Drawing.Size(683, 22);
      this.statusStrip1.TabIndex = 2;
      this.statusStrip1.Text = "statusStrip1";
      // 
      // toolStripStatusLabel
      // 
      this.toolStripStatusLabel.Name = "toolStripStatusLabel";
      this.toolStripStatusLabel.Size = new System.Drawing.Size(667, 17);
      this.toolStripStatusLabel.Spring = true;
      this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // splitContainer1
      // 
      this.splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.splitContainer1.Location = new System.Drawing.Point(0, 0);
      this.splitContainer1.Name = "splitContainer1";
      this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
      // 
      // splitContainer1.Panel1
      // 
      this.splitContainer1.Panel1.Controls.Add(this.igPageView1);
      // 
      // splitContainer1.Panel2
      // 
      this.splitContainer1.Panel2.Controls.Add(this.txtRecText);
      this.splitContainer1.Panel2.Controls.Add(this.statusStrip1);
      this.splitContainer1.Size = new System.Drawing.Size(683, 438);
      this.splitContainer1.SplitterDistance = 300;
      this.splitContainer1.TabIndex = 4;
      // 
      // txtRecText
      // 
      this.txtRecText.Dock = System.Windows.Forms.DockStyle.Fill;
      this.txtRecText.Location = new System.Drawing.Point(0, 0);
      this.txtRecText.Margin = new System.Windows.Forms.Padding(1);
      this.txtRecText.Multiline = true;
      this.txtRecText.Name = "txtRecText";
      this.txtRecText.ReadOnly = true;
      this.txtRecText.ScrollBars = System.Windows.Forms.ScrollBars.Both;
      this.txtRecText.Size = new System.Drawing.Size(683, 112);
      this.txtRecText.TabIndex = 4;
      // 
      // fileToolStripMenuItem1
      // 
      this.fileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem1});
      this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
      this.fileToolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
      this.fileToolStripMenuItem1.Text = "File";
      // 
      // openToolStripMenuItem1
      // 
      this.openToolStripMenuItem1.Name = "openToolStripMenuItem1";
      this.openToolStripMenuItem1.Size = new System.Drawing.Size(148, 22);
      this.openToolStripMenuItem1.Text = "Open Image...";
      this.openToolStripMenuItem1.Click += new System.EventHandler(this.OpenFileMenuItemClick);
      // 
      // viewToolStripMenuItem
      // 
      this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomInToolStripMenuItem,
            this.zoomOutToolStripMenuItem,
            this.resetZoomToolStripMenuItem});
      this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
      this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
      this.viewToolStripMenuItem.Text = "View";
      // 
      // zoomInToolStripMenuItem
      // 
      this.zoomInToolStripMenuItem.Name = "zoomInToolStripMenuItem";
      this.zoomInToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.zoomInToolStripMenuItem.Text = "Zoom In";
      this.zoomInToolStripMenuItem.Click += new System.EventHandler(this.zoomInToolStripMenuItem_Click);
      // 
      // zoomOutToolStripMenuItem
      // 
      this.zoomOutToolStripMenuItem.Name = "zoomOutToolStripMenuItem";
      this.zoomOutToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.zoomOutToolStripMenuItem.Text = "Zoom Out";
      this.zoomOutToolStripMenuItem.Click += new System.EventHandler(this.zoomOutToolStripMenuItem_Click);
      // 
      // zonesToolStripMenuItem
      // 
      this.zonesToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.drawAZoneToolStripMenuItem,
            this.clearCurrentZoneToolStripMenuItem});
      this.zonesToolStripMenuItem.Name = "zonesToolStripMenuItem";
      this.zonesToolStripMenuItem.Size = new System.Drawing.Size(51, 20);
      this.zonesToolStripMenuItem.Text = "Zones";
      // 
      // drawAZoneToolStripMenuItem
      // 
      this.drawAZoneToolStripMenuItem.Name = "drawAZoneToolStripMenuItem";
      this.drawAZoneToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
      this.drawAZoneToolStripMenuItem.Text = "Draw a Zone";
      this.drawAZoneToolStripMenuItem.Click += new System.EventHandler(this.drawAZoneToolStripMenuItem_Click);
      // 
      // clearCurrentZoneToolStripMenuItem
      // 
      this.clearCurrentZoneToolStripMenuItem.Name = "clearCurrentZoneToolStripMenuItem";
      this.clearCurrentZoneToolStripMenuItem.Size = new System.Drawing.Size(172, 22);
      this.clearCurrentZoneToolStripMenuItem.Text = "Clear current Zone";
      this.clearCurrentZoneToolStripMenuItem.Click += new System.EventHandler(this.clearCurrentZoneToolStripMenuItem_Click);
      // 
      // OCRToolStripMenuItem
      // 
      this.OCRToolStripMenuItem.Name = "OCRToolStripMenuItem";
      this.OCRToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
      this.OCRToolStripMenuItem.Text = "OCR";
      this.OCRToolStripMenuItem.Click += new System.EventHandler(this.OCRToolStripMenuItem_Click);
      // 
      // menuStrip1
      // 
      this.menuStrip1.ImageScalingSize = new System.Drawing.Size(40, 40);
      this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem1,
            this.viewToolStripMenuItem,
            this.zonesToolStripMenuItem,
            this.OCRToolStripMenuItem});
      this.menuStrip1.Location = new System.Drawing.Point(0, 0);
      this.menuStrip1.Name = "menuStrip1";
      this.menuStrip1.Size = new System.Drawing.Size(683, 24);
      this.menuStrip1.TabIndex = 0;
      this.menuStrip1.Text = "menuStrip1";
      // 
      // resetZoomToolStripMenuItem
      // 
      this.resetZoomToolStripMenuItem.Name = "resetZoomToolStripMenuItem";
      this.resetZoomToolStripMenuItem.Size = new System.Drawing.Size(180, 22);
      this.resetZoomToolStripMenuItem.Text = "Reset Zoom";
      this.resetZoomToolStripMenuItem.Click += new System.EventHandler(this.resetZoomToolStripMenuItem_Click);
      // 
      // MainForm
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Window;
      this.ClientSize = new System.Drawing.Size(683, 438);
      this.Controls.Add(this.menuStrip1);
      this.Controls.Add(this.splitContainer1);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.KeyPreview = true;
      this.MainMenuStrip = this.menuStrip1;
      this.Name = "MainForm";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "OCR Using Zones";
      this.statusStrip1.ResumeLayout(false);
      this.statusStrip1.PerformLayout();
      this.splitContainer1.Panel1.ResumeLayout(false);
      this.splitContainer1.Panel2.ResumeLayout(false);
      this.splitContainer1.Panel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
      this.splitContainer1.ResumeLayout(false);
      this.menuStrip1.ResumeLayout(false);
      this.menuStrip1.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
    private ImageGear.Windows.Forms.ImGearPageView igPageView1;
    private System.Windows.Forms.StatusStrip statusStrip1;
    private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
    private System.Windows.Forms.SplitContainer splitContainer1;
    private System.Windows.Forms.TextBox txtRecText;
    private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem1;
    private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem zoomInToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem zoomOutToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem zonesToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem drawAZoneToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem clearCurrentZoneToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem OCRToolStripMenuItem;
    private System.Windows.Forms.MenuStrip menuStrip1;
    private System.Windows.Forms.ToolStripMenuItem resetZoomToolStripMenuItem;
  }
}

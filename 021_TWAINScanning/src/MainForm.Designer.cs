namespace TWAINScanning
{
	partial class MainForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private ImageGear.Windows.Forms.ImGearPageView igPageView1;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
		private ImageGear.Windows.Forms.ImGearMagnifier igMagnifier;
		private System.Windows.Forms.ToolStripMenuItem scanToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem selectDataSourceToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem goToToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem nextPageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem previousPageToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rotateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem acquireToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withScannerGUIToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem withoutGUIToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem saveAsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem lefToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem rightToolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem tWAINToolStripMenuItem;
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.scanToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.selectDataSourceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.acquireToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.withScannerGUIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.withoutGUIToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tWAINToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rotateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lefToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.rightToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.goToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.nextPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.previousPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.igPageView1 = new ImageGear.Windows.Forms.ImGearPageView();
			this.statusStrip1 = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.igMagnifier = new ImageGear.Windows.Forms.ImGearMagnifier(this.components);
			this.menuStrip1.SuspendLayout();
			this.statusStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.scanToolStripMenuItem,
            this.rotateToolStripMenuItem,
            this.goToToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(688, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// scanToolStripMenuItem
			// 
			this.scanToolStripMenuItem.Checked = true;
			this.scanToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.scanToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.selectDataSourceToolStripMenuItem,
            this.acquireToolStripMenuItem,
            this.saveAsToolStripMenuItem,
            this.tWAINToolStripMenuItem});
			this.scanToolStripMenuItem.Name = "scanToolStripMenuItem";
			this.scanToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
			this.scanToolStripMenuItem.Text = "File";
			// 
			// selectDataSourceToolStripMenuItem
			// 
			this.selectDataSourceToolStripMenuItem.Name = "selectDataSourceToolStripMenuItem";
			this.selectDataSourceToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.selectDataSourceToolStripMenuItem.Text = "Select Source...";
			this.selectDataSourceToolStripMenuItem.Click += new System.EventHandler(this.selectDataSourceToolStripMenuItem_Click);
			// 
			// acquireToolStripMenuItem
			// 
			this.acquireToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.withScannerGUIToolStripMenuItem,
            this.withoutGUIToolStripMenuItem});
			this.acquireToolStripMenuItem.Enabled = false;
			this.acquireToolStripMenuItem.Name = "acquireToolStripMenuItem";
			this.acquireToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.acquireToolStripMenuItem.Text = "Acquire";
			// 
			// withScannerGUIToolStripMenuItem
			// 
			this.withScannerGUIToolStripMenuItem.Name = "withScannerGUIToolStripMenuItem";
			this.withScannerGUIToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.withScannerGUIToolStripMenuItem.Text = "With Scanner GUI";
			this.withScannerGUIToolStripMenuItem.Click += new System.EventHandler(this.withScannerGUIToolStripMenuItem_Click);
			// 
			// withoutGUIToolStripMenuItem
			// 
			this.withoutGUIToolStripMenuItem.Name = "withoutGUIToolStripMenuItem";
			this.withoutGUIToolStripMenuItem.Size = new System.Drawing.Size(193, 22);
			this.withoutGUIToolStripMenuItem.Text = "Without Scanner GUI...";
			this.withoutGUIToolStripMenuItem.Click += new System.EventHandler(this.withoutGUIToolStripMenuItem_Click);
			// 
			// saveAsToolStripMenuItem
			// 
			this.saveAsToolStripMenuItem.Enabled = false;
			this.saveAsToolStripMenuItem.Name = "saveAsToolStripMenuItem";
			this.saveAsToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.saveAsToolStripMenuItem.Text = "Save As...";
			this.saveAsToolStripMenuItem.Click += new System.EventHandler(this.saveAsToolStripMenuItem_Click);
			// 
			// tWAINToolStripMenuItem
			// 
			this.tWAINToolStripMenuItem.Checked = true;
			this.tWAINToolStripMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
			this.tWAINToolStripMenuItem.Name = "tWAINToolStripMenuItem";
			this.tWAINToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
			this.tWAINToolStripMenuItem.Text = "TWAIN 2.0";
			this.tWAINToolStripMenuItem.Click += new System.EventHandler(this.twainToolStripMenuItem_Click);
			// 
			// rotateToolStripMenuItem
			// 
			this.rotateToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lefToolStripMenuItem,
            this.rightToolStripMenuItem1});
			this.rotateToolStripMenuItem.Enabled = false;
			this.rotateToolStripMenuItem.Name = "rotateToolStripMenuItem";
			this.rotateToolStripMenuItem.Size = new System.Drawing.Size(53, 20);
			this.rotateToolStripMenuItem.Text = "Rotate";
			// 
			// lefToolStripMenuItem
			// 
			this.lefToolStripMenuItem.Name = "lefToolStripMenuItem";
			this.lefToolStripMenuItem.Size = new System.Drawing.Size(102, 22);
			this.lefToolStripMenuItem.Text = "Left";
			this.lefToolStripMenuItem.Click += new System.EventHandler(this.lefToolStripMenuItem_Click);
			// 
			// rightToolStripMenuItem1
			// 
			this.rightToolStripMenuItem1.Name = "rightToolStripMenuItem1";
			this.rightToolStripMenuItem1.Size = new System.Drawing.Size(102, 22);
			this.rightToolStripMenuItem1.Text = "Right";
			this.rightToolStripMenuItem1.Click += new System.EventHandler(this.rightToolStripMenuItem1_Click);
			// 
			// goToToolStripMenuItem
			// 
			this.goToToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.nextPageToolStripMenuItem,
            this.previousPageToolStripMenuItem});
			this.goToToolStripMenuItem.Enabled = false;
			this.goToToolStripMenuItem.Name = "goToToolStripMenuItem";
			this.goToToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
			this.goToToolStripMenuItem.Text = "Go to";
			// 
			// nextPageToolStripMenuItem
			// 
			this.nextPageToolStripMenuItem.Name = "nextPageToolStripMenuItem";
			this.nextPageToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.nextPageToolStripMenuItem.Text = "Next Page";
			this.nextPageToolStripMenuItem.Click += new System.EventHandler(this.nextPageToolStripMenuItem_Click);
			// 
			// previousPageToolStripMenuItem
			// 
			this.previousPageToolStripMenuItem.Name = "previousPageToolStripMenuItem";
			this.previousPageToolStripMenuItem.Size = new System.Drawing.Size(148, 22);
			this.previousPageToolStripMenuItem.Text = "Previous Page";
			this.previousPageToolStripMenuItem.Click += new System.EventHandler(this.previousPageToolStripMenuItem_Click);
			// 
			// igPageView1
			// 
			this.igPageView1.BindArrowKeyScrolling = false;
			this.igPageView1.Display = null;
			this.igPageView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.igPageView1.HorizontalArrowIncerment = 1;
			this.igPageView1.Location = new System.Drawing.Point(0, 24);
			this.igPageView1.Name = "igPageView1";
			this.igPageView1.NotifyPageDown = null;
			this.igPageView1.NotifyPageUp = null;
			this.igPageView1.Page = null;
			this.igPageView1.Size = new System.Drawing.Size(688, 466);
			this.igPageView1.TabIndex = 1;
			this.igPageView1.UseConfiguredScrollbarIncrements = false;
			this.igPageView1.VerticalArrowIncerment = 1;
			// 
			// statusStrip1
			// 
			this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel});
			this.statusStrip1.Location = new System.Drawing.Point(0, 468);
			this.statusStrip1.Name = "statusStrip1";
			this.statusStrip1.Size = new System.Drawing.Size(688, 22);
			this.statusStrip1.TabIndex = 2;
			this.statusStrip1.Text = "statusStrip1";
			// 
			// toolStripStatusLabel
			// 
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(673, 17);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// igMagnifier
			// 
			this.igMagnifier.Cursor = System.Windows.Forms.Cursors.Default;
			this.igMagnifier.DestinationView = null;
			this.igMagnifier.IsPopUp = true;
			this.igMagnifier.PopupHeight = 200;
			this.igMagnifier.PopupWidth = 200;
			this.igMagnifier.ShapeType = ImageGear.Windows.Forms.ImGearMagnifierShapeType.Rectangle;
			this.igMagnifier.SourceView = null;
			this.igMagnifier.Zoom = 3F;
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(688, 490);
			this.Controls.Add(this.statusStrip1);
			this.Controls.Add(this.igPageView1);
			this.Controls.Add(this.menuStrip1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TWAIN Scanning";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip1.ResumeLayout(false);
			this.statusStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

	}
}

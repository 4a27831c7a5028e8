namespace OCRLanguageSelection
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
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.openImageToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.OCRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recognizeDemoDocumentToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recognizeEnglishToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recognizeSpecificLanguagesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.displayDetectedLanguageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.igPageView1 = new ImageGear.Windows.Forms.ImGearPageView();
            this.txtRecText = new System.Windows.Forms.TextBox();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem1,
            this.OCRToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(688, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem1
            // 
            this.fileToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openImageToolStripMenuItem1});
            this.fileToolStripMenuItem1.Name = "fileToolStripMenuItem1";
            this.fileToolStripMenuItem1.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem1.Text = "File";
            // 
            // openImageToolStripMenuItem1
            // 
            this.openImageToolStripMenuItem1.Name = "openImageToolStripMenuItem1";
            this.openImageToolStripMenuItem1.Size = new System.Drawing.Size(148, 22);
            this.openImageToolStripMenuItem1.Text = "Open Image...";
            this.openImageToolStripMenuItem1.Click += new System.EventHandler(this.OpenImageMenuItemClick);
            // 
            // OCRToolStripMenuItem
            // 
            this.OCRToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recognizeDemoDocumentToolStripMenuItem,
            this.recognizeEnglishToolStripMenuItem,
            this.recognizeSpecificLanguagesToolStripMenuItem,
            this.displayDetectedLanguageToolStripMenuItem});
            this.OCRToolStripMenuItem.Enabled = false;
            this.OCRToolStripMenuItem.Name = "OCRToolStripMenuItem";
            this.OCRToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
            this.OCRToolStripMenuItem.Text = "OCR";
            // 
            // recognizeDemoDocumentToolStripMenuItem
            // 
            this.recognizeDemoDocumentToolStripMenuItem.Name = "recognizeDemoDocumentToolStripMenuItem";
            this.recognizeDemoDocumentToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.recognizeDemoDocumentToolStripMenuItem.Text = "Recognize Demo Document";
            this.recognizeDemoDocumentToolStripMenuItem.Click += new System.EventHandler(this.recognizeDemoDocumentToolStripMenuItem_Click);
            // 
            // recognizeEnglishToolStripMenuItem
            // 
            this.recognizeEnglishToolStripMenuItem.Name = "recognizeEnglishToolStripMenuItem";
            this.recognizeEnglishToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.recognizeEnglishToolStripMenuItem.Text = "Recognize English";
            this.recognizeEnglishToolStripMenuItem.Click += new System.EventHandler(this.recognizeEnglishToolStripMenuItem_Click);
            // 
            // recognizeSpecificLanguagesToolStripMenuItem
            // 
            this.recognizeSpecificLanguagesToolStripMenuItem.Name = "recognizeSpecificLanguagesToolStripMenuItem";
            this.recognizeSpecificLanguagesToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.recognizeSpecificLanguagesToolStripMenuItem.Text = "Recognize Specific Languages...";
            this.recognizeSpecificLanguagesToolStripMenuItem.Click += new System.EventHandler(this.disableSpecificLanguageToolStripMenuItem_Click);
            // 
            // displayDetectedLanguageToolStripMenuItem
            // 
            this.displayDetectedLanguageToolStripMenuItem.Name = "displayDetectedLanguageToolStripMenuItem";
            this.displayDetectedLanguageToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.displayDetectedLanguageToolStripMenuItem.Text = "Display Detected Language";
            this.displayDetectedLanguageToolStripMenuItem.Click += new System.EventHandler(this.displayDetectedLanguageToolStripMenuItem_Click);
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
            this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 24);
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
            this.splitContainer1.Size = new System.Drawing.Size(688, 444);
            this.splitContainer1.SplitterDistance = 336;
            this.splitContainer1.TabIndex = 3;
            // 
            // igPageView1
            // 
            this.igPageView1.BindArrowKeyScrolling = false;
            this.igPageView1.Display = null;
            this.igPageView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.igPageView1.HorizontalArrowIncerment = 1;
            this.igPageView1.Location = new System.Drawing.Point(0, 0);
            this.igPageView1.Name = "igPageView1";
            this.igPageView1.NotifyPageDown = null;
            this.igPageView1.NotifyPageUp = null;
            this.igPageView1.Page = null;
            this.igPageView1.Size = new System.Drawing.Size(688, 336);
            this.igPageView1.TabIndex = 2;
            this.igPageView1.UseConfiguredScrollbarIncrements = false;
            this.igPageView1.VerticalArrowIncerment = 1;
            // 
            // txtRecText
            // 
            this.txtRecText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRecText.Location = new System.Drawing.Point(0, 0);
            this.txtRecText.Multiline = true;
            this.txtRecText.Name = "txtRecText";
            this.txtRecText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtRecText.Size = new System.Drawing.Size(688, 104);
            this.txtRecText.TabIndex = 0;
            this.txtRecText.Text = "[Recognized text will be displayed here.]";
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(688, 490);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "OCR With Multiple Languages";
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem openImageToolStripMenuItem1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.ToolStripMenuItem OCRToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private ImageGear.Windows.Forms.ImGearPageView igPageView1;
        private System.Windows.Forms.TextBox txtRecText;
        private System.Windows.Forms.ToolStripMenuItem recognizeEnglishToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recognizeSpecificLanguagesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem displayDetectedLanguageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recognizeDemoDocumentToolStripMenuItem;
    }
}

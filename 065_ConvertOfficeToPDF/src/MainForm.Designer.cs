namespace ConvertOfficeToPDF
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
            groupBox1 = new System.Windows.Forms.GroupBox();
            BrowseOutputFileButton = new System.Windows.Forms.Button();
            OutputFilePath = new System.Windows.Forms.TextBox();
            label2 = new System.Windows.Forms.Label();
            BrowseInputFileButton = new System.Windows.Forms.Button();
            InputFilePath = new System.Windows.Forms.TextBox();
            label1 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            ConvertFileButton = new System.Windows.Forms.Button();
            statusStrip1 = new System.Windows.Forms.StatusStrip();
            toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            groupBox1.SuspendLayout();
            statusStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(BrowseOutputFileButton);
            groupBox1.Controls.Add(OutputFilePath);
            groupBox1.Controls.Add(label2);
            groupBox1.Controls.Add(BrowseInputFileButton);
            groupBox1.Controls.Add(InputFilePath);
            groupBox1.Controls.Add(label1);
            groupBox1.Location = new System.Drawing.Point(13, 44);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new System.Drawing.Size(495, 165);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            groupBox1.Text = "Conversion Options";
            // 
            // BrowseOutputFileButton
            // 
            BrowseOutputFileButton.Location = new System.Drawing.Point(414, 112);
            BrowseOutputFileButton.Name = "BrowseOutputFileButton";
            BrowseOutputFileButton.Size = new System.Drawing.Size(75, 23);
            BrowseOutputFileButton.TabIndex = 5;
            BrowseOutputFileButton.Text = "Browse...";
            BrowseOutputFileButton.UseVisualStyleBackColor = true;
            BrowseOutputFileButton.Click += BrowseOutputFileButtonClick;
            // 
            // OutputFilePath
            // 
            OutputFilePath.BackColor = System.Drawing.SystemColors.Window;
            OutputFilePath.Location = new System.Drawing.Point(6, 114);
            OutputFilePath.Name = "OutputFilePath";
            OutputFilePath.ReadOnly = true;
            OutputFilePath.Size = new System.Drawing.Size(402, 20);
            OutputFilePath.TabIndex = 4;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(6, 98);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(79, 13);
            label2.TabIndex = 3;
            label2.Text = "Save Location:";
            // 
            // BrowseInputFileButton
            // 
            BrowseInputFileButton.Location = new System.Drawing.Point(414, 57);
            BrowseInputFileButton.Name = "BrowseInputFileButton";
            BrowseInputFileButton.Size = new System.Drawing.Size(75, 23);
            BrowseInputFileButton.TabIndex = 2;
            BrowseInputFileButton.Text = "Browse...";
            BrowseInputFileButton.UseVisualStyleBackColor = true;
            BrowseInputFileButton.Click += BrowseInputFileButtonClick;
            // 
            // InputFilePath
            // 
            InputFilePath.BackColor = System.Drawing.SystemColors.Window;
            InputFilePath.Location = new System.Drawing.Point(6, 57);
            InputFilePath.Name = "InputFilePath";
            InputFilePath.ReadOnly = true;
            InputFilePath.Size = new System.Drawing.Size(402, 20);
            InputFilePath.TabIndex = 1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(6, 41);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(109, 13);
            label1.TabIndex = 0;
            label1.Text = "Office File to Convert:";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.BackColor = System.Drawing.SystemColors.HighlightText;
            label3.Location = new System.Drawing.Point(10, 9);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(329, 13);
            label3.TabIndex = 2;
            label3.Text = "This sample demonstrates loading an Office file and saving it as PDF";
            // 
            // ConvertFileButton
            // 
            ConvertFileButton.Enabled = false;
            ConvertFileButton.Location = new System.Drawing.Point(367, 215);
            ConvertFileButton.Name = "ConvertFileButton";
            ConvertFileButton.Size = new System.Drawing.Size(141, 23);
            ConvertFileButton.TabIndex = 3;
            ConvertFileButton.Text = "Convert File";
            ConvertFileButton.UseVisualStyleBackColor = true;
            ConvertFileButton.Click += ConvertFileButtonClick;
            // 
            // statusStrip1
            // 
            statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { toolStripStatusLabel });
            statusStrip1.Location = new System.Drawing.Point(0, 249);
            statusStrip1.Name = "statusStrip1";
            statusStrip1.Size = new System.Drawing.Size(529, 22);
            statusStrip1.TabIndex = 4;
            statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel
            // 
            toolStripStatusLabel.Name = "toolStripStatusLabel";
            toolStripStatusLabel.Size = new System.Drawing.Size(514, 17);
            toolStripStatusLabel.Spring = true;
            toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // MainForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(529, 271);
            Controls.Add(statusStrip1);
            Controls.Add(ConvertFileButton);
            Controls.Add(label3);
            Controls.Add(groupBox1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Name = "MainForm";
            Text = "Convert Office to PDF";
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            statusStrip1.ResumeLayout(false);
            statusStrip1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button BrowseOutputFileButton;
		private System.Windows.Forms.TextBox OutputFilePath;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button BrowseInputFileButton;
		private System.Windows.Forms.TextBox InputFilePath;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button ConvertFileButton;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
	}
}

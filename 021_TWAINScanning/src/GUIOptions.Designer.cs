namespace TWAINScanning
{
	partial class GUIOptions
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label pixelTypeLabel;
		private System.Windows.Forms.ComboBox pixelTypeComboBox;
		private System.Windows.Forms.Label resolutionLabel;
		private System.Windows.Forms.ComboBox resolutionComboBox;
		private System.Windows.Forms.Button scanButton;
		private System.Windows.Forms.Button cancelButton;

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
			this.pixelTypeLabel = new System.Windows.Forms.Label();
			this.pixelTypeComboBox = new System.Windows.Forms.ComboBox();
			this.resolutionLabel = new System.Windows.Forms.Label();
			this.resolutionComboBox = new System.Windows.Forms.ComboBox();
			this.scanButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pixelTypeLabel
			// 
			this.pixelTypeLabel.AutoSize = true;
			this.pixelTypeLabel.Location = new System.Drawing.Point(12, 15);
			this.pixelTypeLabel.Name = "pixelTypeLabel";
			this.pixelTypeLabel.Size = new System.Drawing.Size(59, 13);
			this.pixelTypeLabel.TabIndex = 0;
			this.pixelTypeLabel.Text = "Pixel type:";
			// 
			// pixelTypeComboBox
			// 
			this.pixelTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pixelTypeComboBox.Location = new System.Drawing.Point(110, 12);
			this.pixelTypeComboBox.Name = "pixelTypeComboBox";
			this.pixelTypeComboBox.Size = new System.Drawing.Size(140, 21);
			this.pixelTypeComboBox.TabIndex = 1;
			// 
			// resolutionLabel
			// 
			this.resolutionLabel.AutoSize = true;
			this.resolutionLabel.Location = new System.Drawing.Point(12, 42);
			this.resolutionLabel.Name = "resolutionLabel";
			this.resolutionLabel.Size = new System.Drawing.Size(88, 13);
			this.resolutionLabel.TabIndex = 2;
			this.resolutionLabel.Text = "Resolution (dpi):";
			// 
			// resolutionComboBox
			// 
			this.resolutionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.resolutionComboBox.Location = new System.Drawing.Point(110, 39);
			this.resolutionComboBox.Name = "resolutionComboBox";
			this.resolutionComboBox.Size = new System.Drawing.Size(140, 21);
			this.resolutionComboBox.TabIndex = 3;
			// 
			// scanButton
			// 
			this.scanButton.Location = new System.Drawing.Point(94, 75);
			this.scanButton.Name = "scanButton";
			this.scanButton.Size = new System.Drawing.Size(75, 23);
			this.scanButton.TabIndex = 4;
			this.scanButton.Text = "Scan";
			this.scanButton.UseVisualStyleBackColor = true;
			this.scanButton.Click += new System.EventHandler(this.scanButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(175, 75);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(75, 23);
			this.cancelButton.TabIndex = 5;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// GUIOptions
			// 
			this.AcceptButton = this.scanButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(262, 110);
			this.Controls.Add(this.pixelTypeLabel);
			this.Controls.Add(this.pixelTypeComboBox);
			this.Controls.Add(this.resolutionLabel);
			this.Controls.Add(this.resolutionComboBox);
			this.Controls.Add(this.scanButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "GUIOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Scan Without Scanner GUI";
			this.Load += new System.EventHandler(this.GUIOptions_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}

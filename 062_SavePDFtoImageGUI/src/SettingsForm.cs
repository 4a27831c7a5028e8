/*
 * A dialog for the JPEG save options whose caller fills and reads the public text boxes, combo
 * boxes and check box directly. OK is enabled only while both quality boxes parse as bytes.
 * Choosing Thumbnail clears and disables the resolution choice.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SavePDFtoImageGUI
{
	public class SettingsForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label labelImageSize;
		private System.Windows.Forms.Label labelResolution;
		private System.Windows.Forms.Label labelLuminance;
		private System.Windows.Forms.Label labelChrominance;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		public System.Windows.Forms.ComboBox comboBoxImageSize;
		public System.Windows.Forms.ComboBox comboBoxResolution;
		public System.Windows.Forms.TextBox textBoxLuminance;
        public System.Windows.Forms.TextBox textBoxChrominance;
        public System.Windows.Forms.CheckBox checkBoxPreview;

        /// <summary>
        /// byte.TryParse rejects empty text, letters and values above 255 such as "256", so OK
        /// stays disabled until both boxes hold a value from 0 to 255.
        /// </summary>
        private void ValidateOKButton()
        {            
            byte val;
            buttonOK.Enabled = (byte.TryParse(textBoxChrominance.Text, out val) && byte.TryParse(textBoxLuminance.Text, out val));
        }

        private void textBoxChrominance_TextChanged(object sender, EventArgs e)
        {            
            ValidateOKButton();
        }

        private void textBoxLuminance_TextChanged(object sender, EventArgs e)
        {        
            ValidateOKButton();
        }

        /// <summary>
        /// Original Size (index 0) needs a resolution, so an empty resolution selection is reset to
        /// 72 DPI (index 0) and the box is enabled. Thumbnail sets the selection to -1 and disables
        /// the box, and MainForm reads -1 as not high resolution.
        /// </summary>
        private void comboBoxImageSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxImageSize.SelectedIndex == 0)
            {                
                if (comboBoxResolution.SelectedIndex <= -1)
                {
                    comboBoxResolution.SelectedIndex = 0;
                }
                comboBoxResolution.Enabled = true;
                labelResolution.Enabled = true;
            }
            else
            {
                comboBoxResolution.SelectedIndex = -1;
                comboBoxResolution.Enabled = false;
                labelResolution.Enabled = false;
            } 
        }

		public SettingsForm()
		{
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.comboBoxImageSize = new System.Windows.Forms.ComboBox();
            this.labelImageSize = new System.Windows.Forms.Label();
            this.comboBoxResolution = new System.Windows.Forms.ComboBox();
            this.labelResolution = new System.Windows.Forms.Label();
            this.textBoxLuminance = new System.Windows.Forms.TextBox();
            this.labelLuminance = new System.Windows.Forms.Label();
            this.textBoxChrominance = new System.Windows.Forms.TextBox();
            this.labelChrominance = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.checkBoxPreview = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // comboBoxImageSize
            // 
            this.comboBoxImageSize.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.comboBoxImageSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxImageSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxImageSize.FormattingEnabled = true;
            this.comboBoxImageSize.Items.AddRange(new object[] {
            "Original Size",
            "Thumbnail"});
            this.comboBoxImageSize.Location = new System.Drawing.Point(302, 10);
            this.comboBoxImageSize.Name = "comboBoxImageSize";
            this.comboBoxImageSize.Size = new System.Drawing.Size(101, 21);
            this.comboBoxImageSize.TabIndex = 4;
            this.comboBoxImageSize.SelectedIndexChanged += new System.EventHandler(this.comboBoxImageSize_SelectedIndexChanged);
            // 
            // labelImageSize
            // 
            this.labelImageSize.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.labelImageSize.AutoSize = true;
            this.labelImageSize.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelImageSize.Location = new System.Drawing.Point(233, 13);
            this.labelImageSize.Name = "labelImageSize";
            this.labelImageSize.Size = new System.Drawing.Size(65, 13);
            this.labelImageSize.TabIndex = 3;
            this.labelImageSize.Text = "Image Size :";
            // 
            // comboBoxResolution
            // 
            this.comboBoxResolution.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.comboBoxResolution.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxResolution.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.comboBoxResolution.FormattingEnabled = true;
            this.comboBoxResolution.Items.AddRange(new object[] {
            "72 X 72  DPI",
            "300 X 300  DPI"});
            this.comboBoxResolution.Location = new System.Drawing.Point(302, 46);
            this.comboBoxResolution.Name = "comboBoxResolution";
            this.comboBoxResolution.Size = new System.Drawing.Size(101, 21);
            this.comboBoxResolution.TabIndex = 8;			
            // 
            // labelResolution
            // 
            this.labelResolution.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
            this.labelResolution.AutoSize = true;
            this.labelResolution.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelResolution.Location = new System.Drawing.Point(233, 49);
            this.labelResolution.Name = "labelResolution";
            this.labelResolution.Size = new System.Drawing.Size(63, 13);
            this.labelResolution.TabIndex = 7;
            this.labelResolution.Text = "Resolution :";
            // 
            // textBoxLuminance
            // 
            this.textBoxLuminance.Location = new System.Drawing.Point(133, 46);
            this.textBoxLuminance.Name = "textBoxLuminance";
            this.textBoxLuminance.Size = new System.Drawing.Size(73, 20);
            this.textBoxLuminance.TabIndex = 6;
            this.textBoxLuminance.Text = "24";
            this.textBoxLuminance.TextChanged += new System.EventHandler(this.textBoxLuminance_TextChanged);
            // 
            // labelLuminance
            // 
            this.labelLuminance.AutoSize = true;
            this.labelLuminance.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelLuminance.Location = new System.Drawing.Point(12, 49);
            this.labelLuminance.Name = "labelLuminance";
            this.labelLuminance.Size = new System.Drawing.Size(107, 13);
            this.labelLuminance.TabIndex = 5;
            this.labelLuminance.Text = "Luminance (0...255) :";
            // 
            // textBoxChrominance
            // 
            this.textBoxChrominance.Location = new System.Drawing.Point(133, 10);
            this.textBoxChrominance.Name = "textBoxChrominance";
            this.textBoxChrominance.Size = new System.Drawing.Size(73, 20);
            this.textBoxChrominance.TabIndex = 2;
            this.textBoxChrominance.Text = "30";
            this.textBoxChrominance.TextChanged += new System.EventHandler(this.textBoxChrominance_TextChanged);
            // 
            // labelChrominance
            // 
            this.labelChrominance.AutoSize = true;
            this.labelChrominance.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.labelChrominance.Location = new System.Drawing.Point(12, 13);
            this.labelChrominance.Name = "labelChrominance";
            this.labelChrominance.Size = new System.Drawing.Size(117, 13);
            this.labelChrominance.TabIndex = 1;
            this.labelChrominance.Text = "Chrominance (0...255) :";
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(247, 83);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 10;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(328, 83);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 11;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // checkBoxPreview
            // 
            this.checkBoxPreview.Anchor = ((System.Windows.Forms.AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.checkBoxPreview.AutoSize = true;
            this.checkBoxPreview.Location = new System.Drawing.Point(12, 87);
            this.checkBoxPreview.Name = "checkBoxPreview";
            this.checkBoxPreview.Size = new System.Drawing.Size(94, 17);
            this.checkBoxPreview.TabIndex = 9;
            this.checkBoxPreview.Text = "Show Preview";
            this.checkBoxPreview.UseVisualStyleBackColor = true;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(417, 118);
            this.Controls.Add(this.checkBoxPreview);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.comboBoxImageSize);
            this.Controls.Add(this.labelImageSize);
            this.Controls.Add(this.comboBoxResolution);
            this.Controls.Add(this.labelResolution);
            this.Controls.Add(this.textBoxLuminance);
            this.Controls.Add(this.labelLuminance);
            this.Controls.Add(this.textBoxChrominance);
            this.Controls.Add(this.labelChrominance);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.Text = "Save as JPEG Settings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}

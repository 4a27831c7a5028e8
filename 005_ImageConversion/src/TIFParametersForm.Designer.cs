namespace ImageConversion
{
    partial class TIFParametersForm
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TIFParametersForm));
            this.label3 = new System.Windows.Forms.Label();
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxJPG = new System.Windows.Forms.GroupBox();
            this.groupBoxSize = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.numericUpDownSizeHeight = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownSizeWidth = new System.Windows.Forms.NumericUpDown();
            this.groupBoxCount = new System.Windows.Forms.GroupBox();
            this.label10 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.numericUpDownHCount = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownVCount = new System.Windows.Forms.NumericUpDown();
            this.comboBoxStripMode = new System.Windows.Forms.ComboBox();
            this.comboBoxCompression = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBoxSave = new System.Windows.Forms.GroupBox();
            this.comboBoxColorSpace = new System.Windows.Forms.ComboBox();
            this.label5 = new System.Windows.Forms.Label();
            this.comboBoxConversionMode = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.toolTipTIF = new System.Windows.Forms.ToolTip(this.components);
            this.groupBoxJPG.SuspendLayout();
            this.groupBoxSize.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSizeHeight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSizeWidth)).BeginInit();
            this.groupBoxCount.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHCount)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVCount)).BeginInit();
            this.groupBoxSave.SuspendLayout();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(49, 65);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 26);
            this.label3.TabIndex = 4;
            this.label3.Text = "Strip Mode";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTipTIF.SetToolTip(this.label3, "Specify strip or tile saving mode for the TIF image.");
            // 
            // buttonOK
            // 
            this.buttonOK.Location = new System.Drawing.Point(60, 337);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(73, 27);
            this.buttonOK.TabIndex = 6;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(181, 337);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(73, 27);
            this.buttonCancel.TabIndex = 7;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // groupBoxJPG
            // 
            this.groupBoxJPG.Controls.Add(this.groupBoxSize);
            this.groupBoxJPG.Controls.Add(this.groupBoxCount);
            this.groupBoxJPG.Controls.Add(this.comboBoxStripMode);
            this.groupBoxJPG.Controls.Add(this.comboBoxCompression);
            this.groupBoxJPG.Controls.Add(this.label1);
            this.groupBoxJPG.Controls.Add(this.label3);
            this.groupBoxJPG.Location = new System.Drawing.Point(14, 12);
            this.groupBoxJPG.Name = "groupBoxJPG";
            this.groupBoxJPG.Size = new System.Drawing.Size(281, 204);
            this.groupBoxJPG.TabIndex = 28;
            this.groupBoxJPG.TabStop = false;
            this.groupBoxJPG.Text = "TIF Compression Options";
            // 
            // groupBoxSize
            // 
            this.groupBoxSize.Controls.Add(this.label2);
            this.groupBoxSize.Controls.Add(this.label9);
            this.groupBoxSize.Controls.Add(this.numericUpDownSizeHeight);
            this.groupBoxSize.Controls.Add(this.numericUpDownSizeWidth);
            this.groupBoxSize.Enabled = false;
            this.groupBoxSize.Location = new System.Drawing.Point(148, 101);
            this.groupBoxSize.Name = "groupBoxSize";
            this.groupBoxSize.Size = new System.Drawing.Size(120, 91);
            this.groupBoxSize.TabIndex = 21;
            this.groupBoxSize.TabStop = false;
            this.groupBoxSize.Text = "Tile Fixed Size";
            this.toolTipTIF.SetToolTip(this.groupBoxSize, "Enabled if StripMode is TILED_FIXED_SIZE; specify the size of each tile.");
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(4, 14);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(66, 26);
            this.label2.TabIndex = 17;
            this.label2.Text = "Tile Height";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(4, 57);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(66, 26);
            this.label9.TabIndex = 18;
            this.label9.Text = "Tile Width";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownSizeHeight
            // 
            this.numericUpDownSizeHeight.Location = new System.Drawing.Point(73, 19);
            this.numericUpDownSizeHeight.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownSizeHeight.Name = "numericUpDownSizeHeight";
            this.numericUpDownSizeHeight.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownSizeHeight.TabIndex = 19;
            this.numericUpDownSizeHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDownSizeHeight.Value = new decimal(new int[] {
            64,
            0,
            0,
            0});
            // 
            // numericUpDownSizeWidth
            // 
            this.numericUpDownSizeWidth.Location = new System.Drawing.Point(73, 62);
            this.numericUpDownSizeWidth.Name = "numericUpDownSizeWidth";
            this.numericUpDownSizeWidth.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownSizeWidth.TabIndex = 20;
            this.numericUpDownSizeWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDownSizeWidth.Value = new decimal(new int[] {
            64,
            0,
            0,
            0});
            // 
            // groupBoxCount
            // 
            this.groupBoxCount.Controls.Add(this.label10);
            this.groupBoxCount.Controls.Add(this.label11);
            this.groupBoxCount.Controls.Add(this.numericUpDownHCount);
            this.groupBoxCount.Controls.Add(this.numericUpDownVCount);
            this.groupBoxCount.Enabled = false;
            this.groupBoxCount.Location = new System.Drawing.Point(15, 101);
            this.groupBoxCount.Name = "groupBoxCount";
            this.groupBoxCount.Size = new System.Drawing.Size(120, 91);
            this.groupBoxCount.TabIndex = 17;
            this.groupBoxCount.TabStop = false;
            this.groupBoxCount.Text = "Tile Fixed Count";
            this.toolTipTIF.SetToolTip(this.groupBoxCount, "Enabled if StripMode is TILED_FIXED_COUNT; specify the number of tiles.");
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(4, 14);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(66, 26);
            this.label10.TabIndex = 17;
            this.label10.Text = "Tile H Count";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(4, 57);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(66, 26);
            this.label11.TabIndex = 18;
            this.label11.Text = "Tile V Count";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // numericUpDownHCount
            // 
            this.numericUpDownHCount.Location = new System.Drawing.Point(73, 19);
            this.numericUpDownHCount.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numericUpDownHCount.Name = "numericUpDownHCount";
            this.numericUpDownHCount.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownHCount.TabIndex = 19;
            this.numericUpDownHCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDownHCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // numericUpDownVCount
            // 
            this.numericUpDownVCount.Location = new System.Drawing.Point(73, 62);
            this.numericUpDownVCount.Name = "numericUpDownVCount";
            this.numericUpDownVCount.Size = new System.Drawing.Size(42, 20);
            this.numericUpDownVCount.TabIndex = 20;
            this.numericUpDownVCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.numericUpDownVCount.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
            // 
            // comboBoxStripMode
            // 
            this.comboBoxStripMode.DisplayMember = "0";
            this.comboBoxStripMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStripMode.FormattingEnabled = true;
            this.comboBoxStripMode.Items.AddRange(new object[] {
            "True",
            "False"});
            this.comboBoxStripMode.Location = new System.Drawing.Point(126, 69);
            this.comboBoxStripMode.Name = "comboBoxStripMode";
            this.comboBoxStripMode.Size = new System.Drawing.Size(146, 21);
            this.comboBoxStripMode.TabIndex = 8;
            this.comboBoxStripMode.ValueMember = "0";
            this.comboBoxStripMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxStripMode_SelectedIndexChanged);
            // 
            // comboBoxCompression
            // 
            this.comboBoxCompression.DisplayMember = "0";
            this.comboBoxCompression.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompression.FormattingEnabled = true;
            this.comboBoxCompression.Location = new System.Drawing.Point(126, 29);
            this.comboBoxCompression.Name = "comboBoxCompression";
            this.comboBoxCompression.Size = new System.Drawing.Size(126, 21);
            this.comboBoxCompression.TabIndex = 7;
            this.comboBoxCompression.ValueMember = "0";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(10, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(110, 26);
            this.label1.TabIndex = 6;
            this.label1.Text = "Compression Method";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.toolTipTIF.SetToolTip(this.label1, "Define the compression to use for saving to TIF Format.");
            // 
            // groupBoxSave
            // 
            this.groupBoxSave.Controls.Add(this.comboBoxColorSpace);
            this.groupBoxSave.Controls.Add(this.label5);
            this.groupBoxSave.Controls.Add(this.comboBoxConversionMode);
            this.groupBoxSave.Controls.Add(this.label4);
            this.groupBoxSave.Location = new System.Drawing.Point(14, 222);
            this.groupBoxSave.Name = "groupBoxSave";
            this.groupBoxSave.Size = new System.Drawing.Size(281, 109);
            this.groupBoxSave.TabIndex = 31;
            this.groupBoxSave.TabStop = false;
            this.groupBoxSave.Text = "Common Image Save Options";
            // 
            // comboBoxColorSpace
            // 
            this.comboBoxColorSpace.AutoCompleteCustomSource.AddRange(new string[] {
            "Lossless",
            "Lossy",
            "Progressive"});
            this.comboBoxColorSpace.DisplayMember = "0";
            this.comboBoxColorSpace.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxColorSpace.FormattingEnabled = true;
            this.comboBoxColorSpace.Items.AddRange(new object[] {
            "Lossless",
            "Lossy",
            "Progressive"});
            this.comboBoxColorSpace.Location = new System.Drawing.Point(125, 70);
            this.comboBoxColorSpace.Name = "comboBoxColorSpace";
            this.comboBoxColorSpace.Size = new System.Drawing.Size(85, 21);
            this.comboBoxColorSpace.TabIndex = 27;
            this.comboBoxColorSpace.ValueMember = "0";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(48, 65);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(71, 26);
            this.label5.TabIndex = 26;
            this.label5.Text = "Color Space";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTipTIF.SetToolTip(this.label5, "Indicate the specific color space that must be used for saving the image. NONE: ImageGear uses the color space that best matches the source image.");
            // 
            // comboBoxConversionMode
            // 
            this.comboBoxConversionMode.AutoCompleteCustomSource.AddRange(new string[] {
            "Lossless",
            "Lossy",
            "Progressive"});
            this.comboBoxConversionMode.DisplayMember = "0";
            this.comboBoxConversionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxConversionMode.FormattingEnabled = true;
            this.comboBoxConversionMode.Items.AddRange(new object[] {
            "Lossless",
            "Lossy",
            "Progressive"});
            this.comboBoxConversionMode.Location = new System.Drawing.Point(125, 29);
            this.comboBoxConversionMode.Name = "comboBoxConversionMode";
            this.comboBoxConversionMode.Size = new System.Drawing.Size(125, 21);
            this.comboBoxConversionMode.TabIndex = 25;
            this.comboBoxConversionMode.ValueMember = "0";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(19, 24);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(100, 26);
            this.label4.TabIndex = 24;
            this.label4.Text = "Conversion Mode";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolTipTIF.SetToolTip(this.label4, "Determine the raster conversion allowed for saving the image. ANY: Any conversion. DIRECT_MATCH: Only unchanged pixel data. NO_QUALITY_LOSS: No degradation of image quality.");
            // 
            // toolTipTIF
            // 
            this.toolTipTIF.IsBalloon = true;
            // 
            // TIFParametersForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(305, 381);
            this.Controls.Add(this.groupBoxSave);
            this.Controls.Add(this.groupBoxJPG);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TIFParametersForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "TIF Saving Parameters";
            this.groupBoxJPG.ResumeLayout(false);
            this.groupBoxSize.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSizeHeight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSizeWidth)).EndInit();
            this.groupBoxCount.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownHCount)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownVCount)).EndInit();
            this.groupBoxSave.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxJPG;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox comboBoxStripMode;
        private System.Windows.Forms.ComboBox comboBoxCompression;
        private System.Windows.Forms.GroupBox groupBoxSize;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.NumericUpDown numericUpDownSizeHeight;
        private System.Windows.Forms.NumericUpDown numericUpDownSizeWidth;
        private System.Windows.Forms.GroupBox groupBoxCount;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.NumericUpDown numericUpDownHCount;
        private System.Windows.Forms.NumericUpDown numericUpDownVCount;
        private System.Windows.Forms.GroupBox groupBoxSave;
        private System.Windows.Forms.ComboBox comboBoxColorSpace;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox comboBoxConversionMode;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ToolTip toolTipTIF;
    }
}

namespace ImageGear.OCR.Forms
{
    using System;
    using System.Windows.Forms;

    #region ImGearOcrSettingsControl Class, derived from UserControl

    /// <summary>
    /// The class describes settings for OCR Page
    /// </summary>
#if EVAL || FULL
	/// <seealso cref="ImageGear.OCR.ImGearOCRPage"/> 
#endif
    public class ImGearOcrSettingsControl : UserControl
    {
        public class ZoneEventArgs : EventArgs
        {
            public readonly int ZoneIndex;

            public ZoneEventArgs(int zoneIndex)
            {
                this.ZoneIndex = zoneIndex;
            }
        }

        /// <summary>
        /// Defines Ocr page, which will be updated/reflected by this control
        /// </summary>
        private ImageGear.OCR.ImGearOCRPage ocrPage = null;
        /// <summary>
        /// Indicates that there is some ongoing updates
        /// </summary>
        private bool isUpdating = false;


        public event EventHandler<ZoneEventArgs> ZoneSelected;
        public event EventHandler<ZoneEventArgs> ZoneUnselected;
        public event EventHandler<ZoneEventArgs> ZoneAdded;
        public event EventHandler<ZoneEventArgs> ZoneRemoved;
        public event EventHandler<ZoneEventArgs> ZoneChanged;

        private int lastSelectedIndexOfZone = -1;

        /// <summary>
        /// Constructor is uses to init UI control
        /// </summary>
        public ImGearOcrSettingsControl()
        {
            this.InitializeComponent();
        }
 

        /// <summary>
        /// Assigns the page, utilize the page contents
        /// </summary>
        public ImGearOCRPage OcrPage
        {
            get
            {
                return this.ocrPage;
            }
            set
            {
                if (this.ocrPage == value)
                {
                    return;
                }
                this.SuspendLayout();
                this.isUpdating = true;
                // clear the view
                if (null != this.ocrPage)
                {
                    this.listBoxExistingLanguages.Items.Clear();
                    this.listBoxUsingLanguages.Items.Clear();
                    this.listBoxZones.Items.Clear();

                    this.ClearZoneTextBoxes();

                    this.groupBoxLanguages.Enabled = false;
                    this.groupBoxZones.Enabled = false;
                }

                // refresh from new page
                this.ocrPage = value;
                if (null != this.ocrPage)
                {
                    this.groupBoxLanguages.Enabled = true;
                    this.groupBoxZones.Enabled = true;

                    foreach (ImageGear.OCR.ImGearOCRLanguage language in
                         Enum.GetValues(typeof(ImageGear.OCR.ImGearOCRLanguage)))
                    {
                        if (this.ocrPage.Parent.Settings.LanguageEnabled[language])
                        {
                            this.listBoxUsingLanguages.Items.Add(language);
                        }
                        else
                        {
                            this.listBoxExistingLanguages.Items.Add(language);
                        }
                    }

                    if (this.ocrPage.Zones.Count > 0)
                    {
                        for (int zoneIndex = 0; zoneIndex < this.ocrPage.Zones.Count; ++zoneIndex)
                        {
                            this.listBoxZones.Items.Add("Zone #" + zoneIndex);
                        }
                        this.listBoxZones.SelectedIndex = 0;
                    }
                    else
                    {
                        this.ClearZoneTextBoxes();
                    }
                }
                this.isUpdating = false;
                this.ResumeLayout();
            }
        }

        #region Update

        public void OnZoneSelectedUpdate(int zoneIndex)
        {
            this.isUpdating = true;
            this.listBoxZones.SelectedIndex = zoneIndex;
            this.isUpdating = false;
        }

        public void OnZoneUnselectedUpdate(int zoneIndex)
        {
            if (this.listBoxZones.SelectedIndex == zoneIndex)
            {
                this.isUpdating = true;
                this.listBoxZones.SelectedIndex = -1;
                this.isUpdating = false;
            }
        }
        public void OnZoneAddedUpdate(int zoneIndex)
        {
            if (0 <= zoneIndex && zoneIndex <= this.ocrPage.Zones.Count)
            {
                this.isUpdating = true;

                if (zoneIndex == this.ocrPage.Zones.Count)
                {
                    this.listBoxZones.Items.Add("Zone #" + zoneIndex);
                }
                else
                {
                    this.listBoxZones.Items.Insert(zoneIndex, "Zone #" + zoneIndex);
                }

                // update zone indexes
                for (int zoneItemIndex = zoneIndex + 1;
                     zoneItemIndex < this.listBoxZones.Items.Count;
                     ++zoneItemIndex)
                {
                    this.listBoxZones.Items[zoneItemIndex] = "Zone #" + zoneItemIndex;
                }

                this.isUpdating = false;
            }
        }
        public void OnZoneRemovedUpdate(int zoneIndex)
        {
            if (0 <= zoneIndex && zoneIndex < this.listBoxZones.Items.Count)
            {
                this.isUpdating = true;

                this.listBoxZones.Items.RemoveAt(zoneIndex);

                // update zone indexes
                for (int zoneItemIndex = zoneIndex;
                     zoneItemIndex < this.listBoxZones.Items.Count;
                     ++zoneItemIndex)
                {
                    this.listBoxZones.Items[zoneItemIndex] = "Zone #" + zoneItemIndex;
                }

                this.isUpdating = false;
            }
        }
        public void OnZoneChangedUpdate(int zoneIndex)
        {
            if (zoneIndex == this.listBoxZones.SelectedIndex)
            {
                this.isUpdating = true;
                int oldIndex = this.listBoxZones.SelectedIndex;
                this.listBoxZones.SelectedIndex = -1;
                this.listBoxZones.SelectedIndex = oldIndex;
                this.isUpdating = false;
            }
        }
        #endregion Update

        #region UI Event Handlers

        // ----------------------------- UI event handlers
        
        private void OnZoneChanged()
        {
            if (null != this.ZoneChanged)
            {
                this.ZoneChanged(this, new ZoneEventArgs(this.listBoxZones.SelectedIndex));
            }
        }

        private void ClearZoneTextBoxes()
        {
            this.textBoxBottom.Text = string.Empty;
            this.textBoxHeight.Text = string.Empty;
            this.textBoxLeft.Text = string.Empty;
            this.textBoxTop.Text = string.Empty;
            this.textBoxWidth.Text = string.Empty;
            this.textBoxRight.Text = string.Empty;
        }

        private void buttonAddUsingLanguage_Click(object sender, EventArgs e)
        {
            if (null == this.listBoxExistingLanguages.SelectedItem)
            {
                return;
            }
            ImageGear.OCR.ImGearOCRLanguage language =
                (ImageGear.OCR.ImGearOCRLanguage)this.listBoxExistingLanguages.SelectedItem;
            this.listBoxExistingLanguages.Items.RemoveAt(this.listBoxExistingLanguages.SelectedIndex);
            this.listBoxUsingLanguages.Items.Add(language);
            this.ocrPage.Parent.Settings.LanguageEnabled[language] = true;
        }

        private void buttonRemoveUsingLanguage_Click(object sender, EventArgs e)
        {
            if (null == this.listBoxUsingLanguages.SelectedItem)
            {
                return;
            }
            ImageGear.OCR.ImGearOCRLanguage language =
                (ImageGear.OCR.ImGearOCRLanguage)this.listBoxUsingLanguages.SelectedItem;
            this.listBoxUsingLanguages.Items.RemoveAt(this.listBoxUsingLanguages.SelectedIndex);
            this.listBoxExistingLanguages.Items.Add(language);
            this.ocrPage.Parent.Settings.LanguageEnabled[language] = false;
        }

        private void listBoxExistingLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.buttonAddUsingLanguage.Enabled = this.listBoxExistingLanguages.SelectedIndex >= 0;
        }

        private void listBoxUsingLanguages_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.buttonRemoveUsingLanguage.Enabled = this.listBoxUsingLanguages.SelectedIndex >= 0;
        }

        private void listBoxZones_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listBoxZones.SelectedIndex >= 0)
            {
                ImageGear.OCR.ImGearOCRZone zone = this.ocrPage.Zones[this.listBoxZones.SelectedIndex];
                this.textBoxLeft.Text = zone.Rect.Left.ToString();
                this.textBoxRight.Text = zone.Rect.Right.ToString();
                this.textBoxTop.Text = zone.Rect.Top.ToString();
                this.textBoxBottom.Text = zone.Rect.Bottom.ToString();
                this.textBoxWidth.Text = zone.Rect.Width.ToString();
                this.textBoxHeight.Text = zone.Rect.Height.ToString();

                if (null != this.ZoneSelected && !this.isUpdating &&
                    null != this.ocrPage && this.listBoxZones.SelectedIndex < this.ocrPage.Zones.Count)
                {
                    this.buttonZonesRemove.Enabled = true;
                    if (this.lastSelectedIndexOfZone != this.listBoxZones.SelectedIndex &&
                        null != this.ZoneUnselected)
                    {
                        this.ZoneUnselected(this, new ZoneEventArgs(this.lastSelectedIndexOfZone));
                    }

                    this.ZoneSelected(this, new ZoneEventArgs(this.listBoxZones.SelectedIndex));
                }
            }
            else
            {
                this.ClearZoneTextBoxes();
                this.buttonZonesRemove.Enabled = false;

                if (null != this.ZoneUnselected && !this.isUpdating &&
                    this.lastSelectedIndexOfZone >= 0 && null != this.ocrPage &&
                    this.lastSelectedIndexOfZone < this.ocrPage.Zones.Count)
                {
                    this.ZoneUnselected(this, new ZoneEventArgs(this.lastSelectedIndexOfZone));
                }
            }

            this.lastSelectedIndexOfZone = this.listBoxZones.SelectedIndex;
        }

        private void textBoxLeft_TextChanged(object sender, EventArgs e)
        {
            int newValue;
            if (!this.isUpdating && this.listBoxZones.SelectedIndex >= 0 && Int32.TryParse(this.textBoxLeft.Text, out newValue))
            {
                this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Left = newValue;
                this.textBoxWidth.Text = this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Width.ToString();
                this.OnZoneChanged();
            }
        }

        private void textBoxTop_TextChanged(object sender, EventArgs e)
        {
            int newValue;
            if (!this.isUpdating && this.listBoxZones.SelectedIndex >= 0 && Int32.TryParse(this.textBoxTop.Text, out newValue))
            {
                this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Top = newValue;
                this.textBoxHeight.Text = this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Height.ToString();
                this.OnZoneChanged();
            }
        }

        private void textBoxRight_TextChanged(object sender, EventArgs e)
        {
            int newValue;
            if (!this.isUpdating && this.listBoxZones.SelectedIndex >= 0 && Int32.TryParse(this.textBoxRight.Text, out newValue))
            {
                this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Right = newValue;
                this.textBoxWidth.Text = this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Width.ToString();
                this.OnZoneChanged();
            }
        }

        private void textBoxBottom_TextChanged(object sender, EventArgs e)
        {
            int newValue;
            if (!this.isUpdating && this.listBoxZones.SelectedIndex >= 0 && Int32.TryParse(this.textBoxBottom.Text, out newValue))
            {
                this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Bottom = newValue;
                this.textBoxHeight.Text = this.ocrPage.Zones[this.listBoxZones.SelectedIndex].Rect.Height.ToString();
                this.OnZoneChanged();
            }
        }

        private void buttonZonesAdd_Click(object sender, EventArgs e)
        {
            if (null == this.ocrPage)
            {
                return;
            }
            this.ocrPage.Zones.Add(new ImageGear.OCR.ImGearOCRZone());
            this.listBoxZones.Items.Add("Zone #" + (this.ocrPage.Zones.Count - 1));
            if (null != this.ZoneAdded)
            {
                this.ZoneAdded(this, new ZoneEventArgs(this.ocrPage.Zones.Count - 1));
            }
            this.listBoxZones.SelectedIndex = this.ocrPage.Zones.Count - 1;
        }

        private void buttonZonesRemove_Click(object sender, EventArgs e)
        {
            int lastSelectedIndex = this.listBoxZones.SelectedIndex;
            if (lastSelectedIndex < 0)
            {
                return;
            }
            this.ocrPage.Zones.RemoveAt(lastSelectedIndex);

            this.listBoxZones.Items.RemoveAt(lastSelectedIndex);
            // update zone indexes
            for (int zoneItemIndex = lastSelectedIndex;
                 zoneItemIndex < this.listBoxZones.Items.Count;
                 ++zoneItemIndex)
            {
                this.listBoxZones.Items[zoneItemIndex] = "Zone #" + zoneItemIndex;
            }

            if (null != this.ZoneRemoved)
            {
                this.ZoneRemoved(this, new ZoneEventArgs(lastSelectedIndex));
            }
        }

        // ----------------------------- End UI event handlers
        #endregion UI Event Handlers

        #region Visual Designer Part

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

        #region Visual Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBoxLanguages = new System.Windows.Forms.GroupBox();
            this.buttonRemoveUsingLanguage = new System.Windows.Forms.Button();
            this.buttonAddUsingLanguage = new System.Windows.Forms.Button();
            this.listBoxUsingLanguages = new System.Windows.Forms.ListBox();
            this.labelUsingLanguages = new System.Windows.Forms.Label();
            this.labelExistingLanguages = new System.Windows.Forms.Label();
            this.listBoxExistingLanguages = new System.Windows.Forms.ListBox();
            this.groupBoxZones = new System.Windows.Forms.GroupBox();
            this.buttonZonesRemove = new System.Windows.Forms.Button();
            this.buttonZonesAdd = new System.Windows.Forms.Button();
            this.textBoxHeight = new System.Windows.Forms.TextBox();
            this.labelHeight = new System.Windows.Forms.Label();
            this.textBoxWidth = new System.Windows.Forms.TextBox();
            this.labelWidth = new System.Windows.Forms.Label();
            this.textBoxBottom = new System.Windows.Forms.TextBox();
            this.labelBottom = new System.Windows.Forms.Label();
            this.textBoxRight = new System.Windows.Forms.TextBox();
            this.labelRight = new System.Windows.Forms.Label();
            this.textBoxTop = new System.Windows.Forms.TextBox();
            this.labelTop = new System.Windows.Forms.Label();
            this.labelLeft = new System.Windows.Forms.Label();
            this.textBoxLeft = new System.Windows.Forms.TextBox();
            this.listBoxZones = new System.Windows.Forms.ListBox();
            this.groupBoxLanguages.SuspendLayout();
            this.groupBoxZones.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBoxLanguages
            // 
            this.groupBoxLanguages.Controls.Add(this.buttonRemoveUsingLanguage);
            this.groupBoxLanguages.Controls.Add(this.buttonAddUsingLanguage);
            this.groupBoxLanguages.Controls.Add(this.listBoxUsingLanguages);
            this.groupBoxLanguages.Controls.Add(this.labelUsingLanguages);
            this.groupBoxLanguages.Controls.Add(this.labelExistingLanguages);
            this.groupBoxLanguages.Controls.Add(this.listBoxExistingLanguages);
            this.groupBoxLanguages.Location = new System.Drawing.Point(12, 4);
            this.groupBoxLanguages.Name = "groupBoxLanguages";
            this.groupBoxLanguages.Size = new System.Drawing.Size(500, 161);
            this.groupBoxLanguages.TabIndex = 0;
            this.groupBoxLanguages.TabStop = false;
            this.groupBoxLanguages.Text = "Languages";
            // 
            // buttonRemoveUsingLanguage
            // 
            this.buttonRemoveUsingLanguage.Location = new System.Drawing.Point(217, 80);
            this.buttonRemoveUsingLanguage.Name = "buttonRemoveUsingLanguage";
            this.buttonRemoveUsingLanguage.Size = new System.Drawing.Size(66, 23);
            this.buttonRemoveUsingLanguage.TabIndex = 5;
            this.buttonRemoveUsingLanguage.Text = "<";
            this.buttonRemoveUsingLanguage.UseVisualStyleBackColor = true;
            this.buttonRemoveUsingLanguage.Click += new System.EventHandler(this.buttonRemoveUsingLanguage_Click);
            // 
            // buttonAddUsingLanguage
            // 
            this.buttonAddUsingLanguage.Location = new System.Drawing.Point(217, 50);
            this.buttonAddUsingLanguage.Name = "buttonAddUsingLanguage";
            this.buttonAddUsingLanguage.Size = new System.Drawing.Size(66, 23);
            this.buttonAddUsingLanguage.TabIndex = 4;
            this.buttonAddUsingLanguage.Text = ">";
            this.buttonAddUsingLanguage.UseVisualStyleBackColor = true;
            this.buttonAddUsingLanguage.Click += new System.EventHandler(this.buttonAddUsingLanguage_Click);
            // 
            // listBoxUsingLanguages
            // 
            this.listBoxUsingLanguages.FormattingEnabled = true;
            this.listBoxUsingLanguages.ItemHeight = 16;
            this.listBoxUsingLanguages.Location = new System.Drawing.Point(309, 50);
            this.listBoxUsingLanguages.Name = "listBoxUsingLanguages";
            this.listBoxUsingLanguages.Size = new System.Drawing.Size(170, 100);
            this.listBoxUsingLanguages.TabIndex = 3;
            this.listBoxUsingLanguages.SelectedIndexChanged += new System.EventHandler(this.listBoxUsingLanguages_SelectedIndexChanged);
            // 
            // labelUsingLanguages
            // 
            this.labelUsingLanguages.AutoSize = true;
            this.labelUsingLanguages.Location = new System.Drawing.Point(309, 27);
            this.labelUsingLanguages.Name = "labelUsingLanguages";
            this.labelUsingLanguages.Size = new System.Drawing.Size(123, 17);
            this.labelUsingLanguages.TabIndex = 2;
            this.labelUsingLanguages.Text = "Using Languages:";
            // 
            // labelExistingLanguages
            // 
            this.labelExistingLanguages.AutoSize = true;
            this.labelExistingLanguages.Location = new System.Drawing.Point(20, 27);
            this.labelExistingLanguages.Name = "labelExistingLanguages";
            this.labelExistingLanguages.Size = new System.Drawing.Size(135, 17);
            this.labelExistingLanguages.TabIndex = 1;
            this.labelExistingLanguages.Text = "Existing Languages:";
            // 
            // listBoxExistingLanguages
            // 
            this.listBoxExistingLanguages.FormattingEnabled = true;
            this.listBoxExistingLanguages.ItemHeight = 16;
            this.listBoxExistingLanguages.Location = new System.Drawing.Point(20, 50);
            this.listBoxExistingLanguages.Name = "listBoxExistingLanguages";
            this.listBoxExistingLanguages.Size = new System.Drawing.Size(170, 100);
            this.listBoxExistingLanguages.TabIndex = 0;
            this.listBoxExistingLanguages.SelectedIndexChanged += new System.EventHandler(this.listBoxExistingLanguages_SelectedIndexChanged);
            // 
            // groupBoxZones
            // 
            this.groupBoxZones.Controls.Add(this.buttonZonesRemove);
            this.groupBoxZones.Controls.Add(this.buttonZonesAdd);
            this.groupBoxZones.Controls.Add(this.textBoxHeight);
            this.groupBoxZones.Controls.Add(this.labelHeight);
            this.groupBoxZones.Controls.Add(this.textBoxWidth);
            this.groupBoxZones.Controls.Add(this.labelWidth);
            this.groupBoxZones.Controls.Add(this.textBoxBottom);
            this.groupBoxZones.Controls.Add(this.labelBottom);
            this.groupBoxZones.Controls.Add(this.textBoxRight);
            this.groupBoxZones.Controls.Add(this.labelRight);
            this.groupBoxZones.Controls.Add(this.textBoxTop);
            this.groupBoxZones.Controls.Add(this.labelTop);
            this.groupBoxZones.Controls.Add(this.labelLeft);
            this.groupBoxZones.Controls.Add(this.textBoxLeft);
            this.groupBoxZones.Controls.Add(this.listBoxZones);
            this.groupBoxZones.Location = new System.Drawing.Point(12, 169);
            this.groupBoxZones.Name = "groupBoxZones";
            this.groupBoxZones.Size = new System.Drawing.Size(500, 120);
            this.groupBoxZones.TabIndex = 1;
            this.groupBoxZones.TabStop = false;
            this.groupBoxZones.Text = "Zones";
            // 
            // buttonZonesRemove
            // 
            this.buttonZonesRemove.Location = new System.Drawing.Point(414, 53);
            this.buttonZonesRemove.Name = "buttonZonesRemove";
            this.buttonZonesRemove.Size = new System.Drawing.Size(75, 23);
            this.buttonZonesRemove.TabIndex = 15;
            this.buttonZonesRemove.Text = "Remove Zone";
            this.buttonZonesRemove.UseVisualStyleBackColor = true;
            this.buttonZonesRemove.Click += new System.EventHandler(this.buttonZonesRemove_Click);
            // 
            // buttonZonesAdd
            // 
            this.buttonZonesAdd.Location = new System.Drawing.Point(414, 21);
            this.buttonZonesAdd.Name = "buttonZonesAdd";
            this.buttonZonesAdd.Size = new System.Drawing.Size(75, 23);
            this.buttonZonesAdd.TabIndex = 14;
            this.buttonZonesAdd.Text = "Add Zone";
            this.buttonZonesAdd.UseVisualStyleBackColor = true;
            this.buttonZonesAdd.Click += new System.EventHandler(this.buttonZonesAdd_Click);
            // 
            // textBoxHeight
            // 
            this.textBoxHeight.Location = new System.Drawing.Point(322, 87);
            this.textBoxHeight.Name = "textBoxHeight";
            this.textBoxHeight.ReadOnly = true;
            this.textBoxHeight.Size = new System.Drawing.Size(70, 22);
            this.textBoxHeight.TabIndex = 13;
            // 
            // labelHeight
            // 
            this.labelHeight.AutoSize = true;
            this.labelHeight.Location = new System.Drawing.Point(263, 91);
            this.labelHeight.Name = "labelHeight";
            this.labelHeight.Size = new System.Drawing.Size(53, 17);
            this.labelHeight.TabIndex = 12;
            this.labelHeight.Text = "Height:";
            // 
            // textBoxWidth
            // 
            this.textBoxWidth.Location = new System.Drawing.Point(181, 87);
            this.textBoxWidth.Name = "textBoxWidth";
            this.textBoxWidth.ReadOnly = true;
            this.textBoxWidth.Size = new System.Drawing.Size(70, 22);
            this.textBoxWidth.TabIndex = 11;
            // 
            // labelWidth
            // 
            this.labelWidth.AutoSize = true;
            this.labelWidth.Location = new System.Drawing.Point(132, 90);
            this.labelWidth.Name = "labelWidth";
            this.labelWidth.Size = new System.Drawing.Size(48, 17);
            this.labelWidth.TabIndex = 10;
            this.labelWidth.Text = "Width:";
            // 
            // textBoxBottom
            // 
            this.textBoxBottom.Location = new System.Drawing.Point(322, 55);
            this.textBoxBottom.Name = "textBoxBottom";
            this.textBoxBottom.Size = new System.Drawing.Size(70, 22);
            this.textBoxBottom.TabIndex = 9;
            this.textBoxBottom.TextChanged += new System.EventHandler(this.textBoxBottom_TextChanged);
            // 
            // labelBottom
            // 
            this.labelBottom.AutoSize = true;
            this.labelBottom.Location = new System.Drawing.Point(263, 56);
            this.labelBottom.Name = "labelBottom";
            this.labelBottom.Size = new System.Drawing.Size(56, 17);
            this.labelBottom.TabIndex = 8;
            this.labelBottom.Text = "Bottom:";
            // 
            // textBoxRight
            // 
            this.textBoxRight.Location = new System.Drawing.Point(181, 55);
            this.textBoxRight.Name = "textBoxRight";
            this.textBoxRight.Size = new System.Drawing.Size(70, 22);
            this.textBoxRight.TabIndex = 7;
            this.textBoxRight.TextChanged += new System.EventHandler(this.textBoxRight_TextChanged);
            // 
            // labelRight
            // 
            this.labelRight.AutoSize = true;
            this.labelRight.Location = new System.Drawing.Point(132, 56);
            this.labelRight.Name = "labelRight";
            this.labelRight.Size = new System.Drawing.Size(45, 17);
            this.labelRight.TabIndex = 6;
            this.labelRight.Text = "Right:";
            // 
            // textBoxTop
            // 
            this.textBoxTop.Location = new System.Drawing.Point(322, 23);
            this.textBoxTop.Name = "textBoxTop";
            this.textBoxTop.Size = new System.Drawing.Size(70, 22);
            this.textBoxTop.TabIndex = 5;
            this.textBoxTop.TextChanged += new System.EventHandler(this.textBoxTop_TextChanged);
            // 
            // labelTop
            // 
            this.labelTop.AutoSize = true;
            this.labelTop.Location = new System.Drawing.Point(260, 23);
            this.labelTop.Name = "labelTop";
            this.labelTop.Size = new System.Drawing.Size(37, 17);
            this.labelTop.TabIndex = 4;
            this.labelTop.Text = "Top:";
            // 
            // labelLeft
            // 
            this.labelLeft.AutoSize = true;
            this.labelLeft.Location = new System.Drawing.Point(131, 23);
            this.labelLeft.Name = "labelLeft";
            this.labelLeft.Size = new System.Drawing.Size(36, 17);
            this.labelLeft.TabIndex = 3;
            this.labelLeft.Text = "Left:";
            // 
            // textBoxLeft
            // 
            this.textBoxLeft.Location = new System.Drawing.Point(181, 23);
            this.textBoxLeft.Name = "textBoxLeft";
            this.textBoxLeft.Size = new System.Drawing.Size(70, 22);
            this.textBoxLeft.TabIndex = 2;
            this.textBoxLeft.TextChanged += new System.EventHandler(this.textBoxLeft_TextChanged);
            // 
            // listBoxZones
            // 
            this.listBoxZones.FormattingEnabled = true;
            this.listBoxZones.ItemHeight = 16;
            this.listBoxZones.Location = new System.Drawing.Point(10, 23);
            this.listBoxZones.Name = "listBoxZones";
            this.listBoxZones.Size = new System.Drawing.Size(113, 84);
            this.listBoxZones.TabIndex = 0;
            this.listBoxZones.SelectedIndexChanged += new System.EventHandler(this.listBoxZones_SelectedIndexChanged);
            // 
            // ImGearOcrSettingsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBoxZones);
            this.Controls.Add(this.groupBoxLanguages);
            this.Name = "ImGearOcrSettingsControl";
            this.Size = new System.Drawing.Size(523, 302);
            this.groupBoxLanguages.ResumeLayout(false);
            this.groupBoxLanguages.PerformLayout();
            this.groupBoxZones.ResumeLayout(false);
            this.groupBoxZones.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBoxLanguages;
        private System.Windows.Forms.ListBox listBoxUsingLanguages;
        private System.Windows.Forms.Label labelUsingLanguages;
        private System.Windows.Forms.Label labelExistingLanguages;
        private System.Windows.Forms.ListBox listBoxExistingLanguages;
        private System.Windows.Forms.Button buttonRemoveUsingLanguage;
        private System.Windows.Forms.Button buttonAddUsingLanguage;
        private System.Windows.Forms.GroupBox groupBoxZones;
        private System.Windows.Forms.Label labelLeft;
        private System.Windows.Forms.TextBox textBoxLeft;
        private System.Windows.Forms.ListBox listBoxZones;
        private System.Windows.Forms.TextBox textBoxRight;
        private System.Windows.Forms.Label labelRight;
        private System.Windows.Forms.TextBox textBoxTop;
        private System.Windows.Forms.Label labelTop;
        private System.Windows.Forms.TextBox textBoxHeight;
        private System.Windows.Forms.Label labelHeight;
        private System.Windows.Forms.TextBox textBoxWidth;
        private System.Windows.Forms.Label labelWidth;
        private System.Windows.Forms.TextBox textBoxBottom;
        private System.Windows.Forms.Label labelBottom;
        private System.Windows.Forms.Button buttonZonesRemove;
        private System.Windows.Forms.Button buttonZonesAdd;

        #endregion Visual Designer Part
    }

    #endregion ImGearOcrSettingsControl Class, derived from UserControl
}

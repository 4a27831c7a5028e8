/*
 * Shows a dialog that previews and edits how a camera raw page is developed. Its settings are
 * white balance, exposure, shadows and rotation. On construction, Transformation.FromPage reads
 * the calibration illuminants, colour matrices, as-shot neutral and baseline exposure from the
 * page's DCRAW metadata; an editable copy of that result then drives every control. Each control
 * handler updates that copy and re-renders a fit-to-box reduced clone of the page, so the full
 * image is untouched while editing. Only the OK click applies the copy to the source page itself.
 */
namespace ImageGear.Windows.Forms
{
    using ImageGear;
    using ImageGear.Core;
    using ImageGear.Formats;
    using ImageGear.Processing;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.Windows.Forms;




  internal class IGRawImageAdjustBox: Form
  {
    private Container components;
    private Button cancel;
    private Button okay;
    private GroupBox whiteBalanceGroup;
    private PictureBox previewBox;
    private Label presetLabel;
    private Label temperatureLabel;
    private Label tintLabel;
    private ComboBox presets;
    private TextBox tint;
    private GroupBox toneBox;
    private Label shadowsLabel;
    private Label exposureLabel;
    private TextBox shadows;
    private TextBox exposure;
    private TextBox temperature;
    private TrackBar tintBar;
    private TrackBar temperatureBar;
    private GroupBox previewLayoutBox;
    private RadioButton layoutRotated90CCW;
    private RadioButton layoutRotated180;
    private RadioButton layoutRotated90CW;
    private RadioButton layoutOriginal;
    /// <summary>
    /// The page passed in; it is modified in place only when OK is clicked.
    /// </summary>
    private ImGearRasterPage sourcePage;
    /// <summary>
    /// Reduced copy made once at construction; it is cloned afresh for every preview so adjustments
    /// never pile up on it.
    /// </summary>
    private ImGearRasterPage previewPage;
    /// <summary>
    /// Settings read from metadata, kept so the AsShot preset can restore their white balance.
    /// </summary>
    private Transformation asShotTransformation;
    private Transformation currTransformation;
    /// <summary>
    /// These three flags let code set control values without their change handlers writing back
    /// into currTransformation or redrawing.
    /// </summary>
    private bool trackToneChanges = true;
    private bool trackWhiteBalanceChanges = true;
    private bool trackLayoutChanges = true;
    private static readonly string asShotPreset = "AsShot";
    private static readonly string customPreset = "Custom";
    /// <summary>
    /// Column count of each colour-matrix row read from metadata.
    /// </summary>
    private static readonly int XYZPlanesQty = 3;

    // defines the constructor for the IGRawImageAdjustBox class.
    public IGRawImageAdjustBox(ImGearRasterPage page)
    {
        // The call order matters: the preview size depends on previewBox being laid out, and
        // FillControls selects a preset whose handler needs both transformations and previewPage.
        sourcePage = page;
        InitializeComponent();
        CreateColorConversionAttribs();
        CreatePreviewAttribs();
        FillControls();
    }

    protected override void Dispose(Boolean disposing)
    {
      if (disposing
        && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.okay = new Button();
      this.whiteBalanceGroup = new GroupBox();
      this.tintBar = new TrackBar();
      this.temperatureBar = new TrackBar();
      this.presets = new ComboBox();
      this.presetLabel = new Label();
      this.tint = new TextBox();
      this.temperatureLabel = new Label();
      this.tintLabel = new Label();
      this.temperature = new TextBox();
      this.previewBox = new PictureBox();
      this.toneBox = new GroupBox();
      this.shadowsLabel = new Label();
      this.exposureLabel = new Label();
      this.shadows = new TextBox();
      this.exposure = new TextBox();
      this.previewLayoutBox = new GroupBox();
      this.layoutOriginal = new RadioButton();
      this.layoutRotated180 = new RadioButton();
      this.layoutRotated90CW = new RadioButton();
      this.layoutRotated90CCW = new RadioButton();
      this.cancel = new Button();
      this.whiteBalanceGroup.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tintBar)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.temperatureBar)).BeginInit();
      this.toneBox.SuspendLayout();
      this.previewLayoutBox.SuspendLayout();
      this.SuspendLayout();
      this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.okay.Location = new System.Drawing.Point(376, 336);
      this.okay.Name = "okay";
      this.okay.Size = new System.Drawing.Size(72, 24);
      this.okay.TabIndex = 3;
      this.okay.Text = "&OK";
      this.okay.Click += new System.EventHandler(this.UpdateSourcePage);
      // 
      // whiteBalanceGroup
      // 
      this.whiteBalanceGroup.Controls.Add(this.tintBar);
      this.whiteBalanceGroup.Controls.Add(this.temperatureBar);
      this.whiteBalanceGroup.Controls.Add(this.presets);
      this.whiteBalanceGroup.Controls.Add(this.presetLabel);
      this.whiteBalanceGroup.Controls.Add(this.tint);
      this.whiteBalanceGroup.Controls.Add(this.temperatureLabel);
      this.whiteBalanceGroup.Controls.Add(this.tintLabel);
      this.whiteBalanceGroup.Controls.Add(this.temperature);
      this.whiteBalanceGroup.Location = new System.Drawing.Point(352, 8);
      this.whiteBalanceGroup.Name = "whiteBalanceGroup";
      this.whiteBalanceGroup.Size = new System.Drawing.Size(192, 224);
      this.whiteBalanceGroup.TabIndex = 1;
      this.whiteBalanceGroup.TabStop = false;
      this.whiteBalanceGroup.Text = "White balance";
      // 
      // tintBar
      // 
      this.tintBar.LargeChange = 10;
      this.tintBar.Location = new System.Drawing.Point(120, 80);
      this.tintBar.Maximum = 50;
      this.tintBar.Minimum = -50;
      this.tintBar.Name = "tintBar";
      this.tintBar.Orientation = System.Windows.Forms.Orientation.Vertical;
      this.tintBar.Size = new System.Drawing.Size(42, 96);
      this.tintBar.TabIndex = 5;
      this.tintBar.TickFrequency = 50;
      this.tintBar.ValueChanged += new System.EventHandler(this.TintBarChanged);
      // 
      // temperatureBar
      // 
      this.temperatureBar.LargeChange = 1000;
      this.temperatureBar.Location = new System.Drawing.Point(32, 80);
      this.temperatureBar.Maximum = 10000;
      this.temperatureBar.Minimum = 2000;
      this.temperatureBar.Name = "temperatureBar";
      this.temperatureBar.Orientation = System.Windows.Forms.Orientation.Vertical;
      this.temperatureBar.Size = new System.Drawing.Size(42, 96);
      this.temperatureBar.SmallChange = 100;
      this.temperatureBar.TabIndex = 3;
      this.temperatureBar.TickFrequency = 0;
      this.temperatureBar.Value = 2000;
      this.temperatureBar.ValueChanged += new System.EventHandler(this.TemperatureBarChanged);
      // 
      // presets
      // 
      this.presets.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.presets.Location = new System.Drawing.Point(64, 23);
      this.presets.Name = "presets";
      this.presets.Size = new System.Drawing.Size(112, 21);
      this.presets.TabIndex = 1;
      this.presets.SelectedIndexChanged += new System.EventHandler(this.PresetChanged);
      // 
      // presetLabel
      // 
      this.presetLabel.Location = new System.Drawing.Point(16, 24);
      this.presetLabel.Name = "presetLabel";
      this.presetLabel.Size = new System.Drawing.Size(48, 20);
      this.presetLabel.TabIndex = 0;
      this.presetLabel.Text = "&Preset:";
      this.presetLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // tint
      // 
      this.tint.Location = new System.Drawing.Point(112, 184);
      this.tint.Name = "tint";
      this.tint.Size = new System.Drawing.Size(56, 20);
      this.tint.TabIndex = 7;
      this.tint.Text = "0";
      this.tint.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.tint.TextChanged += new System.EventHandler(this.TintChanged);
      // 
      // temperatureLabel
      // 
      this.temperatureLabel.Location = new System.Drawing.Point(16, 56);
      this.temperatureLabel.Name = "temperatureLabel";
      this.temperatureLabel.Size = new System.Drawing.Size(72, 20);
      this.temperatureLabel.TabIndex = 2;
      this.temperatureLabel.Text = "T&emperature:";
      this.temperatureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // tintLabel
      // 
      this.tintLabel.Location = new System.Drawing.Point(96, 56);
      this.tintLabel.Name = "tintLabel";
      this.tintLabel.Size = new System.Drawing.Size(72, 20);
      this.tintLabel.TabIndex = 4;
      this.tintLabel.Text = "T&int:";
      this.tintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // temperature
      // 
      this.temperature.Location = new System.Drawing.Point(24, 184);
      this.temperature.Name = "temperature";
      this.temperature.Size = new System.Drawing.Size(56, 20);
      this.temperature.TabIndex = 6;
      this.temperature.Text = "0";
      this.temperature.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.temperature.TextChanged += new System.EventHandler(this.TemperatureChanged);
      // 
      // previewBox
      // 
      this.previewBox.BackColor = System.Drawing.Color.White;
      this.previewBox.Location = new System.Drawing.Point(8, 8);
      this.previewBox.Name = "previewBox";
      this.previewBox.Size = new System.Drawing.Size(336, 224);
      this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
      this.previewBox.TabIndex = 2;
      this.previewBox.TabStop = false;
      // 
      // toneBox
      // 
      this.toneBox.Controls.Add(this.shadowsLabel);
      this.toneBox.Controls.Add(this.exposureLabel);
      this.toneBox.Controls.Add(this.shadows);
      this.toneBox.Controls.Add(this.exposure);
      this.toneBox.Location = new System.Drawing.Point(352, 240);
      this.toneBox.Name = "toneBox";
      this.toneBox.Size = new System.Drawing.Size(192, 80);
      this.toneBox.TabIndex = 2;
      this.toneBox.TabStop = false;
      this.toneBox.Text = "Tone";
      // 
      // shadowsLabel
      // 
      this.shadowsLabel.Location = new System.Drawing.Point(24, 48);
      this.shadowsLabel.Name = "shadowsLabel";
      this.shadowsLabel.Size = new System.Drawing.Size(64, 20);
      this.shadowsLabel.TabIndex = 2;
      this.shadowsLabel.Text = "&Shadows:";
      this.shadowsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // exposureLabel
      // 
      this.exposureLabel.Location = new System.Drawing.Point(24, 19);
      this.exposureLabel.Name = "exposureLabel";
      this.exposureLabel.Size = new System.Drawing.Size(64, 20);
      this.exposureLabel.TabIndex = 0;
      this.exposureLabel.Text = "E&xposure:";
      this.exposureLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // shadows
      // 
      this.shadows.Location = new System.Drawing.Point(112, 48);
      this.shadows.Name = "shadows";
      this.shadows.Size = new System.Drawing.Size(56, 20);
      this.shadows.TabIndex = 3;
      this.shadows.Text = "0";
      this.shadows.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.shadows.TextChanged += new System.EventHandler(this.ShadowsChanged);
      // 
      // exposure
      // 
      this.exposure.Location = new System.Drawing.Point(112, 19);
      this.exposure.Name = "exposure";
      this.exposure.Size = new System.Drawing.Size(56, 20);
      this.exposure.TabIndex = 1;
      this.exposure.Text = "0";
      this.exposure.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
      this.exposure.TextChanged += new System.EventHandler(this.ExposureChanged);
      // 
      // previewLayoutBox
      // 
      this.previewLayoutBox.Controls.Add(this.layoutOriginal);
      this.previewLayoutBox.Controls.Add(this.layoutRotated180);
      this.previewLayoutBox.Controls.Add(this.layoutRotated90CW);
      this.previewLayoutBox.Controls.Add(this.layoutRotated90CCW);
      this.previewLayoutBox.Location = new System.Drawing.Point(8, 240);
      this.previewLayoutBox.Name = "previewLayoutBox";
      this.previewLayoutBox.Size = new System.Drawing.Size(336, 80);
      this.previewLayoutBox.TabIndex = 0;
      this.previewLayoutBox.TabStop = false;
      this.previewLayoutBox.Text = "Image layout";
      // 
      // layoutOriginal
      // 
      this.layoutOriginal.Location = new System.Drawing.Point(24, 24);
      this.layoutOriginal.Name = "layoutOriginal";
      this.layoutOriginal.Size = new System.Drawing.Size(64, 16);
      this.layoutOriginal.TabIndex = 0;
      this.layoutOriginal.TabStop = true;
      this.layoutOriginal.Text = "Ori&ginal";
      this.layoutOriginal.CheckedChanged += new System.EventHandler(this.PreviewLayoutChanged);
      // 
      // layoutRotated180
      // 
      this.layoutRotated180.Location = new System.Drawing.Point(24, 48);
      this.layoutRotated180.Name = "layoutRotated180";
      this.layoutRotated180.Size = new System.Drawing.Size(88, 16);
      this.layoutRotated180.TabIndex = 1;
      this.layoutRotated180.TabStop = true;
      this.layoutRotated180.Text = "Rotate 1&80°";
      this.layoutRotated180.CheckedChanged += new System.EventHandler(this.PreviewLayoutChanged);
      // 
      // layoutRotated90CW
      // 
      this.layoutRotated90CW.Location = new System.Drawing.Point(144, 24);
      this.layoutRotated90CW.Name = "layoutRotated90CW";
      this.layoutRotated90CW.Size = new System.Drawing.Size(138, 16);
      this.layoutRotated90CW.TabIndex = 2;
      this.layoutRotated90CW.TabStop = true;
      this.layoutRotated90CW.Text = "Rotate &90° Clockwise";
      this.layoutRotated90CW.CheckedChanged += new System.EventHandler(this.PreviewLayoutChanged);
      // 
      // layoutRotated90CCW
      // 
      this.layoutRotated90CCW.Location = new System.Drawing.Point(144, 48);
      this.layoutRotated90CCW.Name = "layoutRotated90CCW";
      this.layoutRotated90CCW.Size = new System.Drawing.Size(178, 16);
      this.layoutRotated90CCW.TabIndex = 3;
      this.layoutRotated90CCW.TabStop = true;
      this.layoutRotated90CCW.Text = "Rotate 9&0° Counter-Clockwise";
      this.layoutRotated90CCW.CheckedChanged += new System.EventHandler(this.PreviewLayoutChanged);
      // 
      // cancel
      // 
      this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancel.Location = new System.Drawing.Point(464, 336);
      this.cancel.Name = "cancel";
      this.cancel.Size = new System.Drawing.Size(72, 24);
      this.cancel.TabIndex = 4;
      this.cancel.Text = "&Cancel";
      // 
      // IGRawImageAdjustBox
      // 
      this.AcceptButton = this.okay;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(554, 367);
      this.Controls.Add(this.toneBox);
      this.Controls.Add(this.whiteBalanceGroup);
      this.Controls.Add(this.okay);
      this.Controls.Add(this.previewLayoutBox);
      this.Controls.Add(this.previewBox);
      this.Controls.Add(this.cancel);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "IGRawImageAdjustBox";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Adjust Raw Image Attributes";
      this.whiteBalanceGroup.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.tintBar)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.temperatureBar)).EndInit();
      this.toneBox.ResumeLayout(false);
      this.previewLayoutBox.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Write-only switch for all three tracking flags at once.
    /// </summary>
    private bool TrackUIChanges
    {
      set
      {
        trackToneChanges = trackWhiteBalanceChanges = trackLayoutChanges = value;
      }
    }

    private void CreateColorConversionAttribs()
    {
      asShotTransformation = Transformation.FromPage(sourcePage);
      // Both objects share the same Illuminant instances, which only FromPage fills in.
      currTransformation = asShotTransformation.ShallowClone();
    }

    private void CreatePreviewAttribs()
    {
      // The larger ratio makes the image fit both box dimensions. For example, 4000x3000 against
      // 336x224 gives max(11.9, 13.39) = 13.39, which resizes to 298x224. Images smaller than the
      // box get a ratio below 1 and are enlarged.
      Double scaling = Math.Max((double)sourcePage.DIB.Width / (double)previewBox.Width, (double)sourcePage.DIB.Height / (double)previewBox.Height);
      previewPage = (ImGearRasterPage)sourcePage.Clone();
      // Math.Max keeps each side at least 1 pixel for very thin images.
      ImGearProcessing.Resize(previewPage,
                              Math.Max(1, (int)((double)sourcePage.DIB.Width / scaling)),
                              Math.Max(1, (int)((double)sourcePage.DIB.Height / scaling)),
                              ImGearInterpolationOptions.GetDefault(ImGearInterpolations.NONE));
    }

    private void FillControls()
    {
      // Tracking is off so that checking the radio button and filling the tone boxes do not fire
      // handlers before the preset is chosen.
      TrackUIChanges = false;

      layoutOriginal.Checked = true;

      // The list holds the library's preset enum values followed by the two strings, so the
      // handler compares SelectedItem against those strings before casting.
      foreach (ImGearWhiteBalancePreset preset in Enum.GetValues(typeof(ImGearWhiteBalancePreset)))
        presets.Items.Add(preset);
      presets.Items.Add(asShotPreset);
      presets.Items.Add(customPreset);

      exposure.Text = asShotTransformation.Exposure.ToString();
      shadows.Text = asShotTransformation.Shadows.ToString();
      TrackUIChanges = true;

      // Tracking is back on here, so this selection runs PresetChanged, which syncs the
      // white-balance controls and draws the first preview.
      presets.SelectedItem = asShotPreset;
    }

    private void UpdatePreviewBox()
    {
      ImGearRasterPage page = (ImGearRasterPage) previewPage.Clone();
      currTransformation.Apply(page);
      // Create new image for preview box and temporary hold to destroy old one.
      Image image = previewBox.Image;
      // The new thumbnail is assigned before the old image is disposed, so the PictureBox never
      // shows a disposed image.
      previewBox.Image = (Image)IGThumbnail.Create(page, page.DIB.Width, page.DIB.Height, Color.White, 0, 0);
      if (image != null)
        image.Dispose();
    }

    private void PreviewLayoutChanged(object sender, EventArgs e)
    {
      if (trackLayoutChanges)
      {
        // The handler runs for the button being cleared as well as the one being set, and both
        // calls compute the same value from the checked states. The remaining case,
        // counter-clockwise, maps to 270.
        currTransformation.Layout = layoutOriginal.Checked ? ImGearRotationValues.VALUE_0 :
                                    layoutRotated90CW.Checked ? ImGearRotationValues.VALUE_90 :
                                    layoutRotated180.Checked ? ImGearRotationValues.VALUE_180 : ImGearRotationValues.VALUE_270;
        UpdatePreviewBox();
      }
    }

    private void PresetChanged(object sender, EventArgs e)
    {
      if (trackWhiteBalanceChanges)
      {
        // Custom takes whatever the text boxes hold, AsShot reuses the metadata white balance, and
        // any other item is a library preset.
        bool custom = presets.SelectedItem.Equals(customPreset);
        if (custom)
          currTransformation.WhiteBalance = new ImGearWhiteBalance(double.Parse(temperature.Text), double.Parse(tint.Text));
        else if (presets.SelectedItem.Equals(asShotPreset))
          currTransformation.WhiteBalance = asShotTransformation.WhiteBalance;
        else
          currTransformation.WhiteBalance = new ImGearWhiteBalance((ImGearWhiteBalancePreset)presets.SelectedItem);

        // Temperature and tint can be edited only under Custom.
        temperature.ReadOnly = tint.ReadOnly = !custom;
        temperatureBar.Enabled = tintBar.Enabled = custom;
        // Adjust controls to WB temperature and tint values
        trackWhiteBalanceChanges = false;
        // Bars are clamped to their ranges: a 12000 K preset shows as 10000, and a tint of -80
        // shows as -50. currTransformation keeps the unclamped value.
        temperatureBar.Value = (int)Math.Max(temperatureBar.Minimum, Math.Min(temperatureBar.Maximum, currTransformation.WhiteBalance.Temperature));
        tintBar.Value = (int)Math.Max(tintBar.Minimum, Math.Min(tintBar.Maximum, currTransformation.WhiteBalance.Tint));


        temperature.Text = temperatureBar.Value.ToString();
        tint.Text = tintBar.Value.ToString();
        trackWhiteBalanceChanges = true;

        UpdatePreviewBox();
      }
    }

    private void TemperatureChanged(object sender, EventArgs e)
    {
      double temperatureValue;

      // ParseNumber clamps to the bar's 2000..10000 range, so typing 15000 moves the bar to 10000
      // while the text stays. Text that fails to parse leaves everything as it was.
      if (trackWhiteBalanceChanges && ParseNumber(temperature.Text, temperatureBar.Minimum, temperatureBar.Maximum, out temperatureValue))
      {
        trackWhiteBalanceChanges = false;
        // The cast truncates, so 6500.7 puts the bar at 6500 while the white balance uses 6500.7.
        temperatureBar.Value = (int)temperatureValue;
        trackWhiteBalanceChanges = true;

        // A new white balance is built from the new temperature and the current tint.
        currTransformation.WhiteBalance = new ImGearWhiteBalance(temperatureValue, currTransformation.WhiteBalance.Tint);
        UpdatePreviewBox();
      }
    }

    private void TemperatureBarChanged(object sender, EventArgs e)
    {
      if (trackWhiteBalanceChanges)
      {
        trackWhiteBalanceChanges = false;
        temperature.Text = temperatureBar.Value.ToString();
        trackWhiteBalanceChanges = true;

        // The tint is carried over from the current white balance.
        currTransformation.WhiteBalance = new ImGearWhiteBalance(temperatureBar.Value, currTransformation.WhiteBalance.Tint);
        UpdatePreviewBox();
      }
    }

    private void TintChanged(object sender, EventArgs e)
    {
      double tintValue;

      if (trackWhiteBalanceChanges && ParseNumber(tint.Text, tintBar.Minimum, tintBar.Maximum, out tintValue))
      {
        trackWhiteBalanceChanges = false;
        tintBar.Value = (int)tintValue;
        trackWhiteBalanceChanges = true;

        // The temperature is carried over from the current white balance.
        currTransformation.WhiteBalance = new ImGearWhiteBalance(currTransformation.WhiteBalance.Temperature, tintValue);
        UpdatePreviewBox();
      }
    }

    private void TintBarChanged(object sender, EventArgs e)
    {
      if (trackWhiteBalanceChanges)
      {
        trackWhiteBalanceChanges = false;
        tint.Text = tintBar.Value.ToString();
        trackWhiteBalanceChanges = true;

        currTransformation.WhiteBalance = new ImGearWhiteBalance(currTransformation.WhiteBalance.Temperature, tintBar.Value);
        UpdatePreviewBox();
      }
    }

    private void ExposureChanged(object sender, EventArgs e)
    {
      // The parsed value is written straight into the transformation field, clamped to -5..5.
      if (trackToneChanges && ParseNumber(exposure.Text, -5, 5, out currTransformation.Exposure))
        UpdatePreviewBox();
    }

    private void ShadowsChanged(object sender, EventArgs e)
    {
      // Shadows are clamped to 0..100.
      if (trackToneChanges && ParseNumber(shadows.Text, 0, 100, out currTransformation.Shadows))
        UpdatePreviewBox();
    }

    private void UpdateSourcePage(object sender, EventArgs e)
    {
      this.Cursor = Cursors.WaitCursor;
      // This runs on the OK click, before the dialog closes with DialogResult.OK, and processes
      // the full-resolution page.
      currTransformation.Apply(sourcePage);
    }

    private static ImGearMetadataTree FindMetaSubTree(ImGearPage page, Enum metaSubTreeId)
    {
      // Takes the first child of the page metadata as the root tree and looks up the sub tree by
      // id. The result is null if that node is not a tree.
      return (page.Metadata.Child as ImGearMetadataTree).Children.LookUp(metaSubTreeId) as ImGearMetadataTree;
    }

    private static ImGearMetadataLeaf FindMetaNode(ImGearMetadataTree subTree, Enum metaNodeId)
    {
      // The result is null when the node is not a leaf.
      return subTree.Children.LookUp(metaNodeId) as ImGearMetadataLeaf;
    }

    private static bool ParseNumber(string text, double minValue, double maxValue, out double value)
    {
      // The null provider means the current culture is used. NumberStyles.Float accepts forms such
      // as "-1.5" or "1e3". Values that parse are clamped, so "7" with range -5..5 yields 5.
      bool result = Double.TryParse(text, NumberStyles.Float, null, out value);
      if (result)
        value = Math.Max(minValue, Math.Min(maxValue, value));

      return result;
    }

    // Class is used for get data from the tree. Calculates conversion matrix on the base of this data.
    private class Illuminant
	  {
      /// <summary>
      /// Starts as the constructor's default and is replaced only when the metadata has an
      /// illuminant tag.
      /// </summary>
      public ImGearIlluminant Value;
      /// <summary>
      /// Stays null when the metadata has no colour matrix.
      /// </summary>
      public double[,] ConversionMatrix;

      public Illuminant(ImGearIlluminant value)
	    {
        Value = value;
      }

      public void FromMetadata(ImGearMetadataLeaf illuminantLeaf, ImGearMetadataLeaf conversionMatrixLeaf)
	    {
        if (illuminantLeaf != null)
          Value = (ImGearIlluminant)illuminantLeaf.Data;

        if (conversionMatrixLeaf != null)
        {
          ImGearRationalInt[] matrix = (ImGearRationalInt[])conversionMatrixLeaf.Data;
          // The flat rational list is read row-major, three values per row; 9 values give a 3x3
          // matrix.
          int xyzPlanesQty = matrix.Length / XYZPlanesQty;
          ConversionMatrix = new double[xyzPlanesQty, XYZPlanesQty];

          for (int i = 0, j = 0; i < xyzPlanesQty; i++)
            for (int p = 0; p < XYZPlanesQty; p++)
              ConversionMatrix[i, p] = matrix[j++].ToDouble();
        }
      }
    }
    // Class defines conversion of RAW image into non-RAW image.
    private class Transformation
	  {
      public ImGearRotationValues Layout;
      public ImGearWhiteBalance WhiteBalance;
      public double BaselineExposure;
      public double Exposure;
      private Illuminant FirstIlluminant = new Illuminant(ImGearIlluminant.StandardA);
      private Illuminant SecondIlluminant = new Illuminant(ImGearIlluminant.D65);
      public double Shadows = 5;

      private Transformation()
      {}

      /// <summary>
      /// AdjustTone reads channel depth and count from the page as ConvertColorSpace left it.
      /// Rotation comes last.
      /// </summary>
      public void Apply(ImGearRasterPage page)
      {
        ConvertColorSpace(page);

        AdjustTone(page);

        Rotate(page);
      }

      private void ConvertColorSpace(ImGearRasterPage page)
      {
        // The camera-to-RGB matrix is derived from both calibration illuminants and the white
        // point of the current white balance.
        double[,] cameraToRGB = ImGearCameraRawProcessing.CalculateCameraToRGBMatrix(FirstIlluminant.ConversionMatrix,
                                                                                     FirstIlluminant.Value,
                                                                                     SecondIlluminant.ConversionMatrix,
                                                                                     SecondIlluminant.Value,
                                                                                     WhiteBalance.GetWhiteXY());

        ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.EGEAR_CST_sRGB), cameraToRGB);
      }

      private void AdjustTone(ImGearRasterPage page)
      {
        int bitsPerChannel = page.DIB.ChannelDepths[0];
        int channelCount = page.DIB.ChannelCount;

        // The tone curve uses the metadata baseline plus the user exposure; a baseline of 0.5 with
        // exposure 1 gives 1.5.
        ImGearLUT tone = ImGearCameraRawProcessing.BuildToneLUT(bitsPerChannel, Shadows, BaselineExposure + Exposure);
        ImGearLUT gamma = ImGearCameraRawProcessing.BuildSRGBGammaLUT(bitsPerChannel);
        ImGearLUT toneAndGamma = tone.Concatenate(gamma);
        ImGearMultichannelLUT luts = new ImGearMultichannelLUT(channelCount);
        // Counts down from channelCount-1 to 0, giving every channel the same tone-then-gamma
        // table, sized from the first channel's depth.
        for (int channelNumber = channelCount; channelNumber-- != 0; )
          luts[channelNumber] = toneAndGamma;

        ImGearRasterProcessing.TransformWithLUT(page, luts);
      }

      private void Rotate(ImGearRasterPage page)
      {
        // No rotation is done for the original layout.
        if (Layout != ImGearRotationValues.VALUE_0)
          ImGearProcessing.Rotate(page, Layout);
     }

      public Transformation ShallowClone()
      { return (Transformation)MemberwiseClone();}

      public static Transformation FromPage(ImGearPage page)
      {
        ImGearMetadataTree dcrawTree = FindMetaSubTree(page, ImGearDCRAWTagIDs.COMMON);
        // A page without the DCRAW common sub tree is rejected with an unsupported-format error.
        if (dcrawTree == null)
          ImGearException.ThrowError(ImGearErrorCodes.ERR_UNSUPPORTED_FORMAT);

        Transformation transformation = new Transformation();

        transformation.FirstIlluminant.FromMetadata(FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.CALIBRATIONILLUMINANT1),
                                                    FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.COLORMATRIX1));

        transformation.SecondIlluminant.FromMetadata(FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.CALIBRATIONILLUMINANT2),
                                                     FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.COLORMATRIX2));

        // This must follow both illuminant reads, because the white point is computed from their
        // matrices.
        transformation.WhiteBalanceFromMetadata(FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.ASSHOTNEUTRAL));

        transformation.ToneFromMetadata(FindMetaNode(dcrawTree, ImGearDCRAWTagIDs.BASELINEEXPOSURE));

        return transformation;
      }

      private void WhiteBalanceFromMetadata(ImGearMetadataLeaf whitePointLeaf)
      {
        if (whitePointLeaf != null)
        {
          // The as-shot neutral rationals are converted to doubles, one coefficient per entry.
          // Without this tag, WhiteBalance is left unassigned.
          ImGearRationalInt[] whitePoint = (ImGearRationalInt[])whitePointLeaf.Data;
          int count = whitePoint.Length;
          double[] coeffs = new double[count];

          while (count-- != 0)
            coeffs[count] = whitePoint[count].ToDouble();

          WhiteBalance = new ImGearWhiteBalance(ImGearCameraRawProcessing.CalculateWhitePoint(FirstIlluminant.ConversionMatrix,
                                                                                              FirstIlluminant.Value,
                                                                                              SecondIlluminant.ConversionMatrix,
                                                                                              SecondIlluminant.Value,
                                                                                              coeffs));
        }
      }

      private void ToneFromMetadata(ImGearMetadataLeaf toneLeaf)
      {
        if (toneLeaf != null)
          BaselineExposure = ((ImGearRationalInt)toneLeaf.Data).ToDouble();
      }
    }
  }
}

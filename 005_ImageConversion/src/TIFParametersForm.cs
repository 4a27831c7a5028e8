/*
 * Collects TIF saving settings from the user. The constructor fills the pickers with ImageGear
 * codecs and enum values, caps the tile counts and sizes at the source image's dimensions, and
 * then applies defaults. OK copies every control into the public properties and the shared
 * SaveOptions object, and sets DialogResultedInOK. Cancel restores the defaults and closes with
 * that flag still false. The strip mode picker enables at most one of the two tile groups.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Formats.TIF;
using ImageGear.Core;

namespace ImageConversion
{
    public partial class TIFParametersForm : Form
    {
        public TIFParametersForm(int sourceHeight, int sourceWidth)
        {         

            InitializeComponent();

            comboBoxCompression.Items.Add(ImGearCompressions.Codec_CCITTMH_1D);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_SizeBasedCompression);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_LZW);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_PackBits);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_CCITTG31DEOL);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_CCITTG32DEOLFA);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_CCITTG4MMR);
            comboBoxCompression.Items.Add(ImGearCompressions.Codec_ZLib);
            comboBoxCompression.SelectedIndex = 0;

            // Setting SelectedIndex to 0 raises comboBoxStripMode_SelectedIndexChanged, so both
            // tile groups start disabled unless the first enum value sits at index 2 or 3.
            comboBoxStripMode.DataSource = Enum.GetValues(typeof(ImGearStripModes));
            comboBoxStripMode.SelectedIndex = 0;
            
            // If a new Maximum is below the designer's value, NumericUpDown pulls the Value down
            // to it. For example, a sourceWidth of 6 caps HCount at 6.
            numericUpDownHCount.Maximum = (int)sourceWidth;
            numericUpDownVCount.Maximum = (int)sourceHeight;
            numericUpDownSizeWidth.Maximum = (int)sourceWidth;
            numericUpDownSizeHeight.Maximum = (int)sourceHeight;

            comboBoxConversionMode.DataSource = Enum.GetValues(typeof(ImGearRasterConversionModes));
            comboBoxConversionMode.SelectedIndex = 0;            
            comboBoxColorSpace.DataSource = Enum.GetValues(typeof(ImGearColorSpaceIDs));
            comboBoxColorSpace.SelectedIndex = 0;

            this.DialogResultedInOK = false;

            // This must run after the maxima are set so that Math.Min can clamp the defaults. A
            // width of 6 gives an HCount of 6, and a width of 300 gives 10.
            this.SetDefaultValues();
        }
                
        public ImGearCompressions CompressionMethod { get; set; }
        public ImGearStripModes StripMode { get; set; }
        public int TileHeight { get; set; }
        public int TileWidth { get; set; }
        public int TileHCount { get; set; }
        public int TileVCount { get; set; }
        public ImGearSaveOptions SaveOptions { get; set; }

        public bool DialogResultedInOK { get; set; }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ImGearCompressions compression;
            // The items are enum values, so ToString yields their names, which parse back. A
            // failed parse leaves the default value, zero.
            Enum.TryParse(comboBoxCompression.SelectedItem.ToString(), out compression);
            this.CompressionMethod = compression;

            ImGearStripModes stripMode;
            Enum.TryParse(comboBoxStripMode.SelectedValue.ToString(), out stripMode);
            this.StripMode = stripMode;
            this.TileHCount = (int)numericUpDownHCount.Value;
            this.TileVCount = (int)numericUpDownVCount.Value;
            this.TileWidth = (int)numericUpDownSizeWidth.Value;
            this.TileHeight = (int)numericUpDownSizeHeight.Value;


            ImGearRasterConversionModes conversionMode;
            Enum.TryParse(comboBoxConversionMode.SelectedValue.ToString(), out conversionMode);
            // This writes into the instance created by SetDefaultValues, so a caller holding that
            // SaveOptions reference sees the change.
            this.SaveOptions.ConversionMode = conversionMode;
            ImGearColorSpaceIDs colorspace;
            Enum.TryParse(comboBoxColorSpace.SelectedValue.ToString(), out colorspace);
            this.SaveOptions.ForceColorspace = colorspace;

            this.DialogResultedInOK = true;
            this.Close();
        }

        private void SetDefaultValues()
        {
            // Only the properties are reset here; the combo selections stay as they are.
            // TileHeight, TileWidth, TileHCount and TileVCount are written only by buttonOK_Click.
            CompressionMethod = ImGearCompressions.Codec_CCITTMH_1D;
            StripMode = ImGearStripModes.FIXED_COUNT;
            numericUpDownHCount.Value = Math.Min(10, numericUpDownHCount.Maximum);
            numericUpDownVCount.Value = Math.Min(10, numericUpDownVCount.Maximum);
            numericUpDownSizeWidth.Value = Math.Min(64, numericUpDownSizeWidth.Maximum);
            numericUpDownSizeHeight.Value = Math.Min(64, numericUpDownSizeHeight.Maximum);
            this.SaveOptions = new ImGearSaveOptions();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // DialogResultedInOK stays false, which is how the caller can tell a cancel from an
            // OK.
            this.SetDefaultValues();
            this.Close();
        }

        private void comboBoxStripMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBoxCount.Enabled = false;
            groupBoxSize.Enabled = false;
            // The handler checks list positions, not enum values. It therefore depends on the
            // order of Enum.GetValues, which sorts by underlying value.
            if (comboBoxStripMode.SelectedIndex == 2)
                groupBoxSize.Enabled = true;
            if (comboBoxStripMode.SelectedIndex == 3)
                groupBoxCount.Enabled = true;
        }

    }
}

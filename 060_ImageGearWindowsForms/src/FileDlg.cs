/*
 * Three modal dialogs: one picks how a raw image is loaded, one takes a path or URL for a remote
 * file, and one gathers everything needed to save a page. IGSavePageBox owns one local and one
 * remote file box and opens whichever its radio buttons select. After Browse it records the format
 * ID at the box's selected index. On OK it copies the page number, saving mode, conversion mode
 * and thumbnail settings into fields that its properties expose after the dialog closes. Changing
 * the conversion mode rebuilds both format lists and both boxes and clears the path, so a file
 * must be browsed again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.ART;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Formats.DICOM;


namespace ImageGear.Windows.Forms
{
	internal class IGRawImageLoadingModesBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox modesBox;
		private System.Windows.Forms.Label modesTitle;
		private System.Windows.Forms.RadioButton modeRegular;
		private System.Windows.Forms.RadioButton modeAdjust;
		private System.Windows.Forms.RadioButton modeRaw;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Button cancel;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Choice can only be set after InitializeComponent has created the radio buttons. A value
		/// outside the three cases leaves the designer's default, Regular, checked.
		/// </summary>
		public IGRawImageLoadingModesBox(IGRawImageLoadingModes initialChoice)
		{
			InitializeComponent();
			Choice = initialChoice;
		}
		// Properties
		public IGRawImageLoadingModes Choice 
		{
			get
			{
				// Regular is tested first, then Adjust. Any other state, even no button checked,
				// reads as Raw.
				if (modeRegular.Checked)
					return IGRawImageLoadingModes.Regular;
				if (modeAdjust.Checked)
					return IGRawImageLoadingModes.Adjust;
				return IGRawImageLoadingModes.Raw;
			}
			set
			{
				switch (value)
				{
					case IGRawImageLoadingModes.Regular:
						modeRegular.Checked = true;
						break;
					case IGRawImageLoadingModes.Adjust:
						modeAdjust.Checked = true;
						break;
					case IGRawImageLoadingModes.Raw:
						modeRaw.Checked = true;
						break;
				}
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.modesBox = new System.Windows.Forms.GroupBox();
			this.modeRegular = new System.Windows.Forms.RadioButton();
			this.modesTitle = new System.Windows.Forms.Label();
			this.modeAdjust = new System.Windows.Forms.RadioButton();
			this.modeRaw = new System.Windows.Forms.RadioButton();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.modesBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// modesBox
			// 
			this.modesBox.Controls.Add(this.modeRegular);
			this.modesBox.Controls.Add(this.modesTitle);
			this.modesBox.Controls.Add(this.modeAdjust);
			this.modesBox.Controls.Add(this.modeRaw);
			this.modesBox.Location = new System.Drawing.Point(8, 8);
			this.modesBox.Name = "modesBox";
			this.modesBox.Size = new System.Drawing.Size(384, 152);
			this.modesBox.TabIndex = 0;
			this.modesBox.TabStop = false;
			this.modesBox.Text = "Loading modes";
			// 
			// modeRegular
			// 
			this.modeRegular.Checked = true;
			this.modeRegular.Location = new System.Drawing.Point(40, 48);
			this.modeRegular.Name = "modeRegular";
			this.modeRegular.Size = new System.Drawing.Size(208, 24);
			this.modeRegular.TabIndex = 1;
			this.modeRegular.TabStop = true;
			this.modeRegular.Text = "&Regular.";
			// 
			// modesTitle
			// 
			this.modesTitle.Location = new System.Drawing.Point(16, 24);
			this.modesTitle.Name = "modesTitle";
			this.modesTitle.Size = new System.Drawing.Size(360, 24);
			this.modesTitle.TabIndex = 0;
			this.modesTitle.Text = "Select the way how image must be loaded from following alternatives.";
			// 
			// modeAdjust
			// 
			this.modeAdjust.Location = new System.Drawing.Point(40, 80);
			this.modeAdjust.Name = "modeAdjust";
			this.modeAdjust.Size = new System.Drawing.Size(312, 24);
			this.modeAdjust.TabIndex = 2;
			this.modeAdjust.Text = "Let manually &adjust white balance and tone parameters.";
			// 
			// modeRaw
			// 
			this.modeRaw.Location = new System.Drawing.Point(40, 112);
			this.modeRaw.Name = "modeRaw";
			this.modeRaw.Size = new System.Drawing.Size(208, 24);
			this.modeRaw.TabIndex = 3;
			this.modeRaw.Text = "Load &unprocessed (raw) image.";
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(304, 176);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "&Cancel";
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Location = new System.Drawing.Point(216, 176);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(75, 23);
			this.okay.TabIndex = 1;
			this.okay.Text = "&OK";
			this.okay.Click += new System.EventHandler(this.okay_Click);
			// 
			// IGRawImageLoadingModesBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(402, 207);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.modesBox);
			this.Controls.Add(this.okay);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGRawImageLoadingModesBox";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Raw Image Loading Modes";
			this.modesBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private void okay_Click(object sender, System.EventArgs e)
		{
		}
	}

	internal class IGRemoteFileBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.GroupBox pathBox;
		private System.Windows.Forms.ComboBox formatsBox;
		private System.Windows.Forms.Button advanced;
		private System.Windows.Forms.TextBox path;
		private System.Windows.Forms.Label pathHead;
		private System.Windows.Forms.Label formatType;
		private System.Windows.Forms.Label advancedHead;
		private System.ComponentModel.Container components;

		/// <summary>
		/// Created once per box and kept across repeated ShowDialog calls, so a later showing
		/// starts from the path and attributes the last OK left in it.
		/// </summary>
		public readonly ImGearRemoteFile File = new ImGearRemoteFile();
		public IGRemoteFileBox(System.Array formatsList)
		{
			InitializeComponent();
			// Items are added as given, and FormatIndex is a position in this same array. Index 0
			// is then selected, which throws on an empty combo box.
			foreach (object info in formatsList)
				formatsBox.Items.Add(info);
			formatsBox.SelectedIndex = 0;
			// PathChanged is already wired by this point, so a non-empty starting path enables OK
			// at once.
			path.Text = File.Path;
			// With an IGLoadingFormat array the list is locked on its first entry.
			if (formatsList is IGLoadingFormat[])
				formatsBox.Enabled = false;
		}
		// Properties
		public int FormatIndex 
		{
			get { return formatsBox.SelectedIndex; }
			set { formatsBox.SelectedIndex = value; }
		}
		public string Title 
		{
			get { return Text; }
			set { Text = value; }
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okay = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.pathBox = new System.Windows.Forms.GroupBox();
			this.formatsBox = new System.Windows.Forms.ComboBox();
			this.advanced = new System.Windows.Forms.Button();
			this.path = new System.Windows.Forms.TextBox();
			this.pathHead = new System.Windows.Forms.Label();
			this.formatType = new System.Windows.Forms.Label();
			this.advancedHead = new System.Windows.Forms.Label();
			this.pathBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Enabled = false;
			this.okay.Location = new System.Drawing.Point(256, 144);
			this.okay.Name = "okay";
			this.okay.TabIndex = 1;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(344, 144);
			this.cancel.Name = "cancel";
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			// 
			// pathBox
			// 
			this.pathBox.Controls.Add(this.formatsBox);
			this.pathBox.Controls.Add(this.advanced);
			this.pathBox.Controls.Add(this.path);
			this.pathBox.Controls.Add(this.pathHead);
			this.pathBox.Controls.Add(this.formatType);
			this.pathBox.Controls.Add(this.advancedHead);
			this.pathBox.Location = new System.Drawing.Point(8, 8);
			this.pathBox.Name = "pathBox";
			this.pathBox.Size = new System.Drawing.Size(408, 128);
			this.pathBox.TabIndex = 0;
			this.pathBox.TabStop = false;
			this.pathBox.Text = "Type URL or path to a file on the Internet, local computer or network.";
			// 
			// formatsBox
			// 
			this.formatsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatsBox.Location = new System.Drawing.Point(176, 56);
			this.formatsBox.Name = "formatsBox";
			this.formatsBox.Size = new System.Drawing.Size(216, 21);
			this.formatsBox.TabIndex = 3;
			// 
			// advanced
			// 
			this.advanced.Location = new System.Drawing.Point(304, 88);
			this.advanced.Name = "advanced";
			this.advanced.Size = new System.Drawing.Size(88, 23);
			this.advanced.TabIndex = 5;
			this.advanced.Text = "&Advanced ...";
			this.advanced.Click += new System.EventHandler(this.EditAdvancedAttribs);
			// 
			// path
			// 
			this.path.Location = new System.Drawing.Point(72, 24);
			this.path.Name = "path";
			this.path.Size = new System.Drawing.Size(320, 20);
			this.path.TabIndex = 1;
			this.path.Text = "";
			this.path.TextChanged += new System.EventHandler(this.PathChanged);
			// 
			// pathHead
			// 
			this.pathHead.Location = new System.Drawing.Point(16, 24);
			this.pathHead.Name = "pathHead";
			this.pathHead.Size = new System.Drawing.Size(56, 16);
			this.pathHead.TabIndex = 0;
			this.pathHead.Text = "&URL:";
			// 
			// formatType
			// 
			this.formatType.Location = new System.Drawing.Point(16, 56);
			this.formatType.Name = "formatType";
			this.formatType.Size = new System.Drawing.Size(160, 16);
			this.formatType.TabIndex = 2;
			this.formatType.Text = "&Type of file being selected:";
			// 
			// advancedHead
			// 
			this.advancedHead.Location = new System.Drawing.Point(16, 88);
			this.advancedHead.Name = "advancedHead";
			this.advancedHead.Size = new System.Drawing.Size(288, 32);
			this.advancedHead.TabIndex = 4;
			this.advancedHead.Text = "To setup credential attributes like user name, password and domain or to use pro" +
    "xy server, click the button.";
			// 
			// IGRemoteFileBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(426, 175);
			this.Controls.Add(this.pathBox);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.okay);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGRemoteFileBox";
			this.ShowInTaskbar = false;
			this.Text = "File Location";
			this.pathBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		// Event handlers
		private void EditAdvancedAttribs(object sender, System.EventArgs args)
		{
			// The connection box gets this same File, so its settings land on the object this box
			// returns. It is disposed once it closes.
			using (IGConnectionBox box = new IGConnectionBox(File))
			{
				box.ShowDialog(this);
			}
		}
		private void PathChanged(object sender, System.EventArgs args)
		{
			okay.Enabled = 0 < path.Text.Length;
		}
		private void OnOkay(object sender, System.EventArgs args)
		{
			// The path is copied only on OK, so Cancel leaves File.Path unchanged.
			File.Path = path.Text;
		}
	}

	internal class IGSavePageBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.GroupBox locationBox;
		private System.Windows.Forms.Button browse;
		private System.Windows.Forms.Label storeTypeTitle;
		private System.Windows.Forms.RadioButton localType;
		private System.Windows.Forms.RadioButton remoteType;
		private System.Windows.Forms.Label pathHead;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label pathTitleHead;
		private System.Windows.Forms.Label pageNumberTitle;
		private System.Windows.Forms.Label pageNumberHead;
		private System.Windows.Forms.NumericUpDown pageNumber;
		private System.Windows.Forms.GroupBox optionsBox;
		private System.Windows.Forms.ComboBox savingModesBox;
		private System.Windows.Forms.Label savingModeHead;
		private System.Windows.Forms.Label savingModeTitle;

		private System.ComponentModel.Container components;
		private IGLocalFileBox localFileBox;
		private IGRemoteFileBox remoteFileBox;
		private IGSavingFormat[] formatsListLocal;
		private IGSavingFormat[] formatsListRemote;
		private ImGearSavingFormats savingFormat;
		private ImGearSavingModes savingMode;
		public ImGearSaveOptions saveOptions;
		public int numberOfPage;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox thmCompressedBox;
		private System.Windows.Forms.CheckBox thmEnableBox;
		private System.Windows.Forms.NumericUpDown thmWidthBox;
		private System.Windows.Forms.NumericUpDown thmHeightBox;
		private System.Windows.Forms.Label rasterConversionModeHead;
		private System.Windows.Forms.ComboBox rasterConversionModeBox;
		private ImGearPage pageToSave;
		/// <summary>
		/// Static, so every save dialog shares it. It holds the folder of the last local file
		/// picked and only seeds boxes built by the constructor.
		/// </summary>
		private static string initialDir = "";


		public IGSavePageBox(ImGearPage page)
		{
			InitializeComponent();
			// Raises the default maximum of 100 so any page index can be typed.
			pageNumber.Maximum = decimal.MaxValue;
			// Both lists start from the enum's default conversion mode. The boolean is the only
			// difference between the local and the remote call.
			formatsListLocal = IGSavingFormat.GetAvailable(pageToSave = page, true, default(ImGearRasterConversionModes));
			formatsListRemote = IGSavingFormat.GetAvailable(pageToSave = page, false, default(ImGearRasterConversionModes));
			IGControlHelper.FillWithEnumValues(savingModesBox, typeof(ImGearSavingModes));
			IGControlHelper.FillWithEnumValues(rasterConversionModeBox, typeof(ImGearRasterConversionModes));
			localFileBox = new IGLocalFileBox(formatsListLocal);
			remoteFileBox = new IGRemoteFileBox(formatsListRemote);
			localFileBox.Title = remoteFileBox.Title = Text;
			localFileBox.InitialDirectory = initialDir;
			saveOptions = new ImGearSaveOptions();
			thmEnableBox.Checked = saveOptions.Thumbnail.Enabled;
			// Maximum is set before Value because a Value above Maximum throws. The Min clamps the
			// default to the page: a default of 300 on a 120-pixel-wide page shows 120.
			thmWidthBox.Maximum = page.DIB.Width;
			thmWidthBox.Value = Math.Min(saveOptions.Thumbnail.Width, page.DIB.Width);
			thmHeightBox.Maximum = page.DIB.Height;
			thmHeightBox.Value = Math.Min(saveOptions.Thumbnail.Height, page.DIB.Height);
			thmCompressedBox.Checked = saveOptions.Thumbnail.Compressed;
		}
		// Properties
		public ImGearFile File 
		{
			get
			{
				// Follows the location radio button, so the path and attributes come from
				// whichever box is active.
				if (localType.Checked)
					return localFileBox.File;
				return remoteFileBox.File;
			}
		}
		public ImGearSavingFormats SavingFormat { get { return savingFormat;} }
		public ImGearSavingModes SavingMode { get { return savingMode;} }
		public int PageNumber { get { return numberOfPage;} }
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.okay = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.locationBox = new System.Windows.Forms.GroupBox();
			this.pageNumberHead = new System.Windows.Forms.Label();
			this.pageNumber = new System.Windows.Forms.NumericUpDown();
			this.pageNumberTitle = new System.Windows.Forms.Label();
			this.browse = new System.Windows.Forms.Button();
			this.storeTypeTitle = new System.Windows.Forms.Label();
			this.localType = new System.Windows.Forms.RadioButton();
			this.remoteType = new System.Windows.Forms.RadioButton();
			this.pathHead = new System.Windows.Forms.Label();
			this.filePath = new System.Windows.Forms.TextBox();
			this.pathTitleHead = new System.Windows.Forms.Label();
			this.optionsBox = new System.Windows.Forms.GroupBox();
			this.rasterConversionModeHead = new System.Windows.Forms.Label();
			this.rasterConversionModeBox = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.thmHeightBox = new System.Windows.Forms.NumericUpDown();
			this.thmWidthBox = new System.Windows.Forms.NumericUpDown();
			this.thmCompressedBox = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.thmEnableBox = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.savingModesBox = new System.Windows.Forms.ComboBox();
			this.savingModeHead = new System.Windows.Forms.Label();
			this.savingModeTitle = new System.Windows.Forms.Label();
			this.locationBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).BeginInit();
			this.optionsBox.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.thmHeightBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.thmWidthBox)).BeginInit();
			this.SuspendLayout();
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Enabled = false;
			this.okay.Location = new System.Drawing.Point(213, 522);
			this.okay.Name = "okay";
			this.okay.Size = new System.Drawing.Size(75, 23);
			this.okay.TabIndex = 2;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(300, 522);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 3;
			this.cancel.Text = "Cancel";
			// 
			// locationBox
			// 
			this.locationBox.Controls.Add(this.pageNumberHead);
			this.locationBox.Controls.Add(this.pageNumber);
			this.locationBox.Controls.Add(this.pageNumberTitle);
			this.locationBox.Controls.Add(this.browse);
			this.locationBox.Controls.Add(this.storeTypeTitle);
			this.locationBox.Controls.Add(this.localType);
			this.locationBox.Controls.Add(this.remoteType);
			this.locationBox.Controls.Add(this.pathHead);
			this.locationBox.Controls.Add(this.filePath);
			this.locationBox.Controls.Add(this.pathTitleHead);
			this.locationBox.Location = new System.Drawing.Point(8, 8);
			this.locationBox.Name = "locationBox";
			this.locationBox.Size = new System.Drawing.Size(368, 264);
			this.locationBox.TabIndex = 0;
			this.locationBox.TabStop = false;
			this.locationBox.Text = "General";
			// 
			// pageNumberHead
			// 
			this.pageNumberHead.Location = new System.Drawing.Point(24, 224);
			this.pageNumberHead.Name = "pageNumberHead";
			this.pageNumberHead.Size = new System.Drawing.Size(256, 16);
			this.pageNumberHead.TabIndex = 8;
			this.pageNumberHead.Text = "Zero-based &number (index) of page to be saved:";
			// 
			// pageNumber
			// 
			this.pageNumber.Location = new System.Drawing.Point(280, 224);
			this.pageNumber.Name = "pageNumber";
			this.pageNumber.Size = new System.Drawing.Size(64, 20);
			this.pageNumber.TabIndex = 9;
			// 
			// pageNumberTitle
			// 
			this.pageNumberTitle.Location = new System.Drawing.Point(12, 176);
			this.pageNumberTitle.Name = "pageNumberTitle";
			this.pageNumberTitle.Size = new System.Drawing.Size(344, 40);
			this.pageNumberTitle.TabIndex = 7;
			this.pageNumberTitle.Text = "Select the page number to save at within a multipage file.  The page will be save" +
    "d according to the saving mode specified below.  For a single page file, leave " +
    "the page number at 0.";
			// 
			// browse
			// 
			this.browse.Location = new System.Drawing.Point(280, 144);
			this.browse.Name = "browse";
			this.browse.Size = new System.Drawing.Size(64, 22);
			this.browse.TabIndex = 6;
			this.browse.Text = "B&rowse ...";
			this.browse.Click += new System.EventHandler(this.BrowseForFile);
			// 
			// storeTypeTitle
			// 
			this.storeTypeTitle.Location = new System.Drawing.Point(16, 16);
			this.storeTypeTitle.Name = "storeTypeTitle";
			this.storeTypeTitle.Size = new System.Drawing.Size(344, 32);
			this.storeTypeTitle.TabIndex = 0;
			this.storeTypeTitle.Text = "Choose the type of location where the file will be saved. This will affect how th" +
    "e selected file will be stored (locally or to remote store).";
			// 
			// localType
			// 
			this.localType.Checked = true;
			this.localType.Location = new System.Drawing.Point(24, 48);
			this.localType.Name = "localType";
			this.localType.Size = new System.Drawing.Size(264, 16);
			this.localType.TabIndex = 1;
			this.localType.TabStop = true;
			this.localType.Text = "&Local File System";
			this.localType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// remoteType
			// 
			this.remoteType.Location = new System.Drawing.Point(24, 64);
			this.remoteType.Name = "remoteType";
			this.remoteType.Size = new System.Drawing.Size(264, 16);
			this.remoteType.TabIndex = 2;
			this.remoteType.Text = "R&emote (Internet, Local Area Network and etc.)";
			this.remoteType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// pathHead
			// 
			this.pathHead.Location = new System.Drawing.Point(24, 144);
			this.pathHead.Name = "pathHead";
			this.pathHead.Size = new System.Drawing.Size(40, 16);
			this.pathHead.TabIndex = 4;
			this.pathHead.Text = "&Path:";
			// 
			// filePath
			// 
			this.filePath.Location = new System.Drawing.Point(64, 144);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(208, 20);
			this.filePath.TabIndex = 5;
			this.filePath.TextChanged += new System.EventHandler(this.FilePathChanged);
			// 
			// pathTitleHead
			// 
			this.pathTitleHead.Location = new System.Drawing.Point(16, 88);
			this.pathTitleHead.Name = "pathTitleHead";
			this.pathTitleHead.Size = new System.Drawing.Size(344, 56);
			this.pathTitleHead.TabIndex = 3;
			this.pathTitleHead.Text = "Type the absolute path (i.e. drive letter and then full path) or, if file is on t" +
    "he Internet, URL (i.e. protocol prefix, domain name and full path) to a file che" +
    "cked above. Or press the Browse button to open \"Open File\" dialog.";
			// 
			// optionsBox
			// 
			this.optionsBox.Controls.Add(this.rasterConversionModeHead);
			this.optionsBox.Controls.Add(this.rasterConversionModeBox);
			this.optionsBox.Controls.Add(this.groupBox1);
			this.optionsBox.Controls.Add(this.savingModesBox);
			this.optionsBox.Controls.Add(this.savingModeHead);
			this.optionsBox.Controls.Add(this.savingModeTitle);
			this.optionsBox.Location = new System.Drawing.Point(8, 280);
			this.optionsBox.Name = "optionsBox";
			this.optionsBox.Size = new System.Drawing.Size(368, 227);
			this.optionsBox.TabIndex = 1;
			this.optionsBox.TabStop = false;
			this.optionsBox.Text = "Options";
			// 
			// rasterConversionModeHead
			// 
			this.rasterConversionModeHead.Location = new System.Drawing.Point(24, 80);
			this.rasterConversionModeHead.Name = "rasterConversionModeHead";
			this.rasterConversionModeHead.Size = new System.Drawing.Size(127, 16);
			this.rasterConversionModeHead.TabIndex = 3;
			this.rasterConversionModeHead.Text = "Allow raster conversion:";
			// 
			// rasterConversionModeBox
			// 
			this.rasterConversionModeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.rasterConversionModeBox.ItemHeight = 13;
			this.rasterConversionModeBox.Location = new System.Drawing.Point(174, 78);
			this.rasterConversionModeBox.Name = "rasterConversionModeBox";
			this.rasterConversionModeBox.Size = new System.Drawing.Size(170, 21);
			this.rasterConversionModeBox.TabIndex = 4;
			this.rasterConversionModeBox.SelectedIndexChanged += new System.EventHandler(this.rasterConversionModeBox_SelectedIndexChanged);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.thmHeightBox);
			this.groupBox1.Controls.Add(this.thmWidthBox);
			this.groupBox1.Controls.Add(this.thmCompressedBox);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.thmEnableBox);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Location = new System.Drawing.Point(13, 110);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(340, 104);
			this.groupBox1.TabIndex = 5;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Thumbnail (if supported by image format)";
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// thmHeightBox
			// 
			this.thmHeightBox.Location = new System.Drawing.Point(180, 49);
			this.thmHeightBox.Name = "thmHeightBox";
			this.thmHeightBox.Size = new System.Drawing.Size(153, 20);
			this.thmHeightBox.TabIndex = 5;
			// 
			// thmWidthBox
			// 
			this.thmWidthBox.Location = new System.Drawing.Point(180, 21);
			this.thmWidthBox.Name = "thmWidthBox";
			this.thmWidthBox.Size = new System.Drawing.Size(153, 20);
			this.thmWidthBox.TabIndex = 4;
			// 
			// thmCompressedBox
			// 
			this.thmCompressedBox.Location = new System.Drawing.Point(93, 76);
			this.thmCompressedBox.Name = "thmCompressedBox";
			this.thmCompressedBox.Size = new System.Drawing.Size(234, 21);
			this.thmCompressedBox.TabIndex = 3;
			this.thmCompressedBox.Text = "Compressed";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(93, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(60, 21);
			this.label1.TabIndex = 1;
			this.label1.Text = "Width:";
			// 
			// thmEnableBox
			// 
			this.thmEnableBox.Location = new System.Drawing.Point(13, 21);
			this.thmEnableBox.Name = "thmEnableBox";
			this.thmEnableBox.Size = new System.Drawing.Size(74, 21);
			this.thmEnableBox.TabIndex = 0;
			this.thmEnableBox.Text = "Enable";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(93, 49);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(60, 20);
			this.label2.TabIndex = 1;
			this.label2.Text = "Height:";
			// 
			// savingModesBox
			// 
			this.savingModesBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.savingModesBox.ItemHeight = 13;
			this.savingModesBox.Location = new System.Drawing.Point(112, 48);
			this.savingModesBox.Name = "savingModesBox";
			this.savingModesBox.Size = new System.Drawing.Size(232, 21);
			this.savingModesBox.TabIndex = 2;
			// 
			// savingModeHead
			// 
			this.savingModeHead.Location = new System.Drawing.Point(24, 50);
			this.savingModeHead.Name = "savingModeHead";
			this.savingModeHead.Size = new System.Drawing.Size(88, 16);
			this.savingModeHead.TabIndex = 1;
			this.savingModeHead.Text = "Saving &mode:";
			// 
			// savingModeTitle
			// 
			this.savingModeTitle.Location = new System.Drawing.Point(16, 16);
			this.savingModeTitle.Name = "savingModeTitle";
			this.savingModeTitle.Size = new System.Drawing.Size(336, 32);
			this.savingModeTitle.TabIndex = 0;
			this.savingModeTitle.Text = "Select the way in which page should be saved. For multipage files this gives the" +
    " opportunity to add or replace a particular page.";
			// 
			// IGSavePageBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(383, 553);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.optionsBox);
			this.Controls.Add(this.locationBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGSavePageBox";
			this.ShowInTaskbar = false;
			this.Text = "Save Page";
			this.Load += new System.EventHandler(this.IGSavePageBox_Load);
			this.locationBox.ResumeLayout(false);
			this.locationBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).EndInit();
			this.optionsBox.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.thmHeightBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.thmWidthBox)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		// Event handlers
		private void FilePathChanged(object sender, System.EventArgs args)
		{
			// Path text is only set by Browse, a type switch or a conversion-mode change, so OK
			// stays off until a path exists.
			okay.Enabled = 0 < filePath.Text.Length;
		}
		private void BrowseForFile(object sender, System.EventArgs e)
		{
			if (localType.Checked)
			{
				if (DialogResult.OK == localFileBox.ShowDialog(this))
				{
					filePath.Text = localFileBox.File.Path;
					// The index is only meaningful against the list the box was built from. The
					// conversion handler replaces both together to keep them paired.
					savingFormat = formatsListLocal[localFileBox.FormatIndex].ID;
					// Keeps the text up to and including the last backslash: "C:\img\a.tif" gives
					// idx 6 and "C:\img\". A path with no backslash leaves initialDir as it was.
					int idx = filePath.Text.LastIndexOf('\\');
					if (-1 != idx)
						initialDir = filePath.Text.Substring(0, idx) + "\\";
				}
			}
			else if (DialogResult.OK == remoteFileBox.ShowDialog(this))
			{
				filePath.Text = remoteFileBox.File.Path;
				savingFormat = formatsListRemote[remoteFileBox.FormatIndex].ID;
			}
		}
		private void OnOkay(object sender, System.EventArgs args)
		{
			// An empty field leaves numberOfPage at its previous value, 0 on a fresh dialog.
			if (0 < pageNumber.Text.Length)
				numberOfPage = int.Parse(pageNumber.Text);
			savingMode = (ImGearSavingModes)savingModesBox.SelectedItem;
			saveOptions.Thumbnail.Enabled = thmEnableBox.Checked;
			// The conversion mode is stored whether or not the thumbnail is enabled.
			saveOptions.ConversionMode = (ImageGear.Formats.ImGearRasterConversionModes)rasterConversionModeBox.SelectedItem;
			// Size and compression are copied only when the thumbnail is enabled. Otherwise the
			// thumbnail keeps its earlier values.
			if (saveOptions.Thumbnail.Enabled)
			{
				saveOptions.Thumbnail.Width = (int)thmWidthBox.Value;
				saveOptions.Thumbnail.Height = (int)thmHeightBox.Value;
				saveOptions.Thumbnail.Compressed = thmCompressedBox.Checked;
			}
		}

		private void FileTypeChanged(object sender, System.EventArgs e)
		{
			// Both radio buttons raise this, one unchecking and one checking, and each time the
			// text shows the active box's path. An empty path disables OK through FilePathChanged.
			filePath.Text = File.Path;
		}

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		
		}

		private void IGSavePageBox_Load(object sender, System.EventArgs e)
		{
		
		}

		private void rasterConversionModeBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ImGearRasterConversionModes mode = (ImGearRasterConversionModes)rasterConversionModeBox.SelectedItem;
			// Lists depend on the chosen mode, so a format picked under the old mode no longer
			// counts.
			formatsListLocal = IGSavingFormat.GetAvailable(pageToSave, true, mode);
			formatsListRemote = IGSavingFormat.GetAvailable(pageToSave, false, mode);
			// Clearing the path disables OK, and savingFormat drops to 0 until Browse picks a
			// format from the new lists.
			filePath.Text = "";
			savingFormat = 0;
			// The new boxes start with fresh File objects, so paths typed earlier are gone.
			localFileBox = new IGLocalFileBox(formatsListLocal);
			remoteFileBox = new IGRemoteFileBox(formatsListRemote);
		}
	}
}

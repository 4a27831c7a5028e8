/*
 * Dialog that lets the user pick a local or remote file, a zero-based page index and optional load
 * settings, then exposes them through File, PageNumber and Options. Browse hands off to one of two
 * file boxes built in the constructor, and the Local or Remote radio button decides which box is
 * used and which box File reads from. The page index and option values are copied into fields only
 * when Ok is clicked, so callers should read them after the dialog returns OK.
 */
using System;
using System.IO;
using System.Windows.Forms;

using ImageGear.Formats;

namespace ImageGear.Windows.Forms
{
    internal class IGLoadPageBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button browse;
		private System.Windows.Forms.GroupBox optionsBox;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label formatHead;
		private System.Windows.Forms.ComboBox formatsBox;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button okay;
		private System.Windows.Forms.Label storeTypeTitle;
		private System.Windows.Forms.RadioButton localType;
		private System.Windows.Forms.RadioButton remoteType;
		private System.Windows.Forms.CheckBox loadThumbnail;
		private System.Windows.Forms.Label fileHead;
		private System.Windows.Forms.GroupBox generalBox;
		private System.Windows.Forms.Label fileTitle;
		private System.Windows.Forms.Label pageNumberTitle;
		private System.Windows.Forms.NumericUpDown pageNumber;
		private System.Windows.Forms.Label pageNumberHead;
		private System.Windows.Forms.CheckBox enableOptions;
		private System.ComponentModel.Container components;

		private IGLocalFileBox localFileBox = null;
		private IGRemoteFileBox remoteFileBox = null;

		/// <summary>
		/// Stays 0 until OnOkay runs, and PageNumber returns this stored copy rather than the
		/// spinner's live value.
		/// </summary>
		public int numberOfPage = 0;
		/// <summary>
		/// One instance per dialog, filled in by OnOkay; Options hands it out only while the
		/// options check box is ticked.
		/// </summary>
		private ImGearLoadOptions options = new ImGearLoadOptions();

		public IGLoadPageBox()
		{
			InitializeComponent();

			pageNumber.Maximum = decimal.MaxValue;

			IGControlHelper.FillWithEnumValues( formatsBox, typeof( ImGearFormats ) );

			IGLoadingFormat[]	availableFormats = IGLoadingFormat.GetAvailable();

			localFileBox = new IGLocalFileBox( availableFormats );
			remoteFileBox = new IGRemoteFileBox( availableFormats );
			localFileBox.Title = remoteFileBox.Title = this.Text;
			// initialDir is static, so a new dialog starts browsing in the folder of the last
			// local file picked in any earlier instance.
			localFileBox.InitialDirectory = initialDir;
		}

		public ImGearFile File
		{
			get
			{
				// Follows the radio button at the moment of the call, so switching the store type
				// switches which file box's File is returned.
				if (localType.Checked)
					return localFileBox.File;
				else
					return remoteFileBox.File;
			}
		}

		public int PageNumber
		{
			get
			{
				return numberOfPage;
			}
		}

		public ImGearLoadOptions Options
		{
			get
			{
				// Returns null when the user did not enable loading options, even though the
				// format and thumbnail values may have been set.
				return ( enableOptions.Checked ) ? options : null;
			}
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.fileHead = new System.Windows.Forms.Label();
			this.filePath = new System.Windows.Forms.TextBox();
			this.browse = new System.Windows.Forms.Button();
			this.generalBox = new System.Windows.Forms.GroupBox();
			this.pageNumberHead = new System.Windows.Forms.Label();
			this.storeTypeTitle = new System.Windows.Forms.Label();
			this.localType = new System.Windows.Forms.RadioButton();
			this.remoteType = new System.Windows.Forms.RadioButton();
			this.fileTitle = new System.Windows.Forms.Label();
			this.pageNumberTitle = new System.Windows.Forms.Label();
			this.pageNumber = new System.Windows.Forms.NumericUpDown();
			this.optionsBox = new System.Windows.Forms.GroupBox();
			this.loadThumbnail = new System.Windows.Forms.CheckBox();
			this.formatsBox = new System.Windows.Forms.ComboBox();
			this.formatHead = new System.Windows.Forms.Label();
			this.cancel = new System.Windows.Forms.Button();
			this.okay = new System.Windows.Forms.Button();
			this.enableOptions = new System.Windows.Forms.CheckBox();
			this.generalBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).BeginInit();
			this.optionsBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// fileHead
			// 
			this.fileHead.Location = new System.Drawing.Point(24, 144);
			this.fileHead.Name = "fileHead";
			this.fileHead.Size = new System.Drawing.Size(40, 16);
			this.fileHead.TabIndex = 4;
			this.fileHead.Text = "&File:";
			// 
			// filePath
			// 
			this.filePath.Location = new System.Drawing.Point(64, 144);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(208, 20);
			this.filePath.TabIndex = 5;
			this.filePath.Text = "";
			this.filePath.TextChanged += new System.EventHandler(this.FilePathChanged);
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
			// generalBox
			// 
			this.generalBox.Controls.Add(this.pageNumberHead);
			this.generalBox.Controls.Add(this.storeTypeTitle);
			this.generalBox.Controls.Add(this.localType);
			this.generalBox.Controls.Add(this.remoteType);
			this.generalBox.Controls.Add(this.fileTitle);
			this.generalBox.Controls.Add(this.fileHead);
			this.generalBox.Controls.Add(this.filePath);
			this.generalBox.Controls.Add(this.browse);
			this.generalBox.Controls.Add(this.pageNumberTitle);
			this.generalBox.Controls.Add(this.pageNumber);
			this.generalBox.Location = new System.Drawing.Point(8, 8);
			this.generalBox.Name = "generalBox";
			this.generalBox.Size = new System.Drawing.Size(368, 264);
			this.generalBox.TabIndex = 0;
			this.generalBox.TabStop = false;
			this.generalBox.Text = "General";
			// 
			// pageNumberHead
			// 
			this.pageNumberHead.Location = new System.Drawing.Point(24, 224);
			this.pageNumberHead.Name = "pageNumberHead";
			this.pageNumberHead.Size = new System.Drawing.Size(256, 16);
			this.pageNumberHead.TabIndex = 8;
			this.pageNumberHead.Text = "Zero-based &number (index) of page to be loaded:";
			// 
			// storeTypeTitle
			// 
			this.storeTypeTitle.Location = new System.Drawing.Point(16, 16);
			this.storeTypeTitle.Name = "storeTypeTitle";
			this.storeTypeTitle.Size = new System.Drawing.Size(344, 32);
			this.storeTypeTitle.TabIndex = 0;
			this.storeTypeTitle.Text = "Choose type of location where selected file resides. This will affect how the sel" +
				"ected file will be loaded (locally or from remote store).";
			// 
			// localType
			// 
			this.localType.Checked = true;
			this.localType.Location = new System.Drawing.Point(24, 48);
			this.localType.Name = "localType";
			this.localType.Size = new System.Drawing.Size(264, 16);
			this.localType.TabIndex = 1;
			this.localType.TabStop = true;
			this.localType.Text = "&Local file system";
			this.localType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// remoteType
			// 
			this.remoteType.Location = new System.Drawing.Point(24, 64);
			this.remoteType.Name = "remoteType";
			this.remoteType.Size = new System.Drawing.Size(264, 16);
			this.remoteType.TabIndex = 2;
			this.remoteType.Text = "R&emote (Internet, Network and etc.)";
			this.remoteType.CheckedChanged += new System.EventHandler(this.FileTypeChanged);
			// 
			// fileTitle
			// 
			this.fileTitle.Location = new System.Drawing.Point(16, 88);
			this.fileTitle.Name = "fileTitle";
			this.fileTitle.Size = new System.Drawing.Size(344, 56);
			this.fileTitle.TabIndex = 3;
			this.fileTitle.Text = "Click Browse button to select file. Depending on the type of selected store, you" +
				" will be prompted to select local file using standard file dialog or to type loc" +
				"ation of remote resource with ability to specify access options.";
			// 
			// pageNumberTitle
			// 
			this.pageNumberTitle.Location = new System.Drawing.Point(16, 176);
			this.pageNumberTitle.Name = "pageNumberTitle";
			this.pageNumberTitle.Size = new System.Drawing.Size(344, 48);
			this.pageNumberTitle.TabIndex = 7;
			this.pageNumberTitle.Text = "Select number of page to be loaded. This allows access to single (particular) page" +
				" for multiframe images without loading entire image data. Leave it as is in othe" +
				"r cases.";
			// 
			// pageNumber
			// 
			this.pageNumber.Location = new System.Drawing.Point(280, 224);
			this.pageNumber.Name = "pageNumber";
			this.pageNumber.Size = new System.Drawing.Size(64, 20);
			this.pageNumber.TabIndex = 9;
			// 
			// optionsBox
			// 
			this.optionsBox.Controls.Add(this.loadThumbnail);
			this.optionsBox.Controls.Add(this.formatsBox);
			this.optionsBox.Controls.Add(this.formatHead);
			this.optionsBox.Enabled = false;
			this.optionsBox.Location = new System.Drawing.Point(8, 280);
			this.optionsBox.Name = "optionsBox";
			this.optionsBox.Size = new System.Drawing.Size(368, 88);
			this.optionsBox.TabIndex = 2;
			this.optionsBox.TabStop = false;
			this.optionsBox.Text = "    _";
			// 
			// loadThumbnail
			// 
			this.loadThumbnail.Location = new System.Drawing.Point(16, 56);
			this.loadThumbnail.Name = "loadThumbnail";
			this.loadThumbnail.Size = new System.Drawing.Size(336, 16);
			this.loadThumbnail.TabIndex = 2;
			this.loadThumbnail.Text = "Load th&umbnail instead of image (if exists).";
			// 
			// formatsBox
			// 
			this.formatsBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.formatsBox.Location = new System.Drawing.Point(192, 24);
			this.formatsBox.Name = "formatsBox";
			this.formatsBox.Size = new System.Drawing.Size(160, 21);
			this.formatsBox.TabIndex = 1;
			// 
			// formatHead
			// 
			this.formatHead.Location = new System.Drawing.Point(16, 24);
			this.formatHead.Name = "formatHead";
			this.formatHead.Size = new System.Drawing.Size(176, 16);
			this.formatHead.TabIndex = 0;
			this.formatHead.Text = "Force to use following file &format:";
			// 
			// cancel
			// 
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.Location = new System.Drawing.Point(300, 380);
			this.cancel.Name = "cancel";
			this.cancel.TabIndex = 5;
			this.cancel.Text = "Cancel";
			// 
			// okay
			// 
			this.okay.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okay.Enabled = false;
			this.okay.Location = new System.Drawing.Point(212, 380);
			this.okay.Name = "okay";
			this.okay.TabIndex = 4;
			this.okay.Text = "Ok";
			this.okay.Click += new System.EventHandler(this.OnOkay);
			// 
			// enableOptions
			// 
			this.enableOptions.Location = new System.Drawing.Point(24, 276);
			this.enableOptions.Name = "enableOptions";
			this.enableOptions.Size = new System.Drawing.Size(136, 20);
			this.enableOptions.TabIndex = 1;
			this.enableOptions.Text = "Use loading &options";
			this.enableOptions.CheckedChanged += new System.EventHandler(this.EnableAdvancedOptions);
			// 
			// IGLoadPageBox
			// 
			this.AcceptButton = this.okay;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(386, 415);
			this.Controls.Add(this.enableOptions);
			this.Controls.Add(this.okay);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.optionsBox);
			this.Controls.Add(this.generalBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGLoadPageBox";
			this.ShowInTaskbar = false;
			this.Text = "Load Page";
			this.generalBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pageNumber)).EndInit();
			this.optionsBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs in the Click handler before the form closes with DialogResult.OK, so the public
		/// properties are ready by the time ShowDialog returns.
		/// </summary>
		private void OnOkay( object sender, EventArgs args )
		{
			numberOfPage = (0 < pageNumber.Text.Length) ? int.Parse( pageNumber.Text ) : 0;

			options.Format = (ImGearFormats) formatsBox.SelectedItem;
			options.ThumbnailLoading = loadThumbnail.Checked;
		}

		private void FilePathChanged(object sender, EventArgs args)
		{
			// The path box is read-only, so Ok becomes available only once Browse or a store-type
			// switch puts a non-empty path there.
			okay.Enabled = 0 < filePath.Text.Length;
		}

		private static string initialDir = "";

		private void BrowseForFile(object sender, EventArgs args)
		{
			if (localType.Checked)
			{
				if (DialogResult.OK == localFileBox.ShowDialog( this ) )
				{
					filePath.Text = localFileBox.File.Path;
					// Keeps everything up to and including the last backslash, so "C:\img\a.tif"
					// gives initialDir "C:\img\".
					int slash = filePath.Text.LastIndexOf('\\');
					if (-1 != slash) 
					{
						initialDir = filePath.Text.Substring(0, slash) + "\\"; 
					}
				}
			}
			else
			{
				if (DialogResult.OK == remoteFileBox.ShowDialog( this ) )
				{
					filePath.Text = remoteFileBox.File.Path;
				}
			}
		}

		private void EnableAdvancedOptions( object sender, EventArgs e )
		{
			optionsBox.Enabled = enableOptions.Checked;
		}

		private void FileTypeChanged(object sender, EventArgs e)
		{
			// Shows the path already held by the newly selected box, which refreshes Ok's enabled
			// state through FilePathChanged.
			filePath.Text = File.Path;
		}
	}
}

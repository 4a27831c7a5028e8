/*
 * Builds a read-only dialog that describes one image file and lets the user pick a page to
 * inspect. The constructor checks and opens the file, then fills in the file-level facts: size,
 * detected format and page count. It also fills the page list with indexes. Selecting the first
 * index fires UpdatePageInfo, which reopens the file, loads that page and fills the page group,
 * including a preview thumbnail. GetColorProfileDescription reads raw profile bytes to find a
 * readable name. currPageNumber is the state the handler shares across calls, so reselecting the
 * shown page does nothing.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using ImageGear.Formats;
	using ImageGear.Core;

	internal class IGFileInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;

		private System.Windows.Forms.ComboBox pageNumbers;
		private System.Windows.Forms.TextBox filePath;
		private System.Windows.Forms.Label filePathHead;
		private System.Windows.Forms.Label fileFormatHead;
		private System.Windows.Forms.TextBox fileFormat;
		private System.Windows.Forms.Label pageCountHead;
		private System.Windows.Forms.TextBox pageCount;
		private System.Windows.Forms.TextBox fileSize;
		private System.Windows.Forms.Label fileSizeHead;
		private System.Windows.Forms.GroupBox pageBox;
		private System.Windows.Forms.Label pageSizeHead;
		private System.Windows.Forms.Label pageBitDepthHead;
		private System.Windows.Forms.Label pageResolutionHead;
		private System.Windows.Forms.TextBox pageBitDepth;
		private System.Windows.Forms.TextBox pageSize;
		private System.Windows.Forms.TextBox pageResolution;
		private System.Windows.Forms.PictureBox pagePreviewBox;
		private System.Windows.Forms.TextBox pageColorSpace;
		private System.Windows.Forms.Label pageSpaceHead;
		private System.Windows.Forms.TextBox pageChannelDepths;
		private System.Windows.Forms.Label pageChannelDepthsHead;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Starts at -1 so the first selection, page 0, always loads. It is set only after a page
		/// loads fully, so a page that failed can be tried again by selecting it again.
		/// </summary>
		private int currPageNumber = -1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox pageCompression;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox pageResolutionCount;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox pageColorProfile;

		public IGFileInfoBox(string filePath)
		{
			InitializeComponent();
			// This check runs outside the try block, so a missing file throws out of the
			// constructor instead of showing "Unknown".
			if (File.Exists(filePath) == false)
				ImGearException.ThrowError(ImGearErrorCodes.FILE_NOT_FOUND, "Path '"+filePath+"' doesn't exists.");
			this.filePath.Text = filePath;
			try
			{
				// One stream serves both format detection and page counting. It is closed before
				// SelectedIndex is set below, so UpdatePageInfo opens its own stream.
				using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					// Bytes are divided by 1024 and shown with one decimal; for example, 2560
					// bytes gives "2.5 Kb".
					fileSize.Text = string.Format("{0:F1} Kb", fs.Length / 1024.0);
					IImGearFormat fileFormat = ImGearFileFormats.Detect(fs);
					if (fileFormat.FormatId == ImGearFormats.UNKNOWN)
						ImGearException.ThrowError(ImGearErrorCodes.FILE_FORMAT_NOT_SUPPORTED, "Failed to detect file format.");
					this.fileFormat.Text = fileFormat.FullName;
					// A count of zero or less shows "Unknown" and adds no items, so no page is
					// selected and the page group is never filled.
					int numPages = ImGearFileFormats.GetPageCount(fs, fileFormat.FormatId);
					if(numPages > 0)
						pageCount.Text = numPages.ToString();
					else
						pageCount.Text = "Unknown";
					// Items are the zero-based indexes 0 to numPages-1; UpdatePageInfo parses the
					// item text back into an int.
					for (int i = 0; i < numPages; i++)
						this.pageNumbers.Items.Add(i);
				}
				if (pageNumbers.Items.Count > 0)
					this.pageNumbers.SelectedIndex = 0;
			}
			catch
			{
				// Any failure lands here, including the undetected-format throw. The text already
				// set for path and size is kept; format becomes "Unknown" and the page group is
				// disabled.
				this.fileFormat.Text = "Unknown";
				this.pageBox.Enabled = false;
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

		/// <summary>
		/// Lays out the controls and wires the page list's SelectedIndexChanged to UpdatePageInfo.
		/// It makes close the CancelButton, so Esc also dismisses the dialog.
		/// </summary>
		private void InitializeComponent() {
			this.close = new System.Windows.Forms.Button();
			this.pageNumbers = new System.Windows.Forms.ComboBox();
			this.filePath = new System.Windows.Forms.TextBox();
			this.filePathHead = new System.Windows.Forms.Label();
			this.fileFormatHead = new System.Windows.Forms.Label();
			this.fileFormat = new System.Windows.Forms.TextBox();
			this.pageCountHead = new System.Windows.Forms.Label();
			this.pageCount = new System.Windows.Forms.TextBox();
			this.fileSize = new System.Windows.Forms.TextBox();
			this.fileSizeHead = new System.Windows.Forms.Label();
			this.pageBox = new System.Windows.Forms.GroupBox();
			this.pageSizeHead = new System.Windows.Forms.Label();
			this.pageBitDepthHead = new System.Windows.Forms.Label();
			this.pageResolutionHead = new System.Windows.Forms.Label();
			this.pageBitDepth = new System.Windows.Forms.TextBox();
			this.pageSize = new System.Windows.Forms.TextBox();
			this.pageResolution = new System.Windows.Forms.TextBox();
			this.pagePreviewBox = new System.Windows.Forms.PictureBox();
			this.pageColorSpace = new System.Windows.Forms.TextBox();
			this.pageSpaceHead = new System.Windows.Forms.Label();
			this.pageChannelDepths = new System.Windows.Forms.TextBox();
			this.pageChannelDepthsHead = new System.Windows.Forms.Label();
			this.pageCompression = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pageColorProfile = new System.Windows.Forms.TextBox();
			this.pageResolutionCount = new System.Windows.Forms.TextBox();
			this.pageBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pagePreviewBox)).BeginInit();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(445, 356);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(90, 27);
			this.close.TabIndex = 0;
			this.close.Text = " Close";
			// 
			// pageNumbers
			// 
			this.pageNumbers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageNumbers.Location = new System.Drawing.Point(55, 106);
			this.pageNumbers.Name = "pageNumbers";
			this.pageNumbers.Size = new System.Drawing.Size(67, 24);
			this.pageNumbers.TabIndex = 9;
			this.pageNumbers.SelectedIndexChanged += new System.EventHandler(this.UpdatePageInfo);
			// 
			// filePath
			// 
			this.filePath.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.filePath.Location = new System.Drawing.Point(87, 18);
			this.filePath.Name = "filePath";
			this.filePath.ReadOnly = true;
			this.filePath.Size = new System.Drawing.Size(442, 15);
			this.filePath.TabIndex = 2;
			this.filePath.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// filePathHead
			// 
			this.filePathHead.Location = new System.Drawing.Point(19, 18);
			this.filePathHead.Name = "filePathHead";
			this.filePathHead.Size = new System.Drawing.Size(48, 19);
			this.filePathHead.TabIndex = 1;
			this.filePathHead.Text = "Path:";
			// 
			// fileFormatHead
			// 
			this.fileFormatHead.Location = new System.Drawing.Point(19, 55);
			this.fileFormatHead.Name = "fileFormatHead";
			this.fileFormatHead.Size = new System.Drawing.Size(58, 19);
			this.fileFormatHead.TabIndex = 5;
			this.fileFormatHead.Text = "Format:";
			// 
			// fileFormat
			// 
			this.fileFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileFormat.Location = new System.Drawing.Point(97, 55);
			this.fileFormat.Name = "fileFormat";
			this.fileFormat.ReadOnly = true;
			this.fileFormat.Size = new System.Drawing.Size(432, 15);
			this.fileFormat.TabIndex = 6;
			this.fileFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageCountHead
			// 
			this.pageCountHead.Location = new System.Drawing.Point(19, 74);
			this.pageCountHead.Name = "pageCountHead";
			this.pageCountHead.Size = new System.Drawing.Size(87, 18);
			this.pageCountHead.TabIndex = 7;
			this.pageCountHead.Text = "Page Count:";
			// 
			// pageCount
			// 
			this.pageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCount.Location = new System.Drawing.Point(126, 74);
			this.pageCount.Name = "pageCount";
			this.pageCount.ReadOnly = true;
			this.pageCount.Size = new System.Drawing.Size(403, 15);
			this.pageCount.TabIndex = 8;
			this.pageCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSize
			// 
			this.fileSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.fileSize.Location = new System.Drawing.Point(87, 37);
			this.fileSize.Name = "fileSize";
			this.fileSize.ReadOnly = true;
			this.fileSize.Size = new System.Drawing.Size(442, 15);
			this.fileSize.TabIndex = 4;
			this.fileSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// fileSizeHead
			// 
			this.fileSizeHead.Location = new System.Drawing.Point(19, 37);
			this.fileSizeHead.Name = "fileSizeHead";
			this.fileSizeHead.Size = new System.Drawing.Size(48, 18);
			this.fileSizeHead.TabIndex = 3;
			this.fileSizeHead.Text = "Size:";
			// 
			// pageBox
			// 
			this.pageBox.Controls.Add(this.pageSizeHead);
			this.pageBox.Controls.Add(this.pageBitDepthHead);
			this.pageBox.Controls.Add(this.pageResolutionHead);
			this.pageBox.Controls.Add(this.pageBitDepth);
			this.pageBox.Controls.Add(this.pageSize);
			this.pageBox.Controls.Add(this.pageResolution);
			this.pageBox.Controls.Add(this.pagePreviewBox);
			this.pageBox.Controls.Add(this.pageColorSpace);
			this.pageBox.Controls.Add(this.pageSpaceHead);
			this.pageBox.Controls.Add(this.pageChannelDepths);
			this.pageBox.Controls.Add(this.pageChannelDepthsHead);
			this.pageBox.Controls.Add(this.pageCompression);
			this.pageBox.Controls.Add(this.label1);
			this.pageBox.Controls.Add(this.label2);
			this.pageBox.Controls.Add(this.label3);
			this.pageBox.Controls.Add(this.pageColorProfile);
			this.pageBox.Controls.Add(this.pageResolutionCount);
			this.pageBox.Location = new System.Drawing.Point(10, 111);
			this.pageBox.Name = "pageBox";
			this.pageBox.Size = new System.Drawing.Size(531, 239);
			this.pageBox.TabIndex = 10;
			this.pageBox.TabStop = false;
			this.pageBox.Text = "Page";
			// 
			// pageSizeHead
			// 
			this.pageSizeHead.Location = new System.Drawing.Point(269, 28);
			this.pageSizeHead.Name = "pageSizeHead";
			this.pageSizeHead.Size = new System.Drawing.Size(86, 18);
			this.pageSizeHead.TabIndex = 0;
			this.pageSizeHead.Text = "Dimensions:";
			// 
			// pageBitDepthHead
			// 
			this.pageBitDepthHead.Location = new System.Drawing.Point(269, 86);
			this.pageBitDepthHead.Name = "pageBitDepthHead";
			this.pageBitDepthHead.Size = new System.Drawing.Size(96, 19);
			this.pageBitDepthHead.TabIndex = 6;
			this.pageBitDepthHead.Text = "Bit Depth:";
			// 
			// pageResolutionHead
			// 
			this.pageResolutionHead.Location = new System.Drawing.Point(269, 106);
			this.pageResolutionHead.Name = "pageResolutionHead";
			this.pageResolutionHead.Size = new System.Drawing.Size(96, 18);
			this.pageResolutionHead.TabIndex = 8;
			this.pageResolutionHead.Text = "Resolution:";
			// 
			// pageBitDepth
			// 
			this.pageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageBitDepth.Location = new System.Drawing.Point(385, 85);
			this.pageBitDepth.Name = "pageBitDepth";
			this.pageBitDepth.ReadOnly = true;
			this.pageBitDepth.Size = new System.Drawing.Size(134, 15);
			this.pageBitDepth.TabIndex = 7;
			this.pageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSize
			// 
			this.pageSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageSize.Location = new System.Drawing.Point(375, 28);
			this.pageSize.Name = "pageSize";
			this.pageSize.ReadOnly = true;
			this.pageSize.Size = new System.Drawing.Size(144, 15);
			this.pageSize.TabIndex = 1;
			this.pageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolution
			// 
			this.pageResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolution.Location = new System.Drawing.Point(385, 104);
			this.pageResolution.Name = "pageResolution";
			this.pageResolution.ReadOnly = true;
			this.pageResolution.Size = new System.Drawing.Size(134, 15);
			this.pageResolution.TabIndex = 9;
			this.pageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pagePreviewBox
			// 
			this.pagePreviewBox.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreviewBox.Location = new System.Drawing.Point(19, 28);
			this.pagePreviewBox.Name = "pagePreviewBox";
			this.pagePreviewBox.Size = new System.Drawing.Size(240, 194);
			this.pagePreviewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pagePreviewBox.TabIndex = 2;
			this.pagePreviewBox.TabStop = false;
			// 
			// pageColorSpace
			// 
			this.pageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorSpace.Location = new System.Drawing.Point(375, 47);
			this.pageColorSpace.Name = "pageColorSpace";
			this.pageColorSpace.ReadOnly = true;
			this.pageColorSpace.Size = new System.Drawing.Size(144, 15);
			this.pageColorSpace.TabIndex = 3;
			this.pageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSpaceHead
			// 
			this.pageSpaceHead.Location = new System.Drawing.Point(269, 47);
			this.pageSpaceHead.Name = "pageSpaceHead";
			this.pageSpaceHead.Size = new System.Drawing.Size(86, 19);
			this.pageSpaceHead.TabIndex = 2;
			this.pageSpaceHead.Text = "ColorSpace:";
			// 
			// pageChannelDepths
			// 
			this.pageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageChannelDepths.Location = new System.Drawing.Point(394, 66);
			this.pageChannelDepths.Name = "pageChannelDepths";
			this.pageChannelDepths.ReadOnly = true;
			this.pageChannelDepths.Size = new System.Drawing.Size(125, 15);
			this.pageChannelDepths.TabIndex = 5;
			this.pageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageChannelDepthsHead
			// 
			this.pageChannelDepthsHead.Location = new System.Drawing.Point(269, 67);
			this.pageChannelDepthsHead.Name = "pageChannelDepthsHead";
			this.pageChannelDepthsHead.Size = new System.Drawing.Size(105, 18);
			this.pageChannelDepthsHead.TabIndex = 4;
			this.pageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// pageCompression
			// 
			this.pageCompression.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCompression.Location = new System.Drawing.Point(385, 123);
			this.pageCompression.Name = "pageCompression";
			this.pageCompression.ReadOnly = true;
			this.pageCompression.Size = new System.Drawing.Size(134, 15);
			this.pageCompression.TabIndex = 9;
			this.pageCompression.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(269, 125);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(96, 18);
			this.label1.TabIndex = 8;
			this.label1.Text = "Compression:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(269, 165);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(91, 18);
			this.label2.TabIndex = 8;
			this.label2.Text = "Color profile:";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(269, 144);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(187, 18);
			this.label3.TabIndex = 8;
			this.label3.Text = "Number of resolution levels:";
			// 
			// pageColorProfile
			// 
			this.pageColorProfile.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorProfile.Location = new System.Drawing.Point(366, 165);
			this.pageColorProfile.Name = "pageColorProfile";
			this.pageColorProfile.ReadOnly = true;
			this.pageColorProfile.Size = new System.Drawing.Size(153, 15);
			this.pageColorProfile.TabIndex = 9;
			this.pageColorProfile.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolutionCount
			// 
			this.pageResolutionCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolutionCount.Location = new System.Drawing.Point(479, 144);
			this.pageResolutionCount.Name = "pageResolutionCount";
			this.pageResolutionCount.ReadOnly = true;
			this.pageResolutionCount.Size = new System.Drawing.Size(40, 15);
			this.pageResolutionCount.TabIndex = 9;
			this.pageResolutionCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// IGFileInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(553, 395);
			this.Controls.Add(this.pageNumbers);
			this.Controls.Add(this.filePath);
			this.Controls.Add(this.fileFormat);
			this.Controls.Add(this.pageCount);
			this.Controls.Add(this.fileSize);
			this.Controls.Add(this.filePathHead);
			this.Controls.Add(this.fileFormatHead);
			this.Controls.Add(this.pageCountHead);
			this.Controls.Add(this.fileSizeHead);
			this.Controls.Add(this.pageBox);
			this.Controls.Add(this.close);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGFileInfoBox";
			this.ShowInTaskbar = false;
			this.Text = "File Information";
			this.Load += new System.EventHandler(this.IGFileInfoBox_Load);
			this.pageBox.ResumeLayout(false);
			this.pageBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pagePreviewBox)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		/// <summary>
		/// Turns a resolution unit into a short suffix for the resolution field; any value not
		/// listed gives "Unknown".
		/// </summary>
		private static string GetUnitsName(ImGearResolutionUnits units)
		{
			switch(units)
			{
				case ImGearResolutionUnits.NONE:
					return "None";
				case ImGearResolutionUnits.METERS:
					return "PPM";
				case ImGearResolutionUnits.DPI:
					return "DPI";
				case ImGearResolutionUnits.CENTIMETERS:
					return "PPCm";
				case ImGearResolutionUnits.TEN_INCHES:
					return "DP10I";
				case ImGearResolutionUnits.TEN_CENTIMETERS:
					return "PP10Cm";
			}
			return "Unknown";
		}
		private void UpdatePageInfo(object sender, System.EventArgs e)
		{
			int pageNumber = int.Parse(this.pageNumbers.SelectedItem.ToString());
			// Only a change of page reloads the file and rebuilds the thumbnail.
			if (currPageNumber != pageNumber)
			{
				string path = filePath.Text;
				try
				{
					pageBox.Enabled = true;
					using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						ImGearPage page =  ImGearFileFormats.LoadPageFromStream(fs, pageNumber);
						ImGearDIB dib = page.DIB;
						this.pageSize.Text = dib.Width + "x" + dib.Height + " pixels";
						this.pageBitDepth.Text = dib.BitDepth.ToString();
						// Masking with ColorMask leaves the base colour space, and flags are then
						// added as suffixes, as in "RGB+Alpha".
						this.pageColorSpace.Text = ((dib.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)).ToString();
						if (dib.ColorSpace.ContainsAlpha)
							this.pageColorSpace.Text += "+Alpha";
						if (dib.ColorSpace.ContainsExtra)
							this.pageColorSpace.Text += "+Extra";
						this.pageChannelDepths.Text = IGConverter.ArrayToString(dib.ChannelDepths);
						IImGearResolution resolution = dib.ImageResolution;
						// Each axis is stored as a fraction; for example, 300/1 shows as "300.00".
						double xRes = (double)resolution.XNumerator / (double)resolution.XDenominator;
						double yRes = (double)resolution.YNumerator / (double)resolution.YDenominator;
						this.pageResolution.Text = xRes.ToString("0.00") + "x" + yRes.ToString("0.00") + " " + GetUnitsName(resolution.Units);
						// A null compression and None both show as "Unknown".
						this.pageCompression.Text = (page.Metadata.Common.Compression == null || page.Metadata.Common.Compression == ImGearCompressions.None) ? "Unknown" : page.Metadata.Common.Compression.ToString();
            // A null layer count shows as "N/A"; a missing profile shows as "None".
            this.pageResolutionCount.Text = (page.Metadata.Common.ResolutionLayersCount == null) ? "N/A" : page.Metadata.Common.ResolutionLayersCount.ToString();
            byte[] colorProfileData = page.Metadata.Common.ColorProfile;
            if (colorProfileData == null)
              this.pageColorProfile.Text = "None";
            else
              this.pageColorProfile.Text = GetColorProfileDescription(colorProfileData);

						Graphics g = CreateGraphics();
						// Each dimension is weighted by a resolution value, with 1 used when that
						// value is not positive. Both are then scaled by the smaller box-to-image
						// ratio so the thumbnail fits while keeping its proportions. For example,
						// 480x388 at weight 1 in a 240x194 box gives a scale of 0.5 and a size of
						// 240x194.
						double width = page.DIB.Width * (yRes>0?yRes:1);
						double height = page.DIB.Height * (xRes>0?xRes:1);
						double scale = Math.Min(pagePreviewBox.Width/width, pagePreviewBox.Height/height);
						width *= scale;
						// Very thin images are clamped to at least one pixel on each side.
						if (width < 1.0)
							width = 1.0;
						height *= scale;
						if (height < 1.0)
							height = 1.0;
						// The box colour is set first because it is also passed as the thumbnail's
						// background.
						pagePreviewBox.BackColor = Color.Gray;
						pagePreviewBox.Image = IGThumbnail.Create(page, (int)width, (int)height, pagePreviewBox.BackColor,
							(int)g.DpiX, (int)g.DpiY);
						g.Dispose();
						currPageNumber = pageNumber;
					}
				}
				catch
				{
					// Only five fields are reset here; the compression, resolution-level and
					// colour profile fields keep the text from the last page that loaded.
					pagePreviewBox.Image = null;
					this.pageSize.Text = this.pageBitDepth.Text = this.pageChannelDepths.Text = this.pageColorSpace.Text =
						this.pageResolution.Text = "Failed to retrieve";
				}
			}
		}
    /// <summary>
    /// Reads big-endian ICC profile bytes. The header starts with the profile size and has the
    /// device class at offset 12. After the 128-byte header comes a tag table of 12-byte entries.
    /// The method returns the text of the 'desc' tag or an error string.
    /// </summary>
    internal string GetColorProfileDescription(byte[] ProfileData) {
      uint nOffset = 0;
      uint headerSize = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
      nOffset += 4;
      // The size declared in the first four bytes must fit inside the buffer.
      if (ProfileData.Length < headerSize)
        return "Error reading profile.";

      // These two skips move past the next eight bytes to reach the device class at offset 12.
      nOffset += 4;
      nOffset += 4;

      // These are the seven accepted device class signatures, each packed as a four-character
      // big-endian code.
      uint[] validProfileClassType = {
        's'<<24 | 'c'<<16 | 'n'<<8 | 'r',
        'm'<<24 | 'n'<<16 | 't'<<8 | 'r',
        'p'<<24 | 'r'<<16 | 't'<<8 | 'r',
        'l'<<24 | 'i'<<16 | 'n'<<8 | 'k',
        's'<<24 | 'p'<<16 | 'a'<<8 | 'c',
        'a'<<24 | 'b'<<16 | 's'<<8 | 't',
        'n'<<24 | 'm'<<16 | 'c'<<8 | 'l'
      };
      const uint kProfileDescriptionTag	= 'd'<<24 | 'e'<<16 | 's'<<8 | 'c';
      const uint kMultiLocalizedUnicodeType = 'm'<<24 | 'l'<<16 | 'u'<<8 | 'c';

      bool bIsValid = false;
      uint profileClassType = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
      nOffset += 4;
      foreach(uint t in validProfileClassType) {
        if (profileClassType ==  t)
          bIsValid = true;
      }
      if (bIsValid == false)
        return "Error reading profile.";

      // The tag count sits right after the fixed 128-byte header.
      nOffset = 128;

      uint nTagsCount = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
      nOffset += 4;

      uint profileTagsCount = 0;
      uint profileDescriptionSize = 0;
      uint profileDescriptionOffset = 0;
      bool isDescriptionFound = false;

      // Each entry holds a signature, a data offset and a data size. The loop stops at the first
      // 'desc' signature.
      for(int i = 0; i < nTagsCount; i++) {
        profileTagsCount =  IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
        nOffset += 4;
        profileDescriptionOffset = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
        nOffset += 4;
        profileDescriptionSize = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
        nOffset += 4;
        if (profileTagsCount == kProfileDescriptionTag) {
          isDescriptionFound = true;
          break;
        }
      }
      if (isDescriptionFound == false)
        return "Error reading profile.";
      nOffset = profileDescriptionOffset;
      // The tag data must end before the end of the buffer.
      if ((nOffset + profileDescriptionSize) >= ProfileData.Length)
        return "Error reading profile.";

      uint nameType;
      string description = null;
      nameType = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
      nOffset += 4;
      // A 'desc' type has four reserved bytes and then an ASCII length followed by the text. A
      // 'mluc' type gets its own message, and any other type leaves description null.
      switch(nameType) {
        case kProfileDescriptionTag: {
          nOffset += 4;
          uint descriptionSize = IGConverter.ToUInt32(ProfileData, (int)nOffset, IGByteOrder.BigEndian);
          nOffset += 4;
          // Decodes the text with the system's default ANSI code page.
          description = System.Text.Encoding.Default.GetString(ProfileData, (int)nOffset, (int)descriptionSize);
          break;
        }
        case kMultiLocalizedUnicodeType: {
          return "Error: unsupported tag in profile header.";
        }
      }
      if (description == null)
        return "Error reading profile.";
      return description;
    }

		private void IGFileInfoBox_Load(object sender, System.EventArgs e)
		{
		}
	}
}

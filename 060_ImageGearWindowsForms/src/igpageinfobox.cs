/*
 * Shows a read-only dialog describing one loaded page: its pixel size, bit depth, color space,
 * channel depths, signedness and resolution, plus a gray-backed thumbnail that fits the preview
 * box. The constructor first builds the controls with InitializeComponent, then reads every value
 * from page.DIB once; nothing is refreshed afterwards. The Close button is the form's cancel
 * button, so Esc also dismisses the dialog.
 */
namespace ImageGear.Windows.Forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using ImageGear.Core;
	using ImageGear.Formats;
	
	/// <summary>
	/// This class represents the dialog that shows the information about the page.
	/// </summary>
	internal class IGPageInfoBox : Form
	{
		/// <summary>
		/// Creates page information dialog.
		/// </summary>
		/// <param name="page">The page that will be displayed in the dialog.</param>
		public IGPageInfoBox(ImGearPage page)
		{
			// Required by Windows Forms.
			InitializeComponent();

			// Get page image.
			ImGearDIB pageDIB = page.DIB;
			
			// Fill image information.
			this.imageWidth.Text = pageDIB.Width.ToString();
			this.imageHeight.Text = pageDIB.Height.ToString();
			imageBitDepth.Text = pageDIB.BitDepth.ToString();

			// Only the bits kept by ColorMask are printed as a number; whether alpha or extra
			// channels are present is shown by the suffixes appended below.
			imageColorSpace.Text = (pageDIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask).ToString();
			if (pageDIB.ColorSpace.ContainsAlpha)
				imageColorSpace.Text += "+Alpha";
			if (pageDIB.ColorSpace.ContainsExtra)
				imageColorSpace.Text += "+Extra";

			imageChannelDepths.Text = IGConverter.ArrayToString(pageDIB.ChannelDepths);
			pixelsSigned.Text = (pageDIB.Signed) ? "Signed" : "Unsigned";

			// Fill image resolution.
			IImGearResolution pageResolution = pageDIB.ImageResolution;
			
			resolutionUnits.Text = GetUnitsName(pageResolution.Units);
			// Resolution is stored as a fraction, for example 300/1 shows as "300.00"; because the
			// division is done in double, a zero denominator gives Infinity or NaN instead of
			// throwing.
			double xResValue = (double) pageResolution.XNumerator / (double) pageResolution.XDenominator;
			double yResValue = (double) pageResolution.YNumerator / (double) pageResolution.YDenominator;
			hResolution.Text = xResValue.ToString("0.00");
			vResolution.Text = yResValue.ToString("0.00");

			// Create thumbnail.
			Graphics graphics = CreateGraphics();
			// Nonpositive or NaN resolutions fall back to 1.0, since NaN fails the > 0 test.
			// Example with both falling back: a 1000x500 page in the 208x278 box gives factor
			// min(0.208, 0.556) = 0.208, so the thumbnail is 208x104.
			double imageWidth = page.DIB.Width * ((yResValue > 0) ? yResValue : 1.0);
			double imageHeight = page.DIB.Height * ((xResValue > 0) ? xResValue : 1.0);
			double resizeFactor = Math.Min(previewBox.Width / imageWidth, previewBox.Height / imageHeight);
			imageWidth *= resizeFactor;
			// Clamping to one pixel keeps a very thin page from producing a zero-sized thumbnail
			// after the int cast.
			if (imageWidth < 1.0)
				imageWidth = 1.0;
			imageHeight *= resizeFactor;
			if (imageHeight < 1.0)
				imageHeight = 1.0;
			
			// Pages with a zero width or height get no thumbnail, and the box keeps its designer
			// background color.
			if (page.DIB.Width > 0 && page.DIB.Height > 0)
			{
				previewBox.BackColor = Color.Gray;
				// The screen DPI from the form's Graphics is passed along so the thumbnail is
				// rendered for this display.
				previewBox.Image = IGThumbnail.Create(
					page, (int) imageWidth, (int) imageHeight, 
					previewBox.BackColor, 
					(int) graphics.DpiX, (int) graphics.DpiY);
			}
			
			graphics.Dispose();
		}
		
		/// <summary>
		/// Returns the display name of the specified resolution units.
		/// </summary>
		/// <param name="units">Resolution units.</param>
		/// <returns>The display name of the resolution units.</returns>
		private static string GetUnitsName(ImGearResolutionUnits units)
		{
			// Any value that is not listed here falls through to "Unknown".
			switch (units)
			{
				case ImGearResolutionUnits.NO_ABS:
					return "No Absolute Units";
				case ImGearResolutionUnits.METER:
					return "Pixels Per Meter";
				case ImGearResolutionUnits.INCH:
					return "Dots Per Inch";
				case ImGearResolutionUnits.CENTIMETER:
					return "Pixels Per Centimeter";
				case ImGearResolutionUnits.TEN_INCHES:
					return "Dots Per 10 Inch";
				case ImGearResolutionUnits.TEN_CENTIMETERS:
					return "Pixels Per 10 Centimeter";
				default:
					return "Unknown";
			}
		}
		
		/// <summary>
		/// Clean resources that are using by instance of the IGPageInfoBox.
		/// </summary>
		/// <param name="disposing">
		/// Indicates whether managed and unmanaged resources will be cleaned
		/// or only unmanaged.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			
			// Runs whether or not components exists, so the form and its child controls are still
			// released.
			base.Dispose(disposing);
		}
		
		#region Designer generated code
		/// <summary>
		/// InitializeComponent creates and lays out these controls; the constructor fills the
		/// read-only text boxes only after that has run.
		/// </summary>
		private Label vResolutionHead;
		private Label hResolutionHead;
		private Button close;
		private Label resolutionUnitsHead;
		private GroupBox resolutionBox;
		private PictureBox previewBox;
		private GroupBox imageBox;
		private TextBox imageWidth;
		private Label imageWidthHead;
		private Label imageHeightHead;
		private Label imageBitDepthHead;
		private TextBox imageHeight;
		private TextBox imageBitDepth;
		private TextBox hResolution;
		private TextBox vResolution;
		private TextBox resolutionUnits;
		private TextBox imageColorSpace;
		private Label imageSpaceHead;
		private TextBox imageChannelDepths;
		private Label imageChannelDepthsHead;
		private Label label1;
		private TextBox pixelsSigned;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private Container components = null;
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.imageBox = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pixelsSigned = new System.Windows.Forms.TextBox();
			this.imageColorSpace = new System.Windows.Forms.TextBox();
			this.imageSpaceHead = new System.Windows.Forms.Label();
			this.imageChannelDepths = new System.Windows.Forms.TextBox();
			this.imageChannelDepthsHead = new System.Windows.Forms.Label();
			this.imageWidth = new System.Windows.Forms.TextBox();
			this.imageWidthHead = new System.Windows.Forms.Label();
			this.imageHeightHead = new System.Windows.Forms.Label();
			this.imageBitDepthHead = new System.Windows.Forms.Label();
			this.imageHeight = new System.Windows.Forms.TextBox();
			this.imageBitDepth = new System.Windows.Forms.TextBox();
			this.hResolutionHead = new System.Windows.Forms.Label();
			this.vResolutionHead = new System.Windows.Forms.Label();
			this.hResolution = new System.Windows.Forms.TextBox();
			this.vResolution = new System.Windows.Forms.TextBox();
			this.previewBox = new System.Windows.Forms.PictureBox();
			this.close = new System.Windows.Forms.Button();
			this.resolutionUnitsHead = new System.Windows.Forms.Label();
			this.resolutionUnits = new System.Windows.Forms.TextBox();
			this.resolutionBox = new System.Windows.Forms.GroupBox();
			this.imageBox.SuspendLayout();
			this.resolutionBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageBox
			// 
			this.imageBox.Controls.Add(this.label1);
			this.imageBox.Controls.Add(this.pixelsSigned);
			this.imageBox.Controls.Add(this.imageColorSpace);
			this.imageBox.Controls.Add(this.imageSpaceHead);
			this.imageBox.Controls.Add(this.imageChannelDepths);
			this.imageBox.Controls.Add(this.imageChannelDepthsHead);
			this.imageBox.Controls.Add(this.imageWidth);
			this.imageBox.Controls.Add(this.imageWidthHead);
			this.imageBox.Controls.Add(this.imageHeightHead);
			this.imageBox.Controls.Add(this.imageBitDepthHead);
			this.imageBox.Controls.Add(this.imageHeight);
			this.imageBox.Controls.Add(this.imageBitDepth);
			this.imageBox.Location = new System.Drawing.Point(224, 8);
			this.imageBox.Name = "imageBox";
			this.imageBox.Size = new System.Drawing.Size(216, 165);
			this.imageBox.TabIndex = 1;
			this.imageBox.TabStop = false;
			this.imageBox.Text = "Image";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(13, 132);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(89, 15);
			this.label1.TabIndex = 10;
			this.label1.Text = "Pixels are";
			// 
			// pixelsSigned
			// 
			this.pixelsSigned.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pixelsSigned.Location = new System.Drawing.Point(107, 132);
			this.pixelsSigned.Name = "pixelsSigned";
			this.pixelsSigned.ReadOnly = true;
			this.pixelsSigned.Size = new System.Drawing.Size(95, 15);
			this.pixelsSigned.TabIndex = 11;
			this.pixelsSigned.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// imageColorSpace
			// 
			this.imageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.imageColorSpace.Location = new System.Drawing.Point(87, 90);
			this.imageColorSpace.Name = "imageColorSpace";
			this.imageColorSpace.ReadOnly = true;
			this.imageColorSpace.Size = new System.Drawing.Size(111, 16);
			this.imageColorSpace.TabIndex = 7;
			this.imageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// imageSpaceHead
			// 
			this.imageSpaceHead.Location = new System.Drawing.Point(13, 90);
			this.imageSpaceHead.Name = "imageSpaceHead";
			this.imageSpaceHead.Size = new System.Drawing.Size(73, 17);
			this.imageSpaceHead.TabIndex = 6;
			this.imageSpaceHead.Text = "ColorSpace:";
			// 
			// imageChannelDepths
			// 
			this.imageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.imageChannelDepths.Location = new System.Drawing.Point(107, 111);
			this.imageChannelDepths.Name = "imageChannelDepths";
			this.imageChannelDepths.ReadOnly = true;
			this.imageChannelDepths.Size = new System.Drawing.Size(95, 16);
			this.imageChannelDepths.TabIndex = 9;
			this.imageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// imageChannelDepthsHead
			// 
			this.imageChannelDepthsHead.Location = new System.Drawing.Point(13, 111);
			this.imageChannelDepthsHead.Name = "imageChannelDepthsHead";
			this.imageChannelDepthsHead.Size = new System.Drawing.Size(89, 16);
			this.imageChannelDepthsHead.TabIndex = 8;
			this.imageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// imageWidth
			// 
			this.imageWidth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.imageWidth.Location = new System.Drawing.Point(93, 28);
			this.imageWidth.Name = "imageWidth";
			this.imageWidth.ReadOnly = true;
			this.imageWidth.Size = new System.Drawing.Size(104, 15);
			this.imageWidth.TabIndex = 1;
			this.imageWidth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// imageWidthHead
			// 
			this.imageWidthHead.Location = new System.Drawing.Point(13, 28);
			this.imageWidthHead.Name = "imageWidthHead";
			this.imageWidthHead.Size = new System.Drawing.Size(80, 15);
			this.imageWidthHead.TabIndex = 0;
			this.imageWidthHead.Text = "Width:";
			// 
			// imageHeightHead
			// 
			this.imageHeightHead.Location = new System.Drawing.Point(13, 49);
			this.imageHeightHead.Name = "imageHeightHead";
			this.imageHeightHead.Size = new System.Drawing.Size(80, 16);
			this.imageHeightHead.TabIndex = 2;
			this.imageHeightHead.Text = "Height:";
			// 
			// imageBitDepthHead
			// 
			this.imageBitDepthHead.Location = new System.Drawing.Point(13, 69);
			this.imageBitDepthHead.Name = "imageBitDepthHead";
			this.imageBitDepthHead.Size = new System.Drawing.Size(80, 16);
			this.imageBitDepthHead.TabIndex = 4;
			this.imageBitDepthHead.Text = "Bit Depth:";
			// 
			// imageHeight
			// 
			this.imageHeight.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.imageHeight.Location = new System.Drawing.Point(93, 49);
			this.imageHeight.Name = "imageHeight";
			this.imageHeight.ReadOnly = true;
			this.imageHeight.Size = new System.Drawing.Size(104, 15);
			this.imageHeight.TabIndex = 3;
			this.imageHeight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// imageBitDepth
			// 
			this.imageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.imageBitDepth.Location = new System.Drawing.Point(93, 69);
			this.imageBitDepth.Name = "imageBitDepth";
			this.imageBitDepth.ReadOnly = true;
			this.imageBitDepth.Size = new System.Drawing.Size(104, 16);
			this.imageBitDepth.TabIndex = 5;
			this.imageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// hResolutionHead
			// 
			this.hResolutionHead.Location = new System.Drawing.Point(13, 49);
			this.hResolutionHead.Name = "hResolutionHead";
			this.hResolutionHead.Size = new System.Drawing.Size(104, 16);
			this.hResolutionHead.TabIndex = 2;
			this.hResolutionHead.Text = "Horisontal Value:";
			// 
			// vResolutionHead
			// 
			this.vResolutionHead.Location = new System.Drawing.Point(13, 69);
			this.vResolutionHead.Name = "vResolutionHead";
			this.vResolutionHead.Size = new System.Drawing.Size(104, 16);
			this.vResolutionHead.TabIndex = 4;
			this.vResolutionHead.Text = "Vertical Value:";
			// 
			// hResolution
			// 
			this.hResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.hResolution.Location = new System.Drawing.Point(133, 49);
			this.hResolution.Name = "hResolution";
			this.hResolution.ReadOnly = true;
			this.hResolution.Size = new System.Drawing.Size(67, 15);
			this.hResolution.TabIndex = 3;
			this.hResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// vResolution
			// 
			this.vResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.vResolution.Location = new System.Drawing.Point(133, 69);
			this.vResolution.Name = "vResolution";
			this.vResolution.ReadOnly = true;
			this.vResolution.Size = new System.Drawing.Size(67, 16);
			this.vResolution.TabIndex = 5;
			this.vResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// previewBox
			// 
			this.previewBox.BackColor = System.Drawing.SystemColors.Control;
			this.previewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.previewBox.Location = new System.Drawing.Point(8, 13);
			this.previewBox.Name = "previewBox";
			this.previewBox.Size = new System.Drawing.Size(208, 278);
			this.previewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.previewBox.TabIndex = 2;
			this.previewBox.TabStop = false;
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(367, 312);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(71, 23);
			this.close.TabIndex = 0;
			this.close.Text = "Close";
			// 
			// resolutionUnitsHead
			// 
			this.resolutionUnitsHead.Location = new System.Drawing.Point(13, 28);
			this.resolutionUnitsHead.Name = "resolutionUnitsHead";
			this.resolutionUnitsHead.Size = new System.Drawing.Size(49, 15);
			this.resolutionUnitsHead.TabIndex = 0;
			this.resolutionUnitsHead.Text = "Units:";
			// 
			// resolutionUnits
			// 
			this.resolutionUnits.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.resolutionUnits.Location = new System.Drawing.Point(80, 28);
			this.resolutionUnits.Name = "resolutionUnits";
			this.resolutionUnits.ReadOnly = true;
			this.resolutionUnits.Size = new System.Drawing.Size(120, 15);
			this.resolutionUnits.TabIndex = 1;
			this.resolutionUnits.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// resolutionBox
			// 
			this.resolutionBox.Controls.Add(this.hResolutionHead);
			this.resolutionBox.Controls.Add(this.hResolution);
			this.resolutionBox.Controls.Add(this.vResolution);
			this.resolutionBox.Controls.Add(this.vResolutionHead);
			this.resolutionBox.Controls.Add(this.resolutionUnits);
			this.resolutionBox.Controls.Add(this.resolutionUnitsHead);
			this.resolutionBox.Location = new System.Drawing.Point(224, 187);
			this.resolutionBox.Name = "resolutionBox";
			this.resolutionBox.Size = new System.Drawing.Size(216, 104);
			this.resolutionBox.TabIndex = 2;
			this.resolutionBox.TabStop = false;
			this.resolutionBox.Text = "Resolution";
			// 
			// IGPageInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(537, 402);
			this.Controls.Add(this.resolutionBox);
			this.Controls.Add(this.close);
			this.Controls.Add(this.imageBox);
			this.Controls.Add(this.previewBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGPageInfoBox";
			this.ShowInTaskbar = false;
			this.Text = "Page Information";
			this.imageBox.ResumeLayout(false);
			this.resolutionBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion		
	}
}

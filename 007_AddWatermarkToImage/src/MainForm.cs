/*
 * Windows Forms window that opens one page of a BMP, JPEG, PNG or TIFF image in an ImageGear page
 * view, stamps an image or text watermark onto it and saves it in one of four formats. The
 * constructor builds both file-dialog filters from ImageGear saving filters and picks the start
 * directories. Opening a file checks the format, colorspace and channel depths before the page
 * reaches the view. Only then does it enable the Watermark and Save menus, so later handlers can
 * rely on igPageView.Page holding an accepted page. The watermark handlers pass that displayed
 * page to Snippets.ApplyWatermark, which blends into it in place, and then repaint.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ImageGear;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing;
using ImageGear.Formats;
using ImageGear.ART;

namespace AddWatermarkToImage
{
	public class MainForm : Form
	{
		/// <summary>
		/// Page index used for every load and save, so only the first page of a multi-page file is
		/// read and written.
		/// </summary>
		private const int firstPage = 0;
		readonly string openFileFilter;
		readonly string saveFileFilter;
		private System.ComponentModel.IContainer components;
		private MenuStrip menuStrip1;
		private ToolStripMenuItem fileToolStripMenuItem;
		private ToolStripMenuItem openImageToolStripMenuItem;
		private ToolStripMenuItem saveImageAsToolStripMenuItem;
		private ToolStripMenuItem watermarkToolStripMenuItem;
		private ToolStripMenuItem applyImageToolStripMenuItem;
		private ToolStripMenuItem applyTextToolStripMenuItem;
		private ImageGear.Windows.Forms.ImGearPageView igPageView;
		private StatusStrip statusStrip;
		private ToolStripStatusLabel toolStripStatusLabel;


		public MainForm()
		{
			// Must run before the rest of the constructor so the menu items, view and status label
			// exist.
			InitializeComponent();

			// Each call returns a "description|pattern" filter string, and the open filter built
			// below relies on that shape.
			string openSaveManager = ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.BMP_UNCOMP);
			string saveJPEG = ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.JPG);
			string savePost = ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.PNG);
			string saveTIFF = ImGearFileFormats.GetSavingFilter(ImGearSavingFormats.TIF_UNCOMPRESSED);

			// Save As... dialog filter.
			StringBuilder openFilter = new StringBuilder();
			// The order BMP, JPEG, TIFF, PNG fixes the FilterIndex values that the save handler
			// maps back to formats.
			openFilter.Append(openSaveManager);
			openFilter.Append("|");
			openFilter.Append(saveJPEG);
			openFilter.Append("|");
			openFilter.Append(saveTIFF);
			openFilter.Append("|");
			openFilter.Append(savePost);

			// Open dialog filter.
			saveFileFilter = openFilter.ToString();
			StringBuilder openAll = new StringBuilder();
			openAll.Append("All Graphic Files(");
			// Takes the text after the last "|", which is the pattern part. For a hypothetical
			// "Bitmap (*.bmp)|*.bmp" this yields "*.bmp".
			openAll.Append(openSaveManager.Substring(openSaveManager.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(saveJPEG.Substring(saveJPEG.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(savePost.Substring(savePost.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(saveTIFF.Substring(saveTIFF.LastIndexOf("|") + 1));
			// The patterns appear twice: once inside the visible label and again after ")|" as the
			// actual match list.
			openAll.Append(")|");
			openAll.Append(openSaveManager.Substring(openSaveManager.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(saveJPEG.Substring(saveJPEG.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(savePost.Substring(savePost.LastIndexOf("|") + 1));
			openAll.Append("; ");
			openAll.Append(saveTIFF.Substring(saveTIFF.LastIndexOf("|") + 1));
			openAll.Append("|");
			openAll.Append(openFilter);

			openFileFilter = openAll.ToString();

			string dataDirectory = @"..\..\Images";
			// Resolves the Images folder two levels above the executable's base directory to an
			// absolute path.
			dataDirectory = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, dataDirectory));

			// Set open directory.
			openFileDirectory = (System.IO.Directory.Exists(dataDirectory)) ? dataDirectory : Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

			// Set save as directory to open directory.
			saveAsFileDirectory = openFileDirectory;
		}

		/// <summary>
		/// Updated to the folder of each file the user opens, so the next Open dialog starts there.
		/// </summary>
		string openFileDirectory;
		/// <summary>
		/// Assigned only in the constructor, so Save As starts in the initial directory every time.
		/// </summary>
		string saveAsFileDirectory;

		private void openImageToolStripMenuItemClick(object sender, EventArgs e)
		{
			// Kept so that both the success path and the catch block can restore the original
			// cursor.
			Cursor cursor = Cursor;
			string filename = null;
			try
			{
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.InitialDirectory = openFileDirectory;
				fileDialog.Filter = openFileFilter;

				// Cancelling skips everything and leaves the current page and menu states
				// unchanged.
				if (fileDialog.ShowDialog(this) == DialogResult.OK)
				{
					Cursor = Cursors.WaitCursor;
					filename = fileDialog.FileName;
					openFileDirectory = Path.GetDirectoryName(filename);

					ImGearPage page;
					IImGearFormat formatType;
					// Detect and LoadPage both read this stream, and both calls finish inside the
					// using block before the file closes.
					using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
					{
						// Detect the file format type.
						formatType = ImGearFileFormats.Detect(stream);

						// Create and configure loading arguments.
						ImGearLoadOptions loadOptions = new ImGearLoadOptions();
						loadOptions.Format = formatType.FormatId;

						// Check the file format is supported by this sample.
						if (formatType.FormatId != ImGearFormats.PNG &&
							formatType.FormatId != ImGearFormats.BMP && formatType.FormatId != ImGearFormats.JPG && formatType.FormatId != ImGearFormats.TIF)
						{
							// Thrown here and caught below, so this text reaches both the status
							// bar and the message box.
							throw new Exception("Sample cannot work with given file format.");
						}

						page = ImGearFileFormats.LoadPage(stream, firstPage, loadOptions);
					}

					// Gets a DIB colorspace of the loaded page.
					ImGearColorSpaceIDs colorSpace = page.DIB.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

					// check gray and color image colorspace.
					if (colorSpace == ImGearColorSpaceIDs.COLORSPACE_RGB || colorSpace == ImGearColorSpaceIDs.COLORSPACE_GRAY)
					{
						// Every channel must match the depth of channel 0, because ApplyWatermark
						// converts the watermark to that single depth. For example, depths 8,8,8
						// pass and 5,6,5 are rejected.
						int firstChannelDepth = page.DIB.ChannelDepths[0];
						bool isSameDepth = true;
						for (int i = 1; i < page.DIB.ChannelDepths.Length; ++i)
						{
							if (page.DIB.ChannelDepths[i] != firstChannelDepth)
							{
								isSameDepth = false; break;
							}
						}
						if (isSameDepth)
						{
							// The view receives the page only after every check passes. A rejected
							// page is dropped and the previous one stays on screen.
							igPageView.Page = page;
							Refresh();
							watermarkToolStripMenuItem.Enabled = true;
							saveImageAsToolStripMenuItem.Enabled = true;
							toolStripStatusLabel.Text = "Loaded Image: \"" + filename + "\"";
						}
						else throw new Exception("This bit depth is not supported in this sample.");
					}
					else throw new Exception("This sample works only with images with RGB colorspace.");
				}

				// Stop hour-glass cursor
				Cursor = cursor;
			}
			catch (Exception exception)
			{
				// Stop hour-glass cursor and popup message                    
				Cursor = cursor;
				toolStripStatusLabel.Text = exception.Message;
				// filename is still null if the dialog threw before a file was chosen, and the
				// message then shows an empty name.
				MessageBox.Show(this, string.Format("Could not load file {0}\n{1}", filename, exception.Message), "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void applyImageToolStripMenuItemClick(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			Cursor = Cursors.WaitCursor;
			try
			{
				string filename;
				// Compares the low byte of the colorspace with RGB. Any other value, including
				// gray, loads the gray watermark file, so the two pages share a colorspace for
				// blending.
				if (((int)igPageView.Page.DIB.ColorSpace.Value & 0xFF) == (int)ImGearColorSpaceIDs.COLORSPACE_RGB)
					filename = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"..\..\Images\SampleWatermark_RGB.png"));
				else // Grayscale page
					filename = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), @"..\..\Images\SampleWatermark_Gray.png"));

				ImGearRasterPage watermarkPage;

				// A missing watermark file throws here and is reported through the catch block.
				using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
					watermarkPage = (ImGearRasterPage)ImGearFileFormats.LoadPage(stream, firstPage);

				// Blends into the displayed page in place, so each click adds another watermark on
				// top of the last. The Refresh that follows is what makes the change visible.
				Snippets.ApplyWatermark((ImGearRasterPage)igPageView.Page, watermarkPage);

				// Update UI
				Refresh();

			}
			catch (Exception error)
			{
				Cursor = cursor;
				toolStripStatusLabel.Text = error.Message;
				MessageBox.Show(this, "Applying image watermark failed", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = cursor;
			}
		}

		private void applyTextToolStripMenuItemClick(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			Cursor = Cursors.WaitCursor;
			try
			{
				// Gray pages get a one-channel text watermark and all others a three-channel one,
				// built fresh on every click.
				bool isGray = ((int)igPageView.Page.DIB.ColorSpace.Value & 0xFF) == (int)ImGearColorSpaceIDs.COLORSPACE_GRAY;
				ImGearRasterPage watermarkPage = Snippets.CreateTextWatermarkPage(isGray);

				Snippets.ApplyWatermark((ImGearRasterPage)igPageView.Page, watermarkPage);

				// Update UI
				Refresh();
			}
			catch (Exception error)
			{
				Cursor = cursor;
				toolStripStatusLabel.Text = error.Message;
				MessageBox.Show(this, "Applying text watermark failed", string.Empty, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Cursor = cursor;
			}
		}

		private void saveImageAsToolStripMenuItemClick(object sender, EventArgs e)
		{
			Cursor cursor = Cursor;
			Cursor = Cursors.WaitCursor;
			try
			{
				// The using block disposes the dialog even when saving throws.
				using (SaveFileDialog fileDialog = new SaveFileDialog())
				{
					fileDialog.Filter = saveFileFilter;
					fileDialog.InitialDirectory = saveAsFileDirectory;
					if (fileDialog.ShowDialog(this) == DialogResult.OK)
					{
						ImGearSavingFormats imGFormat;
						// FilterIndex is one-based and follows the order in which the save filter
						// was built: 1 is BMP, 2 JPEG, 3 TIFF, and any higher value falls through
						// to POST.
						int filterIndex = fileDialog.FilterIndex;
						switch (filterIndex)
						{
							case 0:
								{
									// Chooses the format from the file name's extension. An
									// extension that matches none of the cases falls through to
									// POST.
									switch (Path.GetExtension(fileDialog.FileName).ToLower())
									{

										case "bmp":
											imGFormat = ImGearSavingFormats.BMP;
											break;

										case "jpg":
											imGFormat = ImGearSavingFormats.JPEG;
											break;
										case "tif":
											imGFormat = ImGearSavingFormats.TIFF;
											break;
										default:
											imGFormat = ImGearSavingFormats.POST;
											break;
									}

									break;
								}
							case 1:
								imGFormat = ImGearSavingFormats.BMP;
								break;
							case 2:
								imGFormat = ImGearSavingFormats.JPEG;
								break;
							case 3:
								imGFormat = ImGearSavingFormats.TIFF;
								break;
							default:
								imGFormat = ImGearSavingFormats.POST;
								break;
						}
						// FileMode.Create replaces any existing file at that path.
						using (Stream stream = new FileStream(fileDialog.FileName, FileMode.Create, FileAccess.ReadWrite))
							ImGearFileFormats.SavePage(igPageView.Page, stream, firstPage, ImGearSavingModes.CREATE, imGFormat);
					}
				}

				// Stop hour-glass cursor
				Cursor = cursor;
			}
			catch (Exception exception)
			{
				// Stop hour-glass cursor and popup message                    
				Cursor = cursor;
				toolStripStatusLabel.Text = exception.Message;
				MessageBox.Show(this, "File save failed", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// Releases the designer-created components only on an explicit dispose, then lets the base
		/// form release its controls and handle.
		/// </summary>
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
		/// Designer-generated layout. The Save and Watermark menus start disabled and become
		/// enabled only after a successful open.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.saveImageAsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.watermarkToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.applyImageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.applyTextToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.igPageView = new ImageGear.Windows.Forms.ImGearPageView();
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
			this.menuStrip1.SuspendLayout();
			this.statusStrip.SuspendLayout();
			this.SuspendLayout();
			//
			// menuStrip1
			//
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.fileToolStripMenuItem,
			this.watermarkToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Padding = new System.Windows.Forms.Padding(3, 1, 0, 1);
			this.menuStrip1.Size = new System.Drawing.Size(534, 24);
			this.menuStrip1.TabIndex = 0;
			this.menuStrip1.Text = "menuStrip1";
			//
			// fileToolStripMenuItem
			//
			this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.openImageToolStripMenuItem,
			this.saveImageAsToolStripMenuItem});
			this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
			this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 22);
			this.fileToolStripMenuItem.Text = "&File";
			//
			// openImageToolStripMenuItem
			//
			this.openImageToolStripMenuItem.Name = "openImageToolStripMenuItem";
			this.openImageToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.openImageToolStripMenuItem.Text = "&Open Image...";
			this.openImageToolStripMenuItem.Click += new System.EventHandler(this.openImageToolStripMenuItemClick);
			//
			// saveImageAsToolStripMenuItem
			//
			this.saveImageAsToolStripMenuItem.Enabled = false;
			this.saveImageAsToolStripMenuItem.Name = "saveImageAsToolStripMenuItem";
			this.saveImageAsToolStripMenuItem.Size = new System.Drawing.Size(159, 22);
			this.saveImageAsToolStripMenuItem.Text = "Save Image As...";
			this.saveImageAsToolStripMenuItem.Click += new System.EventHandler(this.saveImageAsToolStripMenuItemClick);
			//
			// watermarkToolStripMenuItem
			//
			this.watermarkToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.applyImageToolStripMenuItem,
			this.applyTextToolStripMenuItem});
			this.watermarkToolStripMenuItem.Enabled = false;
			this.watermarkToolStripMenuItem.Name = "watermarkToolStripMenuItem";
			this.watermarkToolStripMenuItem.Size = new System.Drawing.Size(77, 22);
			this.watermarkToolStripMenuItem.Text = "&Watermark";
			//
			// applyImageToolStripMenuItem
			//
			this.applyImageToolStripMenuItem.Name = "applyImageToolStripMenuItem";
			this.applyImageToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.applyImageToolStripMenuItem.Text = "Apply &Image";
			this.applyImageToolStripMenuItem.Click += new System.EventHandler(this.applyImageToolStripMenuItemClick);
			//
			// applyTextToolStripMenuItem
			//
			this.applyTextToolStripMenuItem.Name = "applyTextToolStripMenuItem";
			this.applyTextToolStripMenuItem.Size = new System.Drawing.Size(141, 22);
			this.applyTextToolStripMenuItem.Text = "Apply &Text";
			this.applyTextToolStripMenuItem.Click += new System.EventHandler(this.applyTextToolStripMenuItemClick);
			//
			// igPageView
			//
			this.igPageView.BindArrowKeyScrolling = false;
			this.igPageView.Display = null;
			this.igPageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.igPageView.HorizontalArrowIncerment = 1;
			this.igPageView.Location = new System.Drawing.Point(0, 0);
			this.igPageView.Margin = new System.Windows.Forms.Padding(2);
			this.igPageView.Name = "igPageView";
			this.igPageView.NotifyPageDown = null;
			this.igPageView.NotifyPageUp = null;
			this.igPageView.Page = null;
			this.igPageView.Size = new System.Drawing.Size(534, 570);
			this.igPageView.TabIndex = 1;
			this.igPageView.UseConfiguredScrollbarIncrements = false;
			this.igPageView.VerticalArrowIncerment = 1;
			//
			// statusStrip
			//
			this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.toolStripStatusLabel});
			this.statusStrip.Location = new System.Drawing.Point(0, 548);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new System.Drawing.Size(534, 22);
			this.statusStrip.TabIndex = 2;
			this.statusStrip.Text = "statusStrip1";
			//
			// toolStripStatusLabel
			//
			this.toolStripStatusLabel.Name = "toolStripStatusLabel";
			this.toolStripStatusLabel.Size = new System.Drawing.Size(519, 17);
			this.toolStripStatusLabel.Spring = true;
			this.toolStripStatusLabel.Text = "No Image Loaded";
			this.toolStripStatusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// MainForm
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(534, 570);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.menuStrip1);
			this.Controls.Add(this.igPageView);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Add Watermark to Image";
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

	}
}

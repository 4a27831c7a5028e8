/*
 * Two Windows Forms dialogs that display read-only details. IGDocumentInfoBox shows an
 * ImGearDocument's format and page count, and fills per-page fields and a thumbnail each time a
 * page number is picked in its combo box. IGExceptionInfoBox shows an exception's type, message
 * and source, and splits its stack-trace text into entry, file and line rows. The marker strings
 * used for that split depend on the current thread culture. Each constructor calls
 * InitializeComponent first, because the controls it fills are created there.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Windows.Forms;

namespace ImageGear.Windows.Forms
{
	internal class IGDocumentInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.ComboBox pageNumbers;
		private System.Windows.Forms.Label docFormatHead;
		private System.Windows.Forms.TextBox docFormat;
		private System.Windows.Forms.Label pageCountHead;
		private System.Windows.Forms.TextBox pageCount;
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

		private ImGearDocument m_Document;
		/// <summary>
		/// -1 means no page has been loaded yet. It is updated only after a page loads
		/// successfully, so reselecting a page that failed tries to load it again.
		/// </summary>
		private int currPageNumber = -1;

		public IGDocumentInfoBox(ImGearDocument Document)
		{
			InitializeComponent();

			m_Document = Document;
			try
			{
				// The inner try means a metadata failure only shows "Unknown" and does not disable
				// the page group.
				try
				{
					if (m_Document != null && m_Document.Metadata != null && m_Document.Metadata.Child != null)
					{
						docFormat.Text = m_Document.Metadata.Child.FormatName;
					}
					else
					{
						docFormat.Text = "Unknown";
					}
				}
				catch
				{
					docFormat.Text = "Unknown";
				}

				// A null document, or one with zero pages (SelectedIndex = 0 on an empty list
				// throws), lands in the outer catch and disables the page group.
				int pageCountValue = m_Document.Pages.Count;
				pageCount.Text = pageCountValue.ToString();
				for (int i = 0; i < pageCountValue; ++i)
				{
					// Items are 0-based ints, and UpdatePageInfo parses them back from their text.
					pageNumbers.Items.Add(i);
				}
				// Setting the index raises SelectedIndexChanged, so page 0 is loaded here, inside
				// the try.
				pageNumbers.SelectedIndex = 0;
			}
			catch
			{
				pageBox.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.close = new System.Windows.Forms.Button();
			this.pageNumbers = new System.Windows.Forms.ComboBox();
			this.docFormatHead = new System.Windows.Forms.Label();
			this.docFormat = new System.Windows.Forms.TextBox();
			this.pageCountHead = new System.Windows.Forms.Label();
			this.pageCount = new System.Windows.Forms.TextBox();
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
			this.pageBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(368, 248);
			this.close.Name = "close";
			this.close.Size = new System.Drawing.Size(75, 23);
			this.close.TabIndex = 0;
			this.close.Text = " Close";
			// 
			// pageNumbers
			// 
			this.pageNumbers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.pageNumbers.Location = new System.Drawing.Point(46, 60);
			this.pageNumbers.Name = "pageNumbers";
			this.pageNumbers.Size = new System.Drawing.Size(56, 21);
			this.pageNumbers.TabIndex = 9;
			this.pageNumbers.SelectedIndexChanged += new System.EventHandler(this.UpdatePageInfo);
			// 
			// docFormatHead
			// 
			this.docFormatHead.Location = new System.Drawing.Point(16, 16);
			this.docFormatHead.Name = "docFormatHead";
			this.docFormatHead.Size = new System.Drawing.Size(48, 16);
			this.docFormatHead.TabIndex = 5;
			this.docFormatHead.Text = "Format:";
			// 
			// docFormat
			// 
			this.docFormat.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.docFormat.Location = new System.Drawing.Point(64, 16);
			this.docFormat.Name = "docFormat";
			this.docFormat.ReadOnly = true;
			this.docFormat.Size = new System.Drawing.Size(360, 13);
			this.docFormat.TabIndex = 6;
			this.docFormat.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageCountHead
			// 
			this.pageCountHead.Location = new System.Drawing.Point(16, 32);
			this.pageCountHead.Name = "pageCountHead";
			this.pageCountHead.Size = new System.Drawing.Size(72, 16);
			this.pageCountHead.TabIndex = 7;
			this.pageCountHead.Text = "Page Count:";
			// 
			// pageCount
			// 
			this.pageCount.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageCount.Location = new System.Drawing.Point(88, 32);
			this.pageCount.Name = "pageCount";
			this.pageCount.ReadOnly = true;
			this.pageCount.Size = new System.Drawing.Size(336, 13);
			this.pageCount.TabIndex = 8;
			this.pageCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageBox
			// 
			this.pageBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.pageSizeHead,
																				  this.pageBitDepthHead,
																				  this.pageResolutionHead,
																				  this.pageBitDepth,
																				  this.pageSize,
																				  this.pageResolution,
																				  this.pagePreviewBox,
																				  this.pageColorSpace,
																				  this.pageSpaceHead,
																				  this.pageChannelDepths,
																				  this.pageChannelDepthsHead});
			this.pageBox.Location = new System.Drawing.Point(8, 64);
			this.pageBox.Name = "pageBox";
			this.pageBox.Size = new System.Drawing.Size(432, 176);
			this.pageBox.TabIndex = 10;
			this.pageBox.TabStop = false;
			this.pageBox.Text = "Page";
			// 
			// pageSizeHead
			// 
			this.pageSizeHead.Location = new System.Drawing.Point(224, 24);
			this.pageSizeHead.Name = "pageSizeHead";
			this.pageSizeHead.Size = new System.Drawing.Size(72, 16);
			this.pageSizeHead.TabIndex = 0;
			this.pageSizeHead.Text = "Dimensions:";
			// 
			// pageBitDepthHead
			// 
			this.pageBitDepthHead.Location = new System.Drawing.Point(224, 72);
			this.pageBitDepthHead.Name = "pageBitDepthHead";
			this.pageBitDepthHead.Size = new System.Drawing.Size(80, 16);
			this.pageBitDepthHead.TabIndex = 6;
			this.pageBitDepthHead.Text = "Bit Depth:";
			// 
			// pageResolutionHead
			// 
			this.pageResolutionHead.Location = new System.Drawing.Point(224, 88);
			this.pageResolutionHead.Name = "pageResolutionHead";
			this.pageResolutionHead.Size = new System.Drawing.Size(80, 16);
			this.pageResolutionHead.TabIndex = 8;
			this.pageResolutionHead.Text = "Resolution:";
			// 
			// pageBitDepth
			// 
			this.pageBitDepth.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageBitDepth.Location = new System.Drawing.Point(304, 72);
			this.pageBitDepth.Name = "pageBitDepth";
			this.pageBitDepth.ReadOnly = true;
			this.pageBitDepth.Size = new System.Drawing.Size(112, 13);
			this.pageBitDepth.TabIndex = 7;
			this.pageBitDepth.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSize
			// 
			this.pageSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageSize.Location = new System.Drawing.Point(296, 24);
			this.pageSize.Name = "pageSize";
			this.pageSize.ReadOnly = true;
			this.pageSize.Size = new System.Drawing.Size(120, 13);
			this.pageSize.TabIndex = 1;
			this.pageSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageResolution
			// 
			this.pageResolution.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageResolution.Location = new System.Drawing.Point(304, 88);
			this.pageResolution.Name = "pageResolution";
			this.pageResolution.ReadOnly = true;
			this.pageResolution.Size = new System.Drawing.Size(112, 13);
			this.pageResolution.TabIndex = 9;
			this.pageResolution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pagePreviewBox
			// 
			this.pagePreviewBox.BackColor = System.Drawing.SystemColors.Control;
			this.pagePreviewBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.pagePreviewBox.Location = new System.Drawing.Point(16, 24);
			this.pagePreviewBox.Name = "pagePreviewBox";
			this.pagePreviewBox.Size = new System.Drawing.Size(200, 136);
			this.pagePreviewBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pagePreviewBox.TabIndex = 2;
			this.pagePreviewBox.TabStop = false;
			// 
			// pageColorSpace
			// 
			this.pageColorSpace.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageColorSpace.Location = new System.Drawing.Point(296, 40);
			this.pageColorSpace.Name = "pageColorSpace";
			this.pageColorSpace.ReadOnly = true;
			this.pageColorSpace.Size = new System.Drawing.Size(120, 13);
			this.pageColorSpace.TabIndex = 3;
			this.pageColorSpace.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageSpaceHead
			// 
			this.pageSpaceHead.Location = new System.Drawing.Point(224, 40);
			this.pageSpaceHead.Name = "pageSpaceHead";
			this.pageSpaceHead.Size = new System.Drawing.Size(72, 16);
			this.pageSpaceHead.TabIndex = 2;
			this.pageSpaceHead.Text = "ColorSpace:";
			// 
			// pageChannelDepths
			// 
			this.pageChannelDepths.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.pageChannelDepths.Location = new System.Drawing.Point(312, 56);
			this.pageChannelDepths.Name = "pageChannelDepths";
			this.pageChannelDepths.ReadOnly = true;
			this.pageChannelDepths.Size = new System.Drawing.Size(104, 13);
			this.pageChannelDepths.TabIndex = 5;
			this.pageChannelDepths.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// pageChannelDepthsHead
			// 
			this.pageChannelDepthsHead.Location = new System.Drawing.Point(224, 56);
			this.pageChannelDepthsHead.Name = "pageChannelDepthsHead";
			this.pageChannelDepthsHead.Size = new System.Drawing.Size(88, 16);
			this.pageChannelDepthsHead.TabIndex = 4;
			this.pageChannelDepthsHead.Text = "Channel Depths:";
			// 
			// IGDocumentInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(448, 280);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.pageNumbers,
																		  this.docFormat,
																		  this.pageCount,
																		  this.docFormatHead,
																		  this.pageCountHead,
																		  this.pageBox,
																		  this.close});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGDocumentInfoBox";
			this.ShowInTaskbar = false;
			this.Text = "Document Information";
			this.pageBox.ResumeLayout(false);
			this.pageBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Runs on every combo selection but reloads only when the chosen page differs from the one
		/// last shown.
		/// </summary>
		private void UpdatePageInfo(object sender, System.EventArgs e)
		{
			int pageNumber = int.Parse(pageNumbers.SelectedItem.ToString());
			if (currPageNumber != pageNumber)
			{
				try
				{
					pageBox.Enabled = true;

					ImGearPage _page = m_Document.Pages[pageNumber];
					ImGearDIB dibOfPage = _page.DIB;
					pageSize.Text = dibOfPage.Width + "x" + dibOfPage.Height + " pixels";
					pageBitDepth.Text = dibOfPage.BitDepth.ToString();
					// Keeps only the bits under ColorMask, then appends alpha and extra-channel
					// markers as text suffixes.
					pageColorSpace.Text = (dibOfPage.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask).ToString();
					if (dibOfPage.ColorSpace.ContainsAlpha)
					{
						pageColorSpace.Text += "+Alpha";
					}
					if (dibOfPage.ColorSpace.ContainsExtra)
					{
						pageColorSpace.Text += "+Extra";
					}
					pageChannelDepths.Text = IGConverter.ArrayToString(dibOfPage.ChannelDepths);
					ImGearResolution convertResolution = (ImGearResolution)dibOfPage.ImageResolution;
					// The resolution is converted to inches, then each numerator/denominator ratio
					// is truncated to an int, e.g. 600/2 gives 300 dpi.
					convertResolution.ConvertUnits(ImGearResolutionUnits.INCHES);
					int xResolutionValue = (int)((double)convertResolution.XNumerator / (double)convertResolution.XDenominator);
					int yResolutionValue = (int)((double)convertResolution.YNumerator / (double)convertResolution.YDenominator);
					pageResolution.Text = xResolutionValue + "x" + yResolutionValue + " dpi";

					Graphics toolkit = CreateGraphics();
					// Fits the page inside the preview box while keeping its aspect ratio. For a
					// 200x136 box and a 2000x1000 page, scale = min(0.1, 0.136) = 0.1, giving a
					// 200x100 thumbnail.
					float scale = Math.Min((float)pagePreviewBox.Width / (float)_page.DIB.Width, (float)pagePreviewBox.Height / (float)_page.DIB.Height);
					int previewWidth = (int)(_page.DIB.Width * scale);
					// Very thin pages can scale to 0 pixels in one dimension, so each side is
					// clamped to at least 1.
					if (previewWidth < 1) previewWidth = 1;
					int previewHeight = (int)(_page.DIB.Height * scale);
					if (previewHeight < 1) previewHeight = 1;
					pagePreviewBox.BackColor = Color.Gray;
					// The thumbnail uses this form's screen DPI, read from a Graphics object that
					// is released right after.
					pagePreviewBox.Image = IGThumbnail.Create(_page, previewWidth, previewHeight, pagePreviewBox.BackColor, (int)toolkit.DpiX, (int)toolkit.DpiY);
					toolkit.Dispose();

					currPageNumber = pageNumber;
				}
				catch
				{
					// Any failure clears the preview and marks every page field, leaving
					// currPageNumber unchanged.
					pagePreviewBox.Image = null;
					pageResolution.Text = pageBitDepth.Text = pageChannelDepths.Text = pageColorSpace.Text = pageSize.Text = "Failed to retrieve";
				}
			}
		}
	}


	internal class IGExceptionInfoBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button close;
		private System.Windows.Forms.Label exTypeHead;
		private System.Windows.Forms.GroupBox exDetailsBox;
		private System.Windows.Forms.TextBox exType;
		private System.Windows.Forms.ListView stackTable;
		private System.Windows.Forms.ColumnHeader stackEntryHead;
		private System.Windows.Forms.ColumnHeader stackFileHead;
		private System.Windows.Forms.ColumnHeader stackLineHead;
		private System.Windows.Forms.TextBox exSource;
		private System.Windows.Forms.Label exSourceHead;
		private System.Windows.Forms.GroupBox stackBox;
		private System.Windows.Forms.Label exMessageHead;
		private System.Windows.Forms.TextBox exMessage;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only the text after the first occurrence of this segment in a file path is kept, e.g.
		/// "C:\x\Assemblies\Core\A.cs" becomes "Core\A.cs".
		/// </summary>
		private const string sourcePathClipper = @"\Assemblies\";

		public IGExceptionInfoBox(Exception exception)
		{
			InitializeComponent();

			exMessage.Text = exception.Message;
			exSource.Text = exception.Source;
			exType.Text = exception.GetType().FullName;
			if (exception is ImGearException)
			{
				exType.Text += " (";
				exType.Text += ((ImGearException)exception).ErrorCode.ToString();
				exType.Text += ")";
			}

			FillTableWithStackTrace(exception.StackTrace);
		}

		private void FillTableWithStackTraceStandard(string stackTrace,
							string frameStart, string sourceFile, string lineNumber)
		{
			if (stackTrace == null) return;

			int i = 0;
			while (-1 != (i = stackTrace.IndexOf(frameStart, i)))
			{
				i += frameStart.Length;
				int end = stackTrace.IndexOf("\r\n", i);
				if (-1 == end)
				{
					end = stackTrace.Length;
				}
				// The search is limited to the current frame so that a marker on a later line is
				// never matched.
				int fileStart = stackTrace.IndexOf(sourceFile, i, end - i);
				string entry = String.Empty;
				string file = String.Empty;
				string line = String.Empty;
				if (-1 == fileStart)
				{
					entry = stackTrace.Substring(i, end - i);
				}
				else
				{
					entry = stackTrace.Substring(i, fileStart - i);
					fileStart += sourceFile.Length;
					int lineStart = stackTrace.IndexOf(lineNumber, fileStart, end - fileStart);
					if (-1 == lineStart)
					{
						file = stackTrace.Substring(fileStart, end - fileStart);
					}
					else
					{
						file = stackTrace.Substring(fileStart, lineStart - fileStart);
						lineStart += lineNumber.Length;
						line = stackTrace.Substring(lineStart, end - lineStart);
					}
				}

				if (!String.IsNullOrEmpty(file))
				{
					string[] fileParts = file.Split(new string[] { sourcePathClipper }, StringSplitOptions.None);
					if (1 < fileParts.Length)
					{
						file = fileParts[1];
					}
				}

				stackTable.Items.Add(new ListViewItem(new String[] { entry, file, line }));
			}
		}

		private void FillTableWithStackTraceEnglish(string stackTrace)
		{
			FillTableWithStackTraceStandard(stackTrace, "   at ", " in ", ":line ");
		}

		private void FillTableWithStackTraceRussian(string stackTrace)
		{
			FillTableWithStackTraceStandard(stackTrace, "   в ", " в ", ":строка ");
		}

		private void FillTableWithStackTrace(string stackTrace)
		{
			// LCID 1049 selects Russian markers; every other culture uses English ones, so a trace
			// in another language yields no rows.
			if (System.Threading.Thread.CurrentThread.CurrentCulture.LCID == 1049) //Russian
			{
				FillTableWithStackTraceRussian(stackTrace);
			}
			else
			{
				FillTableWithStackTraceEnglish(stackTrace);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.exTypeHead = new System.Windows.Forms.Label();
			this.exDetailsBox = new System.Windows.Forms.GroupBox();
			this.exType = new System.Windows.Forms.TextBox();
			this.exMessageHead = new System.Windows.Forms.Label();
			this.exMessage = new System.Windows.Forms.TextBox();
			this.exSourceHead = new System.Windows.Forms.Label();
			this.exSource = new System.Windows.Forms.TextBox();
			this.stackBox = new System.Windows.Forms.GroupBox();
			this.stackTable = new System.Windows.Forms.ListView();
			this.stackEntryHead = new System.Windows.Forms.ColumnHeader();
			this.stackFileHead = new System.Windows.Forms.ColumnHeader();
			this.stackLineHead = new System.Windows.Forms.ColumnHeader();
			this.close = new System.Windows.Forms.Button();
			this.exDetailsBox.SuspendLayout();
			this.stackBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// exTypeHead
			// 
			this.exTypeHead.Location = new System.Drawing.Point(16, 24);
			this.exTypeHead.Name = "exTypeHead";
			this.exTypeHead.Size = new System.Drawing.Size(80, 16);
			this.exTypeHead.TabIndex = 0;
			this.exTypeHead.Text = "Type:";
			// 
			// exDetailsBox
			// 
			this.exDetailsBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.exTypeHead,
																					   this.exType,
																					   this.exMessageHead,
																					   this.exMessage,
																					   this.exSourceHead,
																					   this.exSource});
			this.exDetailsBox.Location = new System.Drawing.Point(8, 8);
			this.exDetailsBox.Name = "exDetailsBox";
			this.exDetailsBox.Size = new System.Drawing.Size(512, 80);
			this.exDetailsBox.TabIndex = 1;
			this.exDetailsBox.TabStop = false;
			this.exDetailsBox.Text = "Details";
			// 
			// exType
			// 
			this.exType.AcceptsTab = true;
			this.exType.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exType.Location = new System.Drawing.Point(96, 24);
			this.exType.Name = "exType";
			this.exType.ReadOnly = true;
			this.exType.Size = new System.Drawing.Size(400, 13);
			this.exType.TabIndex = 1;
			this.exType.Text = "";
			// 
			// exMessageHead
			// 
			this.exMessageHead.Location = new System.Drawing.Point(16, 40);
			this.exMessageHead.Name = "exMessageHead";
			this.exMessageHead.Size = new System.Drawing.Size(80, 16);
			this.exMessageHead.TabIndex = 2;
			this.exMessageHead.Text = "Message:";
			// 
			// exMessage
			// 
			this.exMessage.AcceptsTab = true;
			this.exMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exMessage.Location = new System.Drawing.Point(96, 40);
			this.exMessage.Name = "exMessage";
			this.exMessage.ReadOnly = true;
			this.exMessage.Size = new System.Drawing.Size(400, 13);
			this.exMessage.TabIndex = 3;
			this.exMessage.Text = "";
			// 
			// exSourceHead
			// 
			this.exSourceHead.Location = new System.Drawing.Point(16, 56);
			this.exSourceHead.Name = "exSourceHead";
			this.exSourceHead.Size = new System.Drawing.Size(80, 16);
			this.exSourceHead.TabIndex = 4;
			this.exSourceHead.Text = "Source:";
			// 
			// exSource
			// 
			this.exSource.AcceptsTab = true;
			this.exSource.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.exSource.Location = new System.Drawing.Point(96, 56);
			this.exSource.Name = "exSource";
			this.exSource.ReadOnly = true;
			this.exSource.Size = new System.Drawing.Size(400, 13);
			this.exSource.TabIndex = 5;
			this.exSource.Text = "";
			// 
			// stackBox
			// 
			this.stackBox.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.stackTable});
			this.stackBox.Location = new System.Drawing.Point(8, 96);
			this.stackBox.Name = "stackBox";
			this.stackBox.Size = new System.Drawing.Size(512, 208);
			this.stackBox.TabIndex = 2;
			this.stackBox.TabStop = false;
			this.stackBox.Text = "Stack";
			// 
			// stackTable
			// 
			this.stackTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						 this.stackEntryHead,
																						 this.stackFileHead,
																						 this.stackLineHead});
			this.stackTable.FullRowSelect = true;
			this.stackTable.Location = new System.Drawing.Point(16, 24);
			this.stackTable.Name = "stackTable";
			this.stackTable.Size = new System.Drawing.Size(480, 168);
			this.stackTable.TabIndex = 0;
			this.stackTable.View = System.Windows.Forms.View.Details;
			// 
			// stackEntryHead
			// 
			this.stackEntryHead.Text = "Entry";
			this.stackEntryHead.Width = 306;
			// 
			// stackFileHead
			// 
			this.stackFileHead.Text = "Source File";
			this.stackFileHead.Width = 106;
			// 
			// stackLineHead
			// 
			this.stackLineHead.Text = "Line";
			this.stackLineHead.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.stackLineHead.Width = 45;
			// 
			// close
			// 
			this.close.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.close.Location = new System.Drawing.Point(446, 312);
			this.close.Name = "close";
			this.close.TabIndex = 0;
			this.close.Text = "Close";
			// 
			// IGExceptionInfoBox
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.close;
			this.ClientSize = new System.Drawing.Size(528, 343);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.stackBox,
																		  this.exDetailsBox,
																		  this.close});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "IGExceptionInfoBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Error Information";
			this.exDetailsBox.ResumeLayout(false);
			this.stackBox.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Processing;

namespace ImageGear.OCR.Forms
{
	public class ImGearDocumentsListControl : UserControl
	{
		private System.ComponentModel.IContainer components;
		private ListView listView;

		public ImGearDocumentsListControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Sets or gets the current View mode for the list items view.
		/// View control the items view mode - large icons / small icons / list / details.
		/// </summary>
		public View View
		{
			get { return listView.View; }
			set { listView.View = value; }
		}

		/// <summary>
		/// Adds all document's pages to the list.
		/// </summary>
		/// <param name="documentName">Non-empty name to show in the list.</param>
		/// <param name="igDocument">Document to add to list.</param>
		public void AddDocument(string documentName, ImGearDocument igDocument)
		{
			if (igDocument == null)
				throw new ArgumentNullException("igDocument");

			if (string.IsNullOrEmpty(documentName))
				documentName = "Noname document";

			for (int i = 0; i < igDocument.Pages.Count; i++)
			{
				// Page numbers shown here start at 0.
				AddPage(string.Format("Page #{0} of {1}", i, documentName), igDocument.Pages[i]);
			}
		}

		/// <summary>
		/// Adds page to the list.
		/// </summary>
		/// <param name="pageName">Non-empty name to show in the list.</param>
		/// <param name="igPage">Page to add.</param>
		public void AddPage(string pageName, ImGearPage igPage)
		{
			if (igPage == null)
				throw new ArgumentNullException("igPage");

			if (string.IsNullOrEmpty(pageName))
				pageName = "Noname page";

			ListViewItem item = listView.Items.Add(pageName);
			item.Tag = igPage;

			// Each page gets its own thread, so thumbnails can finish in any order and ImageIndex
			// is set only once the worker's Invoke runs.
			System.Threading.Thread threadGetThumbnails = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadMethod));
			threadGetThumbnails.Start(item);

			// PageAdded is raised right after the item is added, before its thumbnail exists.
			if (PageAdded != null)
				PageAdded(this, new PageEventArgs(igPage));
		}

		/// <summary>
		/// Remove page from list.
		/// </summary>
		/// <param name="igPage">Page to remove.</param>
		public void RemovePage(ImGearPage igPage)
		{
			ListViewItem itemToRemove = null;

			foreach (ListViewItem item in listView.Items)
			{
				// Pages are matched by reference; only the first item with this page is removed.
				if (item.Tag == igPage)
				{
					itemToRemove = item;
					break;
				}
			}

			if (itemToRemove != null)
			{
				itemToRemove.Remove();
				if (PageRemoved != null)
					PageRemoved(this, new PageEventArgs(igPage));
			}
		}

		/// <summary>
		/// Getting list of selected pages.
		/// </summary>
		public ImGearPage[] SelectedPages
		{
			get
			{
				// Pages are returned in the order of ListView.SelectedItems.
				ImGearPage[] pages = new ImGearPage[listView.SelectedItems.Count];
				for (int i = 0; i < listView.SelectedItems.Count; i++)
				{
					pages[i] = (ImGearPage)listView.SelectedItems[i].Tag;
				}

				return pages;
			}
		}

		/// <summary>
		/// Represents page-adding/removing event.
		/// </summary>
		public class PageEventArgs : EventArgs
		{
			/// <summary>
			/// Added \removed page.
			/// </summary>
			public readonly ImGearPage Page;

			/// <summary>
			/// Constructor for page-adding/removing event.
			/// </summary>
			/// <param name="page">Added \removed page.</param>
			public PageEventArgs(ImGearPage page)
			{
				Page = page;
			}
		}

		/// <summary>
		/// Invoke on document/pages adding.
		/// </summary>
		public event EventHandler<PageEventArgs> PageAdded;
		/// <summary>
		/// Invoke on document/pages removing.
		/// </summary>
		public event EventHandler<PageEventArgs> PageRemoved;
		/// <summary>
		/// Invoke on items' selection changing.
		/// </summary>
		public event EventHandler SelectionChanged;

		#region Threads
		private void ThreadMethod(object data)
		{
			ListViewItem item = (ListViewItem)data;
			ImGearPage igPage = (ImGearPage)item.Tag;

			// Page is always resampled to 64x64 pixels.
			ImGearRasterPage igRasterPage;
			// A vector page is rasterized at 24 bits and 75 DPI; any other non-raster page type
			// makes this cast throw on the worker thread.
			if (igPage is ImGearRasterPage)
				igRasterPage = (ImGearRasterPage)igPage.Clone();
			else
				igRasterPage = ((ImGearVectorPage)igPage).Rasterize(24, 75, 75);

			if (igRasterPage.DIB.ColorSpace.Value != ImGearColorSpaceIDs.RGB)
			{
				ImGearRasterProcessing.ConvertColorSpace(igRasterPage, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));
			}

			if (igRasterPage.DIB.ChannelDepths[0] != 8 || igRasterPage.DIB.ChannelDepths[1] != 8 || igRasterPage.DIB.ChannelDepths[2] != 8)
			{
				ImGearRasterProcessing.ChangeChannelDepths(igRasterPage, new[] { 8, 8, 8 });
			}

			// Calculate resampling options
			double widthZoom = (double)64 / igRasterPage.DIB.Width;
			double heightZoom = (double)64 / igRasterPage.DIB.Height;
			// Scaling by the smaller factor fits the whole page inside 64x64 with the aspect ratio
			// kept, e.g. 2550x3300 gives zoom 0.0194 and a 49x64 thumbnail.
			double zoom = Math.Min(widthZoom, heightZoom);

			int resampleWidth = (int)Math.Round(igRasterPage.DIB.Width * zoom);
			int resampleHeight = (int)Math.Round(igRasterPage.DIB.Height * zoom);

			ImGearInterpolationOptions options = ImGearInterpolationOptions.GetDefault(ImGearInterpolations.BICUBIC);

			ImGearRasterPage page64 = (ImGearRasterPage)ImGearProcessing.CreateThumbnail(igRasterPage, resampleWidth, resampleHeight, options);

			// Integer division centers the thumbnail; for a 49-pixel width the offset is 7,
			// leaving 8 pixels on the right.
			int posX = (64 - resampleWidth) / 2;
			int posY = (64 - resampleHeight) / 2;
			ImGearPixel back = new ImGearPixel(3, 8);
			back[0] = 1;
			back[1] = 1;
			back[2] = 1;
			ImGearProcessing.ResizeCanvas(page64, 64, 64, posX, posY, back);

			Bitmap bitmap64 = ImGearRasterProcessing.Export(page64, 5000, 5000);
			// RGB (1,1,1) paints the padding, so that color becomes transparent; page pixels with
			// exactly that value turn transparent too.
			bitmap64.MakeTransparent(Color.FromArgb(1, 1, 1));

			// Resize to 32x32 pixels
			zoom *= 0.5;
			resampleWidth = (int)Math.Round(igRasterPage.DIB.Width * zoom);
			resampleHeight = (int)Math.Round(igRasterPage.DIB.Height * zoom);

			ImGearRasterPage page32 = (ImGearRasterPage)ImGearProcessing.CreateThumbnail(igRasterPage, resampleWidth, resampleHeight, options);

			posX = (32 - resampleWidth) / 2;
			posY = (32 - resampleHeight) / 2;
			ImGearProcessing.ResizeCanvas(page32, 32, 32, posX, posY, back);

			Bitmap bitmap32 = ImGearRasterProcessing.Export(page32, 5000, 5000);
			bitmap32.MakeTransparent(Color.FromArgb(1, 1, 1));

			// ImageList and ListView are UI objects, so the bitmaps are handed to the UI thread;
			// Invoke blocks this worker until that delegate has run.
			try
			{
			listView.Invoke(new MethodInvoker(() =>
			{
				if (listView.SmallImageList == null)
				{
					listView.SmallImageList = new ImageList();
					listView.SmallImageList.ImageSize = new Size(32, 32);
				}
				listView.SmallImageList.Images.Add(bitmap32);

				if (listView.LargeImageList == null)
				{
					listView.LargeImageList = new ImageList();
					listView.LargeImageList.ImageSize = new Size(64, 64);
				}
				listView.LargeImageList.Images.Add(bitmap64);

				// The index is taken from the small list after both lists got one image, so it
				// matches both lists only while every add reaches both lists in the same order.
				item.ImageIndex = listView.SmallImageList.Images.Count - 1;
			}));
			}
			catch (ObjectDisposedException)
			{
				// The control was closed while the thumbnail was being made.
				bitmap32.Dispose();
				bitmap64.Dispose();
			}
			catch (InvalidOperationException)
			{
				// The control's handle is gone, so the thumbnail has nowhere to go.
				bitmap32.Dispose();
				bitmap64.Dispose();
			}
		}
		#endregion

		#region ControlEvents
		private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private void listView_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Delete)
			{
				// SelectedPages is copied into an array first, so removing items does not change
				// the collection being iterated.
				foreach (ImGearPage page in SelectedPages)
				{
					RemovePage(page);
				}
			}
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.listView = new ListView();
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.BorderStyle = BorderStyle.None;
			this.listView.Dock = DockStyle.Fill;
			this.listView.Location = new Point(0, 0);
			this.listView.Margin = new Padding(4, 4, 4, 4);
			this.listView.Name = "listView";
			this.listView.Size = new Size(190, 167);
			this.listView.TabIndex = 0;
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.ItemSelectionChanged += new ListViewItemSelectionChangedEventHandler(this.listView_ItemSelectionChanged);
			this.listView.KeyUp += new KeyEventHandler(this.listView_KeyUp);
			// 
			// ImGearDocumentsListControl
			// 
			this.AutoScaleDimensions = new SizeF(8F, 16F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.listView);
			this.Margin = new Padding(3, 2, 3, 2);
			this.Name = "ImGearDocumentsListControl";
			this.Size = new Size(190, 167);
			this.ResumeLayout(false);
		}
	}
}

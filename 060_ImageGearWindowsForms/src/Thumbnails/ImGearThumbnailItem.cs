using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using ImageGear.Formats;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Processing;
using ImageGear.ART;

namespace ImageGear.Windows.Forms.Thumbnails
{
	/// <summary>
	/// Summary description for IGThumbnailItem. <BR> </BR>
	/// Constructs the thumbnail "Item" and returns a bitmap representing a 
	///    thumbnail of the page passed in.
	/// </summary>
	public class ImGearThumbnailItem : System.Windows.Forms.Panel, IImGearThumbnailItem
	{
		// Thumbnail item member fields
		private System.String title;

		private bool selected = false;
		private bool highlighted = false;

		private int imageSize;
		private int bitDepth;

		private int pageNumber;

		#region "Dimensional"

		private Size pictureSize;
		private System.Drawing.Bitmap picture = null;

		#endregion

		private ImGearLoadingSelection source;
		private ImGearFormats format;

		private System.Drawing.Color highlightForeColor;
		private System.Drawing.Color highlightBackColor;

		private Object privateData = null;

		/// <summary>
		/// Annotation page of the thumbnail
		/// </summary>
		private ImGearARTPage artpage = null;

		private ImGearPage page = null;

		/// <summary>
		/// Parent thumbnail member
		/// </summary>
		private ImGearThumbnailCtl parentCtl = null;

		/// <summary>
		///  Thumbnail item constructor.
		/// </summary>
		private ImGearThumbnailItem()
			: base()
		{
			// Both public constructors chain here, so each item wires its right-click handler
			// exactly once.
			this.MouseDown += new MouseEventHandler(ImGearThumbnailItem_MouseDown);
		}

		/// <summary>
		///  Get Thumbnail item back color based on item state.
		/// </summary>
		private Color GetBackColor()
		{
			ImGearThumbnailCtl parentCtl = GetParentCtl();
			Color cBackColor = SystemColors.Control;

			// Highlight is checked after selection, so a highlighted item shows highlight colours
			// even when it is also selected. The item's own highlight colour wins over the
			// parent's unless it is Color.Empty.
			if (Selected == true)
			{
				cBackColor = parentCtl.SelectionBackColor;
			}
			if (Highlighted == true)
			{
				cBackColor = parentCtl.HighlightBackColor;
				if (HighlightBackColor != Color.Empty)
				{
					cBackColor = HighlightBackColor;
				}
			}
			return cBackColor;
		}

		/// <summary>
		///  get thumbnail item fore color based on item state.
		/// </summary>
		private Color GetForeColor()
		{
			ImGearThumbnailCtl parentCtl = GetParentCtl();
			Color cForeColor = SystemColors.ControlText;

			// Same order as GetBackColor: highlight overrides selection, and the item colour
			// overrides the parent's when not Color.Empty.
			if (Selected == true)
			{
				cForeColor = parentCtl.SelectionForeColor;
			}
			if (Highlighted == true)
			{
				cForeColor = parentCtl.HighlightForeColor;
				if (HighlightForeColor != Color.Empty)
				{
					cForeColor = HighlightForeColor;
				}
			}
			return cForeColor;
		}

		/// <summary>
		/// Constructor to create an item with a file and parent
		/// </summary>
		public ImGearThumbnailItem(ImGearThumbnailCtl parent, ImGearLoadingSelection loadingSelection, System.String title, int pageNumber)
			: this()
		{
			// Parent, title and page number must be set before UpdateVisuals and ReloadThumbnail,
			// which read the parent's layout values and load this page number.
			source = loadingSelection;
			format = loadingSelection.Format;
			Title = title;
			parentCtl = parent;
			this.pageNumber = pageNumber;
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}

		/// <summary>
		/// Constructor to create an IGThumbnailItem, by passing in a page.
		/// </summary>
		/// <param name="pageToLoad">Must be a valid page. </param>
		public ImGearThumbnailItem(ImGearThumbnailCtl parent, ImGearPage pageToLoad, System.String title, int pageNumber, ImGearFormats format)
			: this()
		{
			// A page given directly is returned by Page as is, so no file is opened for this item.
			page = pageToLoad;
			Title = title;
			parentCtl = parent;
			this.pageNumber = pageNumber;
			this.format = format;
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}

		#region Methods

		/// <summary>
		/// Width of thumbnail item
		/// </summary>
		public int Width
		{
			get { return base.Width; }
			set
			{
				// UpdateVisuals copies the parent's ItemWidth into the base width, so the item
				// width ends up following the parent control.
				base.Width = value;
				UpdateVisuals(ItemUpdateOptions.LayoutOnly);
				ReloadThumbnail();
			}
		}

		/// <summary>
		/// Height of thumbnail item
		/// </summary>
		public int Height
		{
			get { return base.Height; }
			set
			{
				// As with Width, layout resets this to the parent's ItemHeight before the bitmap
				// is rebuilt.
				base.Height = value;
				UpdateVisuals(ItemUpdateOptions.LayoutOnly);
				ReloadThumbnail();
			}
		}

		/// <summary>
		/// Get or set the thumbnail item title
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		/// <summary>
		/// Get or set the thumbnail selected state
		/// </summary>
		public bool Selected
		{
			get { return selected; }
			set
			{
				// Colours are recomputed only on a change, but Refresh and Select run on every
				// set, even with the same value.
				if (selected != value)
				{
					selected = value;
					UpdateVisuals(ItemUpdateOptions.ColorsOnly);
				}
				else
				{
					selected = value;
				}
				this.Refresh();
				this.Select();
			}
		}

		/// <summary>
		/// Get or set the thumbnail highlight state
		/// </summary>
		public bool Highlighted
		{
			get { return highlighted; }
			set
			{
				// Unlike Selected, this neither takes focus nor repaints on an unchanged value.
				if (highlighted != value) { highlighted = value; UpdateVisuals(ItemUpdateOptions.ColorsOnly); }
			}
		}

		/// <summary>
		/// Get the size in bytes of the associated page 
		/// </summary>
		public int ImageSize { get { return imageSize; } }

		/// <summary>
		/// Get the Bit depth of the associated page 
		/// </summary>
		public int BitDepth { get { return bitDepth; } }

		/// <summary>
		/// Gets the thumbnail page number
		/// </summary>
		public int PageNumber { get { return pageNumber; } }

		/// <summary>
		/// Gets the file from which this thumbnail item is loaded; null 
		/// if this thumbnail item is not loaded from a file
		/// </summary>
		public ImGearLoadingSelection Source { get { return source; } }

		/// <summary>
		/// Gets the file format of the thumbnail
		/// </summary>
		public ImGearFormats Format { get { return format; } }

		public System.Drawing.Color HighlightForeColor
		{
			get { return highlightForeColor; }
			set { highlightForeColor = value; }
		}

		/// <summary>
		/// Thumbnail item member property 
		/// </summary>
		public System.Drawing.Color HighlightBackColor
		{
			get { return highlightBackColor; }
			set { highlightBackColor = value; }
		}

		public object PrivateData
		{
			get { return privateData; }
			set { privateData = value; }
		}

		public ImGearARTPage ArtPage
		{
			get { return artpage; }
			set { artpage = value; }
		}

		/// <summary>
		/// Gets the thumbnail image for read-only access
		/// </summary>
		public Image Thumbnail { get { return picture; } }

		public ImGearPage Page
		{
			get
			{
				// For a file-based item the page is loaded again from the file on every read, so
				// callers should keep the result rather than reading Page repeatedly. Source.File
				// is expected to be an ImGearLocalFile.
				if (page != null)
				{
					return page;
				}

				ImGearPage pageToReturn;

				if (this.source != null)
				{
					using (System.IO.FileStream fileStream = (source.File as ImGearLocalFile).OpenToRead())
					{
						pageToReturn = ImGearFileFormats.LoadPageFromStream(fileStream, this.pageNumber);
					}
				}
				else
				{
					return null;
				}

				return pageToReturn;
			}
		}

		/// <summary>
		/// Reload image and display bitmap in thumbnail according to updated data drom the canvas window 
		/// </summary>
		public void Reload()
		{
			UpdateVisuals(ItemUpdateOptions.ColorsAndLayout);
			ReloadThumbnail();
		}

		/// <summary>
		/// Update visual according to public property values according to the option specified. 
		/// </summary>
		internal void UpdateVisuals(ItemUpdateOptions opt)
		{
			// ColorsOnly skips layout because colours are read at paint time; every option ends
			// with Invalidate and Update, which repaint at once.
			switch (opt)
			{
				case ItemUpdateOptions.ColorsOnly:
					break;
				case ItemUpdateOptions.LayoutOnly:
				case ItemUpdateOptions.ColorsAndLayout:
					ImGearThumbnailCtl parentCtl = this.GetParentCtl();

					base.Width = parentCtl.ItemWidth;
					base.Height = parentCtl.ItemHeight;

					// Must mirror the inset arithmetic in OnPaint. Example: item 100x120,
					// ShadowWidth 4, BorderWidth 2, Interior 3, TitleHeight 15 gives a picture
					// area of 86x91 at (5,5).
					Rectangle imageSize = this.Bounds;

					imageSize.X = 0;
					imageSize.Y = 0;

					if (parentCtl.Flat == false)
					{
						imageSize.X += parentCtl.ShadowWidth;
						imageSize.Y += parentCtl.ShadowWidth;
						imageSize.Width -= parentCtl.ShadowWidth;
						imageSize.Height -= parentCtl.ShadowWidth;

						// The offset moves the rectangle back to the origin, so the shadow only
						// trims the right and bottom edges.
						imageSize.Offset(-parentCtl.ShadowWidth, -parentCtl.ShadowWidth);
					}
					imageSize.X += parentCtl.BorderWidth;
					imageSize.Y += parentCtl.BorderWidth;
					imageSize.Width -= 2 * parentCtl.BorderWidth;
					imageSize.Height -= 2 * parentCtl.BorderWidth;
					imageSize.X += parentCtl.Interior;
					imageSize.Y += parentCtl.Interior;

					imageSize.Width -= 2 * parentCtl.Interior;
					imageSize.Height -= 2 * parentCtl.Interior;

					System.Drawing.Rectangle pictureRect = new Rectangle(imageSize.X, imageSize.Y, imageSize.Width, imageSize.Height);

					if (parentCtl.ShowTitles == true)
					{
						pictureRect.Height -= parentCtl.TitleHeight;

						Rectangle captionRect = new Rectangle(imageSize.X, imageSize.Y, imageSize.Width, imageSize.Height);
						captionRect.Y = captionRect.Bottom - parentCtl.TitleHeight;
						captionRect.Height = parentCtl.TitleHeight;
					}
					// ReloadThumbnail scales the page to fit this size, so it must be set first.
					pictureSize = pictureRect.Size;

					break;
				default:
					break;
			}
			this.Invalidate();
			this.Update();
		}

		/// <summary>
		/// Display the page thumbnail in the thumbnail item box according to updated properties
		/// </summary>
		private void ReloadThumbnail()
		{
			ImGearPage loadPage = null;

			loadPage = this.Page;

			if (loadPage != null)
			{
				// Create new thumbnail item
				using (System.Drawing.Graphics g = this.parentCtl.CreateGraphics())
				{
					// Taking the smaller axis ratio keeps the aspect ratio. Example: a 2550x3300
					// page in 86x91 uses the height ratio, giving about 70x91.
					float pageRatio = (float)Math.Min((float)pictureSize.Width / loadPage.DIB.Width, (float)pictureSize.Height / loadPage.DIB.Height);

					int width = (int)(loadPage.DIB.Width * pageRatio);
					// Very thin pages can truncate to zero pixels; at least one pixel is kept on
					// each axis.
					if (width < 1)
					{
						width = 1;
					}

					int height = (int)(loadPage.DIB.Height * pageRatio);
					if (height < 1)
					{
						height = 1;
					}

					// One-bit pages use a different interpolation from deeper pages.
					ImGearInterpolations interpolation = loadPage.DIB.BitDepth == 1 ? ImGearInterpolations.PRESERVE_WHITE : ImGearInterpolations.AVERAGE;

					// Annotations are loaded once and kept; later reloads reuse them, so assigning
					// ArtPage changes what is burned in.
					if (this.artpage == null)
					{
						this.artpage = ImGearART.LoadPage(loadPage);
					}
					// Still null after loading means the page has no annotations, and the page is
					// scaled as it is.
					if (this.artpage == null)
					{
						// The background colour is baked into the bitmap here. Selection changes
						// use ColorsOnly and do not rebuild it, so the bitmap keeps the colour
						// from the last reload.
						this.picture = IGThumbnail.Create(loadPage, width, height, GetBackColor(), (int)g.DpiX, (int)g.DpiY,
						  ImGearInterpolationOptions.GetDefault(interpolation));
					}
					else
					{
						// Activate the annotation layer - should not be displaying
						ImGearPageDisplay displayAnnots = new ImGearPageDisplay(loadPage, this.artpage);

						// Do the burn in of the annotations
						ImGearPage loadAnnots = ImGearART.BurnIn(loadPage,
						  this.artpage, ImGearARTBurnInOptions.ALL, null);

						// Create the new pixmap for the thumbnail icon
						this.picture = IGThumbnail.Create(loadAnnots, width, height, GetBackColor(),
						  (int)g.DpiX, (int)g.DpiY, ImGearInterpolationOptions.GetDefault(interpolation));
					}
					bitDepth = loadPage.DIB.BitDepth;
					// Bit depth times pixel count, in bytes. Example: a 1-bit 2550x3300 page gives
					// 1,051,875.
					imageSize = (int)(((long)loadPage.DIB.BitDepth * loadPage.DIB.Width * loadPage.DIB.Height + 7) / 8);

					g.Dispose();
				}
			}
			// Cleanup unused memory
			System.GC.Collect();
			// Waiting for finalizers and then collecting again also reclaims objects released by
			// those finalizers.
			System.GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}

		private ImGearThumbnailCtl GetParentCtl()
		{
			return parentCtl;
		}

		private void OnRightMouseButton(MouseEventArgs e)
		{
			// Only the right button opens the magnifier, and only when the parent enables
			// ShowMagnify.
			if (MouseButtons.Right == e.Button)
			{
				ImGearThumbnailCtl parent = this.GetParentCtl();

				if (parent != null && parent.ShowMagnify)
				{
					ImGearPage page = this.Page;
					if (page == null && this.Source != null)
					{
						using (System.IO.FileStream fileStream = (Source.File as ImGearLocalFile).OpenToRead())
						{
							page = ImGearFileFormats.LoadPageFromStream(fileStream, 0);
						}
					}

					System.Drawing.Point pt = new System.Drawing.Point(e.X, e.Y);
					pt = this.PointToScreen(pt);
					// The magnifier is the thumbnail bitmap scaled by ZoomFactor. Example: 70x91
					// at 3.0 gives a 210x273 window.
					ThumbnailMagnifier thumbnailMagnifier =
					  new ThumbnailMagnifier(page, pt, (int)(picture.Width * parent.ZoomFactor), (int)(picture.Height * parent.ZoomFactor));
					// Blocks until the magnifier closes on release of the right button.
					thumbnailMagnifier.ShowDialog();

				}
			}
		}
		#endregion
		#region event overrides

		/// <summary>
		/// Override the canvas window call to OnPaint to redraw the canvas according to appropriate changed data
		/// </summary>
		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			// Drawing is composed off-screen and copied in one call. The inset steps must match
			// UpdateVisuals so the picture fits the area it was scaled to.
			ImGearThumbnailCtl parent = GetParentCtl();

			Rectangle rect = this.Bounds;

			rect.X = 0;
			rect.Y = 0;

			Bitmap bitmap = new System.Drawing.Bitmap(rect.Width, rect.Height, e.Graphics);

			System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);

			// Fill background of thumbnail window
			e.Graphics.FillRectangle(new System.Drawing.SolidBrush(parent.BackColor), rect);

			// Draw beveled look of parent
			if (parent.Flat == false)
			{
				// The shadow is drawn shifted by ShadowWidth, and the face drawn after it covers
				// all but its right and bottom strips.
				rect.X += parent.ShadowWidth;
				rect.Y += parent.ShadowWidth;
				rect.Width -= parent.ShadowWidth;
				rect.Height -= parent.ShadowWidth;

				// Draw shadow
				g.FillRectangle(SystemBrushes.ControlDark, rect);

				rect.Offset(-parent.ShadowWidth, -parent.ShadowWidth);
			}

			g.FillRectangle(new System.Drawing.SolidBrush(GetBackColor()), rect);

			rect.X += parent.BorderWidth;
			rect.Y += parent.BorderWidth;
			rect.Width -= 2 * parent.BorderWidth;
			rect.Height -= 2 * parent.BorderWidth;

			g.FillRectangle(new System.Drawing.SolidBrush(GetBackColor()), rect);

			rect.X += parent.Interior;
			rect.Y += parent.Interior;
			rect.Width -= 2 * parent.Interior;
			rect.Height -= 2 * parent.Interior;

			Rectangle pictureRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);

			if (parent.ShowTitles == true)
			{
				pictureRect.Height -= parent.TitleHeight;

				Rectangle captionRect = new Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
				captionRect.Y = captionRect.Bottom - parent.TitleHeight;
				captionRect.Height = parent.TitleHeight;

				StringFormat stringFormat = StringFormat.GenericDefault;

				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				g.DrawString(title, parent.TitleFont, new System.Drawing.SolidBrush(GetForeColor()), captionRect, stringFormat);
			}

			if (picture != null)
			{
				Rectangle newRect = pictureRect;
				newRect.Size = picture.Size;
				// Centres the bitmap in the picture area. Example: 70 wide in 86 leaves an 8-pixel
				// margin on each side.
				newRect.X = pictureRect.X + (pictureRect.Width - newRect.Width) / 2;
				newRect.Y = pictureRect.Y + (pictureRect.Height - newRect.Height) / 2;

				g.DrawImage(picture, newRect);

				// Without a picture, the off-screen bitmap (title included) is never copied, so
				// only the parent's background shows.
				e.Graphics.DrawImage(bitmap, 0, 0);
			}

			g.Dispose();
			bitmap.Dispose();

			base.OnPaint(e);
		}
		private void ImGearThumbnailItem_MouseDown(object sender, MouseEventArgs e)
		{
			OnRightMouseButton(e);
		}
		#endregion

		#region IImGearThumbnailItem Members

		/// <summary>
		/// Forwards to Control.Update, which paints any invalidated region synchronously.
		/// </summary>
		void IImGearThumbnailItem.Update()
		{
			this.Update();
		}
		#endregion
	}

	/// <summary>
	/// Borderless, topmost window that shows a page enlarged, centred on the click point, and
	/// closes when the right button is released.
	/// </summary>
	internal class ThumbnailMagnifier : System.Windows.Forms.Form
	{
		private ImGearPageView imGearPageView;
		private System.ComponentModel.Container components = null;

		private ThumbnailMagnifier()
		{
			InitializeComponent();
		}

		/// <summary>
		/// ImGearThumbnailMagnifier constructor used to display the magnifier window to view a file
		/// Note: always call with default initialization of component
		/// </summary>
		/// <param name="page">Valid ImGearPage</param>
		public ThumbnailMagnifier(ImGearPage page, System.Drawing.Point pt, int sizeX, int sizeY)
			: this()
		{
			// Set the size of the magnifier window in pixels for x and y width
			this.Width = sizeX;
			this.Height = sizeY;

			// Assign the page object to the passive window
			imGearPageView.Page = page;

			// Position the window at the location the mouse click event was captured at
			this.Left = pt.X - this.Width / 2;
			// Centres the window on the click. Example: a click at x 500 with width 210 gives Left
			// 395.
			this.Top = pt.Y - this.Height / 2;
			// The page view fills the form and receives the mouse events, so its MouseUp is routed
			// here.
			imGearPageView.MouseUp += new MouseEventHandler(imGearPageView_MouseUp);
		}

		private void imGearPageView_MouseUp(object sender, MouseEventArgs e)
		{
			// pass along to form
			OnMouseUp(sender, e);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.imGearPageView = new ImageGear.Windows.Forms.ImGearPageView();
			this.SuspendLayout();
			// 
			// imGearPageView
			// 
			this.imGearPageView.Display = null;
			this.imGearPageView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imGearPageView.Location = new System.Drawing.Point(0, 0);
			this.imGearPageView.Name = "imGearPageView";
			this.imGearPageView.Page = null;
			this.imGearPageView.Size = new System.Drawing.Size(10, 10);
			this.imGearPageView.TabIndex = 1;
			// 
			// ThumbnailMagnifier
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(10, 10);
			this.ControlBox = false;
			this.Controls.Add(this.imGearPageView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ThumbnailMagnifier";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "ThumbnailMagnifier";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ThumbnailMagnifier_Load);
			this.ResumeLayout(false);
		}
		#endregion

		private void OnMouseUp(object sender, MouseEventArgs e)

			// For events raised by imGearPageView
		{
			// Only the right button closes the window, matching the press that opened it.
			if (e.Button == MouseButtons.Right)
			{
				Close();
			}
		}

		private void ThumbnailMagnifier_Load(object sender, System.EventArgs e)
		{
			// Capturing the mouse delivers the release of the still-held right button to the page
			// view even outside the window.
			imGearPageView.Capture = true;
		}
	}
}

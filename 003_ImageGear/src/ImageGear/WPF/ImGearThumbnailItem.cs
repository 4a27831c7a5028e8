using System;
using System.Windows;
using System.Windows.Media.Imaging;
using ImageGear.Core;
using ImageGear.Processing;
using ImageGear.Display;
using ImageGear.ART;
using System.Windows.Media;
using ImageGear.Formats;
using System.IO;
using ImageGear.Windows.Forms;

namespace ImageGear.WPF
{
	#region ImGearThumbnailItem Class
	/// <summary>
	/// Represents a thumbnail's inner data.
	/// Holds the page loaded for this thumbnail and some options.
	/// </summary>
	public class ImGearThumbnailItem : DependencyObject
	{
		#region Private Data
		private int size;

		private int bitDepth;
		private int pageNumber;
		private ImGearLoadingSelection source;
		private ImGearFormats format;
		private ImGearPage page;

		private ImGearThumbnailCtl parent;

		private ART.ImGearARTPage artPage;

		private BitmapSource image;

		private ImGearThumbnailItem()
		{
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearThumbnailItem"/> class.
		/// </summary>
		/// <param name="parent">The parent <see cref="ImGearThumbnailCtl"/>.</param>
		/// <param name="loadingSelection">The loading selection for the thumbnail image.</param>
		/// <param name="title">The thumbnail title.</param>
		/// <param name="pageNumber">The image page number.</param>
		public ImGearThumbnailItem(ImGearThumbnailCtl parent, ImGearLoadingSelection loadingSelection, string title, int pageNumber) :
			this()
		{
			this.source = loadingSelection;
			this.format = loadingSelection.Format;
			this.Title = title;
			this.parent = parent;
			this.pageNumber = pageNumber;
			RefreshColors();
			Reload();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ImGearThumbnailItem"/> class.
		/// </summary>
		/// <param name="parent">The parent <see cref="ImGearThumbnailCtl"/>.</param>
		/// <param name="pageToLoad">The specified page.</param>
		/// <param name="title">The thumbnail title.</param>
		/// <param name="pageNumber">The image page number.</param>
		/// <param name="format">The image format.</param>
		public ImGearThumbnailItem(ImGearThumbnailCtl parent, ImGearPage pageToLoad, string title, int pageNumber, ImGearFormats format) :
			this()
		{
			this.page = pageToLoad;
			this.Title = title;
			this.parent = parent;
			this.pageNumber = pageNumber;
			this.format = format;

			RefreshColors();
			Reload();			
		}
		#endregion

		#region Dependency Properties

		/// <summary>
		/// Identifies the <see cref="Title"/> dependency property.
		/// </summary>
        public static readonly DependencyProperty TitleProperty =
			DependencyProperty.Register("Title", typeof(string), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(""));

		/// <summary>
		/// Identifies the <see cref="Selected"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SelectedProperty =
			DependencyProperty.Register("Selected", typeof(bool), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnColorsChanged)));

		/// <summary>
		/// Identifies the <see cref="Highlighted"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HighlightedProperty =
			DependencyProperty.Register("Highlighted", typeof(bool), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(false, new PropertyChangedCallback(OnColorsChanged)));

		/// <summary>
		/// Identifies the <see cref="HighlightForeColor"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HighlightForeColorProperty =
			DependencyProperty.Register("HighlightForeColor", typeof(Color), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(Colors.Transparent, new PropertyChangedCallback(OnColorsChanged)));

		/// <summary>
		/// Identifies the <see cref="HighlightBackColor"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty HighlightBackColorProperty =
			DependencyProperty.Register("HighlightBackColor", typeof(Color), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(Colors.Transparent, new PropertyChangedCallback(OnColorsChanged)));

		private static readonly DependencyProperty CurrentBackgroundProperty =
			DependencyProperty.Register("CurrentBackground", typeof(Brush), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(null));

		private static readonly DependencyProperty CurrentForegroundProperty =
			DependencyProperty.Register("CurrentForeground", typeof(Brush), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(null));

		/// <summary>
		/// Identifies the <see cref="PrivateData"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty PrivateDataProperty =
			DependencyProperty.Register("PrivateData", typeof(object), typeof(ImGearThumbnailItem),
			new FrameworkPropertyMetadata(null));

		#endregion

		/// <summary>
		/// Reloads this instance.
		/// </summary>
		public void Reload()
		{
			LoadSelectedPage();
		}

		/// <summary>
		/// Builds the thumbnail bitmap at the parent's ImageSize and 72 dpi; any annotations are
		/// burned into a copy of the page first so that they appear on the preview.
		/// </summary>
		internal void LoadSelectedPage()
		{
            ImGearPage localPage = null;

			// When the item came from a loading selection, every read of Page opens the file and
			// decodes the page again.
			localPage = this.Page;
			if (localPage != null)
			{
                const int dpiX = 72;
                const int dpiY = 72;

                int nWidth = (int)ParentCtl.ImageSize.Width;
                int nHeight = (int)ParentCtl.ImageSize.Height;

                // 1-bit images use bilinear interpolation, and all others use bicubic.
                ImageGear.Processing.ImGearInterpolations nInterpolation = localPage.DIB.BitDepth == 1 ? ImGearInterpolations.BILINEAR : ImGearInterpolations.BICUBIC;

				// ART annotations are loaded only once and then reused on later reloads.
				if (this.artPage == null)
				{
                    artPage = ART.ImGearART.LoadPage(localPage);
				}

				if (artPage == null)
				{
                    image = parent._bitmapSourceConverter.ThumbnailFromImGearPage(localPage,nWidth, nHeight, Colors.Transparent, dpiX, dpiY,
                        ImGearInterpolationOptions.GetDefault(nInterpolation));
				}
				else
				{
					ImageGear.Display.ImGearPageDisplay v = new ImGearPageDisplay(localPage, artPage);
                    ImGearPage burnInPage = ART.ImGearART.BurnIn(localPage, artPage, ART.ImGearARTBurnInOptions.ALL, null);
                    image = parent._bitmapSourceConverter.ThumbnailFromImGearPage(burnInPage, nWidth, nHeight, Colors.Transparent, dpiX, dpiY,
                        ImGearInterpolationOptions.GetDefault(nInterpolation));
				}

                bitDepth = localPage.DIB.BitDepth;
                // Counted in bits, for example 24 x 1000 x 800 = 19,200,000. This is an int, so
                // very large pages can overflow it.
                size = localPage.DIB.BitDepth * localPage.DIB.Width * localPage.DIB.Height;
			}

            // Forces a full collection, so the pages decoded for this thumbnail and their
            // finalizers are released now rather than later.
            System.GC.Collect();
            System.GC.WaitForPendingFinalizers();
            System.GC.Collect();
		}

        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public ImGearThumbnailCtl ParentCtl
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// Gets the thumbnail image.
		/// </summary>
		/// <value>The image.</value>
		public BitmapSource Image
		{
			get
			{
				return image;
			}
		}

		/// <summary>
		/// Gets or sets the ART page.
		/// </summary>
		/// <value>The ART page.</value>
		public ART.ImGearARTPage ArtPage
		{
			get
			{
				return artPage;
			}
			set
			{
                artPage = value;
			}
		}

		/// <summary>
		/// Gets the page.
		/// </summary>
		/// <value>The page.</value>
		public ImGearPage Page
		{
			get
			{
				ImGearPage loadedPage;
				if (page != null)
				{
					return page;
				}
				else if (source != null)
				{
					using (FileStream fs = ((ImGearLocalFile)source.File).OpenToRead())
					{
						loadedPage = ImGearFileFormats.LoadPage(fs, pageNumber);
					}
				}
				else
				{
					return null;
				}

				return loadedPage;
			}
		}

		/// <summary>
		/// Gets or sets the title.
		/// </summary>
		/// <value>The title.</value>
		public string Title
		{
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ImGearThumbnailItem"/> is selected.
		/// </summary>
		/// <value><c>true</c> if selected; otherwise, <c>false</c>.</value>
		public bool Selected
		{
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
		}

		/// <summary>
		/// Called when colors changed.
		/// </summary>
		/// <param name="d">The DependencyObject.</param>
		/// <param name="e">DependencyPropertyChangedEventArgs.</param>
		static void OnColorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
            ((ImGearThumbnailItem)d).RefreshColors();
		}

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ImGearThumbnailItem"/> is highlighted.
		/// </summary>
		/// <value><c>true</c> if highlighted; otherwise, <c>false</c>.</value>
		public bool Highlighted
		{
            get { return (bool)GetValue(HighlightedProperty); }
            set { SetValue(HighlightedProperty, value); }
		}

		/// <summary>
		/// Gets or sets the highlighted fore color.
		/// </summary>
		/// <value>The highlighted fore color.</value>
		public Color HighlightForeColor
		{
            get { return (Color)GetValue(HighlightForeColorProperty); }
            set { SetValue(HighlightForeColorProperty, value); }
		}

		/// <summary>
		/// Gets or sets the highlighted back color.
		/// </summary>
		/// <value>The highlighted back color.</value>
		public Color HighlightBackColor
		{
            get { return (Color)GetValue(HighlightBackColorProperty); }
            set { SetValue(HighlightBackColorProperty, value); }
		}
		/// <summary>
		/// Priority runs from default, to selection, to highlight. An item's own highlight colours
		/// win over the parent's, and Transparent means none is set.
		/// </summary>
		internal void RefreshColors()
		{
            // Default background: a faint green tint at alpha 20 of 255.
            Color backgroundColor = Color.FromArgb(20, 0, 50, 0);
            Color foregroundColor = Color.FromArgb(255, 0, 0, 0);

			if (Selected)
			{
				backgroundColor = ParentCtl.SelectionBackColor;
				foregroundColor = ParentCtl.SelectionForeColor;
			}

			if (Highlighted)
			{
				if (HighlightBackColor != Colors.Transparent)
				{
					backgroundColor = HighlightBackColor;
				}
				else
				{
					backgroundColor = ParentCtl.HighlightBackColor;
				}

				if (HighlightForeColor != Colors.Transparent)
				{
					foregroundColor = HighlightForeColor;
				}
				else
				{
					foregroundColor = ParentCtl.HighlightForeColor;
				}
			}

            // A Transparent result falls back to the parent's own brush.
            SetValue(CurrentBackgroundProperty, backgroundColor == Colors.Transparent ?
				ParentCtl.Background : new SolidColorBrush(backgroundColor));
            SetValue(CurrentForegroundProperty, foregroundColor == Colors.Transparent ?
				ParentCtl.Foreground : new SolidColorBrush(foregroundColor));
		}

		/// <summary>
		/// Gets the current background.
		/// </summary>
		/// <value>The current background.</value>
		public Brush CurrentBackground
		{
            get { return (Brush)GetValue(CurrentBackgroundProperty); }
		}

		/// <summary>
		/// Gets the current foreground.
		/// </summary>
		/// <value>The current foreground.</value>
		public Brush CurrentForeground
		{
            get { return (Brush)GetValue(CurrentForegroundProperty); }
		}

		/// <summary>
		/// Gets or sets the private data.
		/// </summary>
		/// <value>The private data.</value>
		public object PrivateData
		{
			get
			{
				return GetValue(PrivateDataProperty);
			}
			set
			{
				SetValue(PrivateDataProperty, value);
			}
		}


		/// <summary>
		/// Gets Image width*height*bitdepth.
		/// </summary>
		/// <value>The image size.</value>
		public int ImageSize
		{
			get
			{
				return size;
			}
		}

		/// <summary>
		/// Gets Image bitdepth
		/// </summary>
		/// <value>The bit depth.</value>
		public int BitDepth
		{
			get
			{
				return bitDepth;
			}
		}

		/// <summary>
		/// Gets page number
		/// </summary>
		/// <value>The page number.</value>
		public int PageNumber
		{
			get
			{
				return pageNumber;
			}
		}

		/// <summary>
		/// Gets image source.
		/// </summary>
		/// <value>The source.</value>
		public ImGearLoadingSelection Source
		{
			get
			{
				return source;
			}
		}

		/// <summary>
		/// Gets image format.
		/// </summary>
		/// <value>The format.</value>
        public ImGearFormats Format
        {
            get
            {
                return format;
            }
        }
	}
	#endregion ImGearThumbnailItem Class
}

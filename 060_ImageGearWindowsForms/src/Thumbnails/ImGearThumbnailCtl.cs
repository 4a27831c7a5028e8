/*
 * Shows a scrolling grid of thumbnail items in a Windows Forms user control, filled from image
 * files, whole directories, documents or single pages, with click, rubber-band and drag-and-drop
 * selection and optional sorting. Every add path ends in PrvAddItem, which moves the work to the
 * UI thread, wires the item's mouse events, appends it to the items list and places it. The order
 * of that list is the layout order, and SortItems reorders it in place. Directory loads run
 * asynchronously through BeginInvoke and raise a counter; while it is nonzero, the panel mouse
 * handlers skip rubber-band selection. Appearance setters either refresh every item through
 * UpdateAllItems or recompute the grid through SetItemLocation. The nested Selection class draws
 * the rubber band as a translucent topmost form, DragDropItems starts outgoing drags of source
 * file paths, and two comparers feed List.Sort.
 */
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Windows.Forms;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ImageGear.Windows.Forms.Thumbnails
{
	/// <summary>
	/// Class ImGearThumbnailCtl contains the properties and methods that represent the thumbnail windows.  
	/// </summary>
	/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/*' />
	public class ImGearThumbnailCtl : UserControl, IImGearThumbnailCtl
	{


		/// <summary>
		/// The same items are also children of listPanel; the order of this list, not the order of
		/// the panel's children, decides each item's cell in SetItemLocation.
		/// </summary>
		private List<ImGearThumbnailItem> items = new List<ImGearThumbnailItem>();
		/// <summary>
		/// One instance is reused for every rubber-band gesture; its Begin method replaces the
		/// instance's item list with a reference to this control's list.
		/// </summary>
		private Selection selection = new Selection();
		/// <summary>
		/// Tracks whether an item press may still start a drag, and whether a drag started here is
		/// in progress, so this control can refuse its own drop.
		/// </summary>
		private DragDropItems dragDropItems = new DragDropItems();
		/// <summary>
		/// Item size in pixels, pushed to every existing item by SetItemWidth and SetItemHeight
		/// when the property changes.
		/// </summary>
		private int itemWidth = 100;
		private int itemHeight = 100;
		/// <summary>
		/// Horizontal gap after each item and vertical gap after each row, both in pixels, added in
		/// SetItemLocation.
		/// </summary>
		private int xSpacing = 20;
		private int ySpacing = 20;
		private int borderWidth = 3;
		private int titleHeight = 40;
		/// <summary>
		/// Also enters the row-wrap test in SetItemLocation, so a wider shadow can push an item
		/// onto the next row.
		/// </summary>
		private int shadowWidth = 3;
		private bool flat;
		private bool showTitles = true;
		/// <summary>
		/// When false, file loading adds only page 0 of a multi-page file.
		/// </summary>
		private bool allPages = true;
		private bool showMagnify = true;
		/// <summary>
		/// Kept between 1 and 50 by the ZoomFactor setter.
		/// </summary>
		private float zoomFactor = 2.5f;
		private bool multiSelect = true;
		private Color selectionBackColor;
		private Color selectionForeColor;
		private int interior = 1;
		private ImGearDragDropOptions dragDropOptions;
		private Color highlightBackColor;
		private Color highlightForeColor;
		/// <summary>
		/// Backing value for the overridden AutoScroll. Panel scrolling is switched off on each
		/// rubber-band press and restored from this value on release.
		/// </summary>
		private bool vertScrollBar;
		private bool autoFocus;
		/// <summary>
		/// First item's offset inside the panel; leftMargin is also the x position of every new
		/// row.
		/// </summary>
		private int leftMargin = 20;
		private int topMargin = 20;
		/// <summary>
		/// Consulted only when sort is UserSort.
		/// </summary>
		private System.Collections.IComparer sortComparer;
		/// <summary>
		/// Last sort option set; it is reapplied after each append and each drop.
		/// </summary>
		private ImGearSortOptions sort;
		/// <summary>
		/// Number of DirectoryAppend calls still running. It is incremented on the caller's thread
		/// and decremented on the worker thread. While it is nonzero, rubber-band selection is
		/// skipped.
		/// </summary>
		private int nDirsLoadingAsynchronously;
		private System.ComponentModel.IContainer components;
		private ThumbPanel listPanel;
		/// <summary>
		/// Last mouse position reported to item_MouseMove or item_MouseDown, in item coordinates; a
		/// move event with the same position is ignored.
		/// </summary>
		private Point lastLocationOnMouseMove;


		/// <summary>
		/// Constructor for Thumbnail component
		/// </summary>
		public ImGearThumbnailCtl()
			: base()
		{
			// Creates listPanel, so every property that reads or writes listPanel depends on this
			// call having run.
			this.InitializeComponent();
		}


		/// <summary>
		/// Only the designer container is disposed here; listPanel and its item children are child
		/// controls and are released by the base Control disposal.
		/// </summary>
		protected override void
			Dispose(
			bool disposing
			)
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


		/// <summary>
		/// Designer-style setup. The panel fills the control, and each of its mouse events is
		/// relayed to this control's own On* methods, so client handlers on the control see clicks
		/// and moves over the panel. The drag-and-drop events are attached to the control itself.
		/// </summary>
		private void InitializeComponent()
		{
			this.listPanel = new ThumbPanel();
			this.SuspendLayout();
			// 
			// listPanel
			// 
			this.listPanel.AutoScroll = true;
			this.listPanel.BackColor = System.Drawing.SystemColors.Window;
			this.listPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.listPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listPanel.Location = new System.Drawing.Point(0, 0);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(358, 310);
			this.listPanel.TabIndex = 0;
			this.listPanel.ClientSizeChanged += new System.EventHandler(this.listPanel_SizeChanged);
			this.listPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseUp);
			this.listPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseMove);
			this.listPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseDown);
			this.listPanel.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseClick);
			this.listPanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseDoubleClick);
			this.listPanel.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.listPanel_MouseWheel);
			this.listPanel.Click += new System.EventHandler(this.listPanel_Click);
			this.listPanel.DoubleClick += new System.EventHandler(this.listPanel_DoubleClick);
			this.listPanel.MouseEnter += new System.EventHandler(this.listPanel_MouseEnter);
			this.listPanel.MouseHover += new System.EventHandler(this.listPanel_MouseHover);
			this.listPanel.MouseLeave += new System.EventHandler(this.listPanel_MouseLeave);
			this.listPanel.MouseCaptureChanged += new System.EventHandler(this.listPanel_MouseCaptureChanged);
			// 
			// ThumbnailCtl
			// 
			this.AllowDrop = true;
			this.AutoScroll = true;
			this.Controls.Add(this.listPanel);
			this.Name = "ThumbnailCtl";
			this.Size = new System.Drawing.Size(358, 310);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragEnter);
			this.DragLeave += new System.EventHandler(this.ThumbnailCtl_DragLeave);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragDrop);
			this.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.ThumbnailCtl_QueryContinueDrag);
			this.DragOver += new System.Windows.Forms.DragEventHandler(this.ThumbnailCtl_DragOver);
			this.ResumeLayout(false);

		}


		#region - Appearance Properties -
		/// <summary>
		/// Font property
		/// </summary>
		[Browsable(false)]
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
			}
		}


		/// <summary>
		/// ForeColor property
		/// </summary>
		[Browsable(false)]
		public override Color ForeColor
		{
			get
			{
				return base.ForeColor;
			}
			set
			{
				base.ForeColor = value;
			}
		}


		/// <summary>
		/// RightToLeft property
		/// </summary>
		[Browsable(false)]
		public override RightToLeft RightToLeft
		{
			get
			{
				return base.RightToLeft;
			}
			set
			{
				base.RightToLeft = value;
			}
		}


		/// <summary>
		/// BackColor property
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof(Color), "Window")]
		public override Color BackColor
		{
			// The color is stored on the panel, not on this control, which is why its designer
			// default matches the panel's Window color.
			get
			{
				return listPanel.BackColor;
			}
			set
			{
				listPanel.BackColor = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}


		/// <summary>
		/// BorderStyle property
		/// </summary>
		[Category("Appearance")]
		public BorderStyle BorderStyle
		{
			get
			{
				return listPanel.BorderStyle;
			}
			set
			{
				listPanel.BorderStyle = value;
			}
		}


		/// <summary>
		/// TitleFont property
		/// </summary>
		[Category("Appearance")]
		public Font TitleFont
		{
			// Shares its storage with the base Font, so setting either property changes both, but
			// only this setter refreshes the items.
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}


		/// <summary>
		/// ItemWidth property
		/// </summary>
		[Category("Items")]
		[Description("Width of Thumbnail item.")]
		public int ItemWidth
		{
			get
			{
				return itemWidth;
			}
			// Resizes every existing item, then re-lays out the grid, because the wrap test
			// depends on item width.
			set
			{
				itemWidth = value;
				SetItemWidth();
			}
		}


		/// <summary>
		/// ItemHeight property
		/// </summary>
		[Category("Items")]
		[Description("Height of Thumbnail item.")]
		public int ItemHeight
		{
			get
			{
				return itemHeight;
			}
			set
			{
				itemHeight = value;
				SetItemHeight();
			}
		}


		/// <summary>
		/// XSpacing property
		/// </summary>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/XSpacing/*' />
		[Category("Appearance")]
		[Description("Space between Thumbnail items horizontally.")]
		public int XSpacing
		{
			get
			{
				return xSpacing;
			}
			// Spacing changes only positions, so items are moved but not redrawn.
			set
			{
				xSpacing = value;
				SetItemLocation();
			}
		}


		/// <summary>
		/// YSpacing property
		/// </summary>
		[Category("Appearance")]
		[Description("Space between Thumbnail items vertically.")]
		public int YSpacing
		{
			get
			{
				return ySpacing;
			}
			set
			{
				ySpacing = value;
				SetItemLocation();
			}
		}


		/// <summary>
		/// BorderWidth property
		/// </summary>
		[Category("Items")]
		[Description("Width of border for the displayed image for Thumbnail item.")]
		public int BorderWidth
		{
			get
			{
				return borderWidth;
			}
			set
			{
				// Border, title, shadow, flat and interior changes all go through LayoutOnly,
				// which lets each item recompute its own geometry.
				borderWidth = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}


		/// <summary>
		/// TitleHeight property
		/// </summary>
		[Category("Items")]
		[Description("Height of thumbnail title.")]
		public int TitleHeight
		{
			get
			{
				return titleHeight;
			}
			set
			{
				titleHeight = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}


		/// <summary>
		/// ShadowWidth property
		/// </summary>
		[Category("Items")]
		[Description("Shadow width of Thumbnail item.")]
		public int ShadowWidth
		{
			get
			{
				return shadowWidth;
			}
			set
			{
				shadowWidth = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}


		/// <summary>
		/// Flat property
		/// </summary>
		[Category("Items")]
		[Description("Indicates if thumbnail has flat appearance.")]
		public bool Flat
		{
			get
			{
				return flat;
			}
			set
			{
				flat = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}


		/// <summary>
		/// ShowTitles property
		/// </summary>
		[Category("Items")]
		[Description("Indicates if the title of Thumbnail item is visible.")]
		public bool ShowTitles
		{
			get
			{
				return showTitles;
			}
			set
			{
				showTitles = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}



		/// <summary>
		/// AllPages property
		/// </summary>
		[Category("Items")]
		[Description("Specifies whether to display thumbnails for each page or just the first page of multi-page form when loading files.")]
		public bool AllPages
		{
			get
			{
				return allPages;
			}
			// Read only while files are loading; thumbnails that already exist are left unchanged.
			set
			{
				allPages = value;
			}
		}


		/// <summary>
		/// Count property
		/// </summary>
		[Browsable(false)]
		[Description("Returns the number of currently displayed Thumbnail items.")]
		public int Count
		{
			get
			{
				return items.Count;
			}
		}


		/// <summary>
		/// ShowMagnify property
		/// </summary>
		[Category("Behavior")]
		[Description("")]
		public bool ShowMagnify
		{
			get
			{
				return showMagnify;
			}
			set
			{
				showMagnify = value;
			}
		}


		/// <summary>
		/// ZoomFactor property
		/// </summary>
		[Category("Behavior")]
		[Description("")]
		public float ZoomFactor
		{
			get
			{
				return zoomFactor;
			}
			set
			{
				// Clamps the zoom factor: 0.5 becomes 1.0, 80 becomes 50, and 2.5 is kept.
				float z = value;
				if (value < 1.0f)
					z = 1.0f;
				if (value > 50.0f)
					z = 50.0f;
				zoomFactor = z;
			}
		}


		/// <summary>
		/// MultiSelect property
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the user can select multiple Thumbnail items at the same time.")]
		public bool MultiSelect
		{
			get
			{
				return multiSelect;
			}
			set
			{
				multiSelect = value;
			}
		}


		/// <summary>
		/// SelectionBackColor property
		/// </summary>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/SelectionBackColor/*' />
		[Category("Items")]
		[Description("Background color used for the Title of selected Thumbnail item.")]
		public Color SelectionBackColor
		{
			get
			{
				return selectionBackColor;
			}
			set
			{
				selectionBackColor = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}


		/// <summary>
		/// SelectionForeColor property
		/// </summary>
		[Category("Items")]
		[Description("Foreground color used for the Title of selected Thumbnail item.")]
		public Color SelectionForeColor
		{
			get
			{
				return selectionForeColor;
			}
			set
			{
				selectionForeColor = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}




		/// <summary>
		/// Interior property
		/// </summary>
		[Category("Appearance")]
		[Description("Sets or returns style of the thumbnails interior.")]
		public int Interior
		{
			get
			{
				return interior;
			}
			set
			{
				interior = value;
				UpdateAllItems(ItemUpdateOptions.LayoutOnly);
			}
		}


		/// <summary>
		/// Determines whether the user can drag and/or drop thumbnails from\to ThumbnailControl.
		/// </summary>
		[Category("Behavior")]
		[Description("Determines whether the user can drag and/or drop thumbnails from\\to ThumbnailControl.")]
		public ImGearDragDropOptions DragDropOptions
		{
			get
			{
				return dragDropOptions;
			}
			// Read by all four drag handlers. None blocks both directions, Drag refuses incoming
			// drops, and Drop cancels outgoing drags.
			set
			{
				dragDropOptions = value;
			}
		}


		/// <summary>
		/// Background color used for the Title of highlighted Thumbnail item.
		/// </summary>
		[Category("Items")]
		[Description("Background color used for the Title of highlighted Thumbnail item.")]
		public Color HighlightBackColor
		{
			get
			{
				return highlightBackColor;
			}
			set
			{
				highlightBackColor = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}



		/// <summary>
		/// Gets or sets the foreground color used for the Title of highlighted Thumbnail item.
		/// </summary>
		[Category("Items")]
		[Description("Foreground color used for the Title of highlighted Thumbnail item.")]
		public Color HighlightForeColor
		{
			get
			{
				return highlightForeColor;
			}
			set
			{
				highlightForeColor = value;
				UpdateAllItems(ItemUpdateOptions.ColorsOnly);
			}
		}


		/// <summary>
		/// Gets or sets a value indicating whether the container automatically enables horizontal and\or vertical scrolling as needed.
		/// </summary>
		[Category("Appearance")]
		[Description("Gets or sets a value indicating whether the container automatically enables horizontal and\\or vertical scrolling as needed.")]
		public override bool AutoScroll
		{
			// Returns the stored value, not the panel's live setting, which is false for the
			// duration of a rubber-band gesture.
			get
			{
				return vertScrollBar;
			}
			set
			{
				vertScrollBar = value;
				listPanel.AutoScroll = value;
			}
		}


		/// <summary>
		/// LeftMargin property
		/// </summary>
		[Category("Appearance")]
		[Description("Sets or returns padding between left border of contol and thumbnails.")]
		public int LeftMargin
		{
			get
			{
				return leftMargin;
			}
			set
			{
				leftMargin = value;
				SetItemLocation();
			}
		}



		/// <summary>
		/// TopMargin property
		/// </summary>
		[Category("Appearance")]
		[Description("Sets or returns padding between top border of contol and thumbnails.")]
		public int TopMargin
		{
			get
			{
				return topMargin;
			}
			set
			{
				topMargin = value;
				SetItemLocation();
			}
		}


		/// <summary>
		/// AutoFocus property
		/// </summary>
		[Category("Behavior")]
		[Description("Sets or decides the Thumbnail control to automaticaly receive focus if the mouse is over.")]
		public bool AutoFocus
		{
			get
			{
				return autoFocus;
			}
			set
			{
				autoFocus = value;
			}
		}


		/// <summary>
		/// Sort property
		/// </summary>
		[Category("Items")]
		[Description("Specifies sorting by name if set to ascending or descending or user defined sorting.")]
		public ImGearSortOptions Sort
		{
			get
			{
				return sort;
			}
			// Goes through SortItems, which stores the option and reorders at once; None is stored
			// but leaves the current order in place.
			set
			{
				SortItems(value);
			}
		}


		/// <summary>
		/// Returns or Sets user defined IComparer.
		/// </summary>
		[Browsable(false)]
		[Description("Returns or Sets user defined IComparer.")]
		public System.Collections.IComparer SortComparer
		{
			get
			{
				return sortComparer;
			}
			set
			{
				sortComparer = value;
			}
		}
		#endregion


		/// <summary>
		/// Adds image file to the current thumbnails.
		/// </summary>
		/// <param name="loadSelection">File whose thumbnails are to be appended to current thumbnails.</param>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/FileAppend/*' />
		[Description("Adds image file to the current thumbnails.")]
		public void FileAppend(ImGearLoadingSelection loadSelection)
		{
			// Sorts after every single file, unlike the directory path, which sorts once at the
			// end.
			this.PrvFileAppend(loadSelection);
			SortItems(sort);
		}


		/// <summary>
		/// Adds image files to the current thumbnails.
		/// </summary>
		/// <param name="loadSelection">File whose thumbnails are to be appended to current thumbnails.</param>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/FileAppend/*' />
		[Description("Adds image file to the current thumbnails.")]
		private void PrvFileAppend(ImGearLoadingSelection loadSelection)
		{
			// Runs on the UI thread for direct calls and drops, and on a worker thread for
			// directory loads, so the disposal check keeps a late worker from creating items.
			if (this.IsDisposed)
				return;

			// Any exception while opening the file, counting pages or building items ends
			// processing of this file without reporting it; items added before the exception stay
			// in the list.
			try
			{
				// The cast requires the selection's file to be a local file; any other file type
				// throws and ends in the catch.
				using (var stream = ((ImGearLocalFile)loadSelection.File).OpenToRead())
				{
					// If the count is zero, the loop does not run and nothing is added.
					int pageCount = ImGearFileFormats.GetPageCount(stream, loadSelection.Format);
					// ItemBeforeLoad is raised once per file, with page index 0 and no page, so a
					// handler that sets Skip drops every page of the file.
					ImGearThumbnailBeforeLoadEventArgs beforeLoad = new ImGearThumbnailBeforeLoadEventArgs(loadSelection, null, 0, false);
					OnItemBeforeLoad(this, beforeLoad);
					if (beforeLoad.Skip)
						return;

					// With AllPages false, the loop breaks at page 1, so only page 0 is added.
					for (int page = 0; page < pageCount; page++)
					{
						ImGearThumbnailItem item = new ImGearThumbnailItem(this, loadSelection, loadSelection.File.Path, page);
						if (!AllPages && page > 0)
							break;

						// The suffix uses the zero-based index, so the third page of a three-page
						// file gets ", page 2"; single-page files keep their title unchanged.
						if (pageCount != 1)
							item.Title = item.Title + ", page " + page;

						// ItemAfterLoad is raised here with a null page, and ItemAfterCreate fires
						// before the Skip check, so its subscribers can receive items that are
						// never added.
						ImGearThumbnailAfterLoadEventArgs afterLoad = new ImGearThumbnailAfterLoadEventArgs(null, false);
						OnItemAfterLoad(this, afterLoad);
						OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(item));
						if (!afterLoad.Skip)
						{
							PrvAddItem(item);
							// Only on the UI thread. On a worker thread, PrvAddItem marshals to
							// the UI thread and calls Update there.
							if (!listPanel.InvokeRequired && !item.InvokeRequired)
								item.Update();
						}
					}
				}
			}
			catch( Exception )
			{
			}
		}


		/// <summary>
		/// Adds files from image files in that directory with specified filters to the current thumbnails.
		/// </summary>
		/// <param name="directory">Directory name where whose thumbnail files are to be appended to current thumbnails.</param>
		/// <param name="filters">Filters for the appending thumbnails from the directory.</param>		
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/DirectoryAppend/*' />
		[Description("Adds files from image files in that directory with specified filters to the current thumbnails.")]
		public void DirectoryAppend(string directory, string filters)
		{
			// Incremented before the work is queued, so the panel sees a load in progress as soon
			// as this method returns.
			nDirsLoadingAsynchronously++;
			// BeginInvoke runs PrvDirectoryAppend on a thread-pool thread with no callback; this
			// method returns without waiting for it.
			new AppendDirDelegate(this.PrvDirectoryAppend).BeginInvoke(directory, filters, null, null);
		}


		/// <summary>
		/// Example: filters "*.tif;*.jpg,*.png" split into three masks, and each mask runs its own
		/// GetFiles, so a file matching two masks is appended twice. Each file is format-checked by
		/// MakeSelection before loading.
		/// </summary>
		private void PrvDirectoryAppend(string dir, string filters)
		{
			try
			{
				DirectoryInfo directoryInfo = new DirectoryInfo(dir);
				// Null or empty filters load nothing, but the counter is still decremented at the
				// end.
				if (directoryInfo != null && filters != null && filters.Length > 0)
				{
					char[] chars = { ';', ',' };
					String[] masks = filters.Split(chars);
					for (int i = 0; i < masks.Length; i++)
					{
						// Disposal is checked between masks and between files, so a closed control
						// stops the loop.
						if (this.IsDisposed)
							break;

						FileInfo[] fileInfo = directoryInfo.GetFiles(masks[i]);
						if (fileInfo != null)
						{
							foreach (FileInfo f in fileInfo)
							{
								if (this.IsDisposed)
									break;
								ImGearLoadingSelection loadSelection = MakeSelection(f.FullName);
								if (loadSelection != null)
									PrvFileAppend(loadSelection);
							}
						}
					}
					// Sorted once after all masks rather than after every file, on the UI thread.
					if (this.InvokeRequired)
						this.Invoke(new MethodInvoker(delegate { SortItems(sort); }));
					else
						SortItems(sort);
				}
			}
			catch
			{
			}
			// Runs after the catch, so a directory that throws still releases its count and
			// re-enables rubber-band selection.
			nDirsLoadingAsynchronously--;
		}


		/// <summary>
		/// Detects the format from the file contents and returns null when detection throws or
		/// reports NONE. Opening the file is outside the try, so an error while opening reaches the
		/// caller.
		/// </summary>
		private ImGearLoadingSelection MakeSelection(String fileName)
		{
			using (var stream = new ImGearLocalFile(fileName).OpenToRead())
			{
				IImGearFormat format = null;
				try
				{
					format = ImGearFileFormats.Detect(stream);
				}
				catch
				{
					format = null;
					return null;
				}

				if (format != null && format.FormatId != ImGearFormats.NONE)
				{
					// The selection holds a new file reference and the format id, not the stream,
					// which is closed when the using block ends.
					return new ImGearLoadingSelection(new ImGearLocalFile(fileName), format.FormatId);
				}
			}
			return null;
		}


		/// <summary>
		/// Deletes all thumbnails from the component.
		/// </summary>
		[Description("Deletes all thumbnails from the component.")]
		public void DeleteAllItems()
		{
			// For each item, ItemBeforeDelete is raised, then the item is detached and disposed;
			// afterwards the list is cleared and the layout pass runs over an empty list.
			for (int i = 0; i < items.Count; i++)
			{
				OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(items[i]));
				items[i].Parent = null;
				items[i].Dispose();
			}
			items.Clear();
			SetItemLocation();
		}


		/// <summary>
		/// Deletes the item thumbnail from the component.
		/// </summary>
		[Description("Deletes the item thumbnail from the component.")]
		public void DeleteItem(ImGearThumbnailItem item)
		{
			// An item that is not in the list is still announced, detached and disposed; the
			// Remove call simply finds nothing to remove.
			OnItemBeforeDelete(this, new ImGearThumbnailItemEventArgs(item));
			item.Parent = null;
			items.Remove(item);
			item.Dispose();
			SetItemLocation();
		}


		/// <summary>
		/// Updates all thumbnail colors, size, shape, and position based on the current settings.
		/// </summary>
		[Description("Updates all thumbnail colors, size, shape, and position based on the current settings.")]
		private void UpdateAllItems(ItemUpdateOptions updateOptions)
		{
			// Each item recomputes only the aspect named by the option, such as colors only or
			// layout only.
			for (int i = 0; i < items.Count; i++)
			{
				items[i].UpdateVisuals(updateOptions);
			}
		}


		/// <summary>
		/// Reload the thumbnail from the same source.
		/// </summary>
		[Description("Reload the thumbnail from the same source.")]
		public void ReloadAll()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].Reload();
			}
		}


		/// <summary>
		/// Returns ImGearThumbnailItem specified by its index.
		/// </summary>
		[Description("Returns ImGearThumbnailItem specified by its index.")]
		public ImGearThumbnailItem Item(int index)
		{
			// Out-of-range indexes return null instead of throwing; with three items, Item(3) and
			// Item(-1) both return null.
			if (index < 0 || index >= items.Count)
				return null;

			return items[index] as ImGearThumbnailItem;
		}


		/// <summary>
		/// Reload the thumbnail from the specified file name.
		/// </summary>
		[Description("Reload the thumbnail from the specified file name.")]
		public void ReloadItem(ImGearThumbnailItem item)
		{
			item.Reload();
		}


		/// <summary>
		/// Adds image page to the current thumbnails.
		/// </summary>
		/// <param name="pageToAppend">Page whose thumbnails are to be appended to current thumbnails.</param>
		/// <param name="name">Name of the image which is to be shown in the title.</param>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/PageAppend/*' />
		[Description("Adds image page to the current thumbnails.")]
		public void PageAppend(ImGearPage pageToAppend, string name)
		{
			// A null page adds nothing, but the current items are still re-sorted.
			if (pageToAppend != null)
				PrvPageAppend(null, pageToAppend, name, -1, -1, ImGearFormats.NONE);
			SortItems(sort);
		}


		/// <summary>
		/// Adds image document to the current thumbnails.
		/// </summary>
		/// <param name="documentToAppend">Document whose thumbnails are to be appended to current thumbnails.</param>
		/// <param name="name">Name of the image which is to be shown in the title.</param>
		/// <include file='ImGearThumbnailCtlDocx.xml' path='ImGearThumbnailCtlDocs/Class[@name="ImGearThumbnailCtl"]/DocumentAppend/*' />
		[Description("Adds image document to the current thumbnails.")]
		public void DocumentAppend(ImGearDocument documentToAppend, string name)
		{
			// Titles use zero-based page numbers, for example "scan: page 0", "scan: page 1". Page
			// index -1 and format NONE mark these items as having no source file.
			for (int i = 0; i < documentToAppend.Pages.Count; i++)
			{
				string s = name + ": page " + i;
				PrvPageAppend(null, documentToAppend.Pages[i], s, -1, -1, ImGearFormats.NONE);
			}
			SortItems(sort);
		}


		private void SetItemLocation()
		{
			// With a null argument, every item is repositioned.
			SetItemLocation(null);
		}

		/// <summary>
		/// With a non-null argument, only that item is moved, but the loop still walks every item
		/// to find its cell. Y starts at AutoScrollPosition.Y, which is negative when scrolled, so
		/// positions are in the panel's current client coordinates.
		/// </summary>
		private void SetItemLocation(ImGearThumbnailItem curItem)
		{
			listPanel.SuspendLayout();
			int nextLocX = leftMargin;
			int nextLocY = topMargin + listPanel.AutoScrollPosition.Y;
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i] == curItem || curItem == null)
				{
					// We don't need to reposition items, that are not current, because they are already repositioned; from
					// internal item mouse down.
					items[i].Location = new Point(nextLocX, nextLocY);
				}
				// When the vertical scroll bar is visible, its width is reserved on the right.
				int vsbw = listPanel.VScroll ? SystemInformation.VerticalScrollBarWidth : 0;
				// A new row starts unless one more item of this width still fits. Example: margin
				// 20, width 100, spacing 20, shadow 3, panel width 358, no scroll bar. After the
				// item at x=20: 20+200+20+3=243<358, so the next x is 140. After the item at
				// x=140: 363≥358, so the next item wraps to x=20 and y grows by height plus
				// ySpacing.
				if (nextLocX + items[i].Size.Width * 2 + xSpacing + vsbw + shadowWidth < listPanel.Width)
					nextLocX = (int)(nextLocX + items[i].Size.Width + xSpacing);
				else
				{
					nextLocX = leftMargin;
					nextLocY = (int)(nextLocY + items[i].Size.Height + ySpacing);
				}
			}
			// PerformLayout after ResumeLayout forces a layout pass, so the panel's scroll range
			// follows the new positions.
			listPanel.ResumeLayout();
			listPanel.PerformLayout();
		}


		private void SetItemWidth()
		{
			for (int i = 0; i < items.Count; i++)
			{
				// Resizes every item in list order; the grid is then re-laid out, because wrapping
				// depends on width.
				items[i].Width = this.itemWidth;
			}
			SetItemLocation();
		}


		private void SetItemHeight()
		{
			for (int i = 0; i < items.Count; i++)
			{
				items[i].Height = itemHeight;
			}
			SetItemLocation();
		}


		/// <summary>
		/// Raised on resize and when a scroll bar appears or disappears, so the grid rewraps to the
		/// new client width.
		/// </summary>
		private void listPanel_SizeChanged(object sender, System.EventArgs e)
		{
			this.SetItemLocation();
		}


		/// <summary>
		/// The shared path for page and document appends. ItemBeforeLoad and ItemAfterLoad both
		/// carry the page, and ItemAfterCreate fires before the Skip check.
		/// </summary>
		internal void PrvPageAppend(ImGearLoadingSelection source, ImGearPage pageToAppend, string name, int pageIndex, int index, ImGearFormats format)
		{
			ImGearThumbnailBeforeLoadEventArgs beforeLoad = new ImGearThumbnailBeforeLoadEventArgs(source, pageToAppend, pageIndex, false);
			OnItemBeforeLoad(this, beforeLoad);
			if (beforeLoad.Skip)
				return;

			ImGearThumbnailItem item = new ImGearThumbnailItem(this, pageToAppend, name, pageIndex, format);
			ImGearThumbnailAfterLoadEventArgs afterLoad = new ImGearThumbnailAfterLoadEventArgs(pageToAppend, false);
			OnItemAfterLoad(this, afterLoad);
			OnItemAfterCreate(this, new ImGearThumbnailItemEventArgs(item));
			if (afterLoad.Skip)
				return;

			PrvAddItem(item);
		}


		/// <summary>
		/// AppendDirDelegate lets the directory load start through BeginInvoke; AddItemDelegate
		/// lets PrvAddItem re-enter itself on the UI thread.
		/// </summary>
		private delegate void AppendDirDelegate(string dir, string filters);
		private delegate void AddItemDelegate(ImGearThumbnailItem item);

		/// <summary>
		/// Order matters here. The item is appended before SetItemLocation(item), so it is last in
		/// the list and lands in the cell after the existing items; only then is it shown as a
		/// panel child.
		/// </summary>
		private void PrvAddItem(ImGearThumbnailItem item)
		{
			// if this (ThumbCtrl) is called from outside of main thread (which is required to control update)
			// InvokeRequired = true
			// https://docs.microsoft.com/en-us/dotnet/api/system.windows.forms.control.invokerequired?view=netframework-4.7.2
			if (this.InvokeRequired == false)
			{
				item.MouseDown += new System.Windows.Forms.MouseEventHandler(this.item_MouseDown);
				item.MouseMove += new System.Windows.Forms.MouseEventHandler(this.item_MouseMove);
				item.DoubleClick += new EventHandler(this.item_DoubleClick);
				item.Click += new EventHandler(this.item_Click);
				items.Add(item);
				SetItemLocation(item);
				listPanel.Controls.Add(item);
				item.Update();
			}
			else
			{
				AddItemDelegate AddItem = new AddItemDelegate(PrvAddItem);
				// Invoke blocks the worker thread until the UI thread has added the item, so items
				// from one directory appear in load order.
				this.Invoke(AddItem, new object[] { item });
			}
		}


		/// <summary>
		/// With UserSort and no comparer, the fallback ComparerByTitle returns 0 for every pair, so
		/// no pair is ranked. After any real sort, the whole grid is re-laid out.
		/// </summary>
		private void SortItems(ImGearSortOptions sort)
		{
			this.sort = sort;
			if (items != null && sort != ImGearSortOptions.None)
			{
				if (sort == ImGearSortOptions.UserSort && sortComparer != null)
					items.Sort(new IComparerAdaptor(sortComparer));
				else
					items.Sort(new ComparerByTitle(sort));
				SetItemLocation();
			}
		}

		private List<ImGearThumbnailItem> GetSelectedItems()
		{
			// Returns a new list of the selected items in layout order.
			return this.items.Where(item => item.Selected).ToList();
		}

		/// <summary>
		/// Ctrl adds to or toggles the selection, and Shift selects a range; both take effect only
		/// when MultiSelect is on. The press also arms a drag for the next mouse move.
		/// </summary>
		private void item_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool multiSelect = (Control.ModifierKeys & Keys.Control) != 0;
			bool rangeSelect = (Control.ModifierKeys & Keys.Shift) != 0;

			this.lastLocationOnMouseMove = e.Location;
			// The panel's children, not the list, are passed so the range can be ordered by
			// on-screen position.
			selection.SelectItem(this.listPanel.Controls, GetSelectedItems(), (ImGearThumbnailItem)sender, multiSelect && this.multiSelect, rangeSelect && this.multiSelect);
			dragDropItems.BeginDrag();
		}



		/// <summary>
		/// On real movement with the left button held, the first move after a press starts
		/// DoDragDrop. If the target reports Move, the dragged items have been removed from the
		/// list, and the grid closes the gaps.
		/// </summary>
		private void item_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Location.Equals(this.lastLocationOnMouseMove) == false)
			{
				if (dragDropItems.Drag(this, this.items, this.GetSelectedItems()))
				{
					this.SetItemLocation();
				}
				this.lastLocationOnMouseMove = e.Location;
			}
		}

		private void item_DoubleClick(object sender, System.EventArgs e)
		{
			OnItemDoubleClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
		}

		private void item_Click(object sender, System.EventArgs e)
		{
			OnItemClicked(this, new ImGearThumbnailItemEventArgs((ImGearThumbnailItem)sender));
		}

		/// <summary>
		/// A press on the empty panel clears the selection, opens the rubber band and switches off
		/// panel scrolling for the gesture; this is skipped while directories are loading. The
		/// event is relayed either way.
		/// </summary>
		private void listPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (nDirsLoadingAsynchronously == 0)
			{
				this.listPanel.AutoScroll = false;
				selection.Begin(this.items, e);
			}
			this.OnMouseDown(e);
		}

		private void listPanel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (nDirsLoadingAsynchronously == 0)
			{
				// The control's screen rectangle is passed so the drawn band can be clamped to it.
				selection.SelectItems(e, this.RectangleToScreen(this.ClientRectangle));
			}
			this.OnMouseMove(e);
		}

		private void listPanel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (nDirsLoadingAsynchronously == 0)
			{
				// Closes the band and restores panel scrolling from the stored AutoScroll value.
				selection.End();
				this.listPanel.AutoScroll = vertScrollBar;
			}
			this.OnMouseUp(e);
		}

		private void listPanel_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseClick(e);
		}

		private void listPanel_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseDoubleClick(e);
		}

		private void listPanel_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.OnMouseWheel(e);
		}

		private void listPanel_Click(object sender, System.EventArgs e)
		{
			this.OnClick(e);
		}

		private void listPanel_DoubleClick(object sender, System.EventArgs e)
		{
			this.OnDoubleClick(e);
		}

		private void listPanel_MouseEnter(object sender, System.EventArgs e)
		{
			this.OnMouseEnter(e);
		}

		private void listPanel_MouseHover(object sender, System.EventArgs e)
		{
			this.OnMouseHover(e);
		}

		private void listPanel_MouseLeave(object sender, System.EventArgs e)
		{
			this.OnMouseLeave(e);
		}

		private void listPanel_MouseCaptureChanged(object sender, System.EventArgs e)
		{
			this.OnMouseCaptureChanged(e);
		}


		/// <summary>
		/// Raises ItemDoubleClicked event.
		/// </summary>
		private void OnItemDoubleClicked(object sender, ImGearThumbnailItemEventArgs e)
		{
			// Each On* helper raises its event with this control as the sender; when no handler is
			// attached, it does nothing.
			if (ItemDoubleClicked != null)
				ItemDoubleClicked(sender, e);
		}


		/// <summary>
		/// Raises ItemClicked event.
		/// </summary>
		private void OnItemClicked(object sender, ImGearThumbnailItemEventArgs e)
		{
			if (ItemClicked != null)
				ItemClicked(sender, e);
		}


		/// <summary>
		/// Raises ItemBeforeDelete event.
		/// </summary>
		private void OnItemBeforeDelete(object sender, ImGearThumbnailItemEventArgs e)
		{
			if (ItemBeforeDelete != null)
				ItemBeforeDelete(sender, e);
		}


		/// <summary>
		/// Raises ItemAfterCreate event.
		/// </summary>
		private void OnItemAfterCreate(object sender, ImGearThumbnailItemEventArgs e)
		{
			if (ItemAfterCreate != null)
				ItemAfterCreate(sender, e);
		}


		/// <summary>
		// Raises ItemBeforeLoad event.
		/// </summary>
		private void OnItemBeforeLoad(object sender, ImGearThumbnailBeforeLoadEventArgs e)
		{
			if (ItemBeforeLoad != null)
				ItemBeforeLoad(sender, e);
		}


		/// <summary>
		// Raises ItemAfterLoad event.
		/// </summary>
		private void OnItemAfterLoad(object sender, ImGearThumbnailAfterLoadEventArgs e)
		{
			if (ItemAfterLoad != null)
				ItemAfterLoad(sender, e);
		}


		/// <summary>
		/// Occurs when ItemDoubleClicked event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemDoubleClicked;


		/// <summary>
		/// Occurs when ItemClicked event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemClicked;


		/// <summary>
		/// Occurs when ItemBeforeDelete event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemBeforeDelete;


		/// <summary>
		/// Occurs when ItemAfterCreate event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailItemEventHandler ItemAfterCreate;


		/// <summary>
		/// Occurs when ItemBeforeLoad event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailBeforeLoadEventHandler ItemBeforeLoad;



		/// <summary>
		/// Occurs when ItemAfterLoad event occurs.
		/// </summary>
		[Category("Item")]
		public event ImGearThumbnailAfterLoadEventHandler ItemAfterLoad;


		#region Selection
		/// <summary>
		/// Rubber-band selection. Hit testing uses panel client coordinates taken from mouse
		/// events, while the overlay form is placed in screen coordinates from
		/// Control.MousePosition.
		/// </summary>
		class Selection
		{
			/// <summary>
			/// Point.Empty marks that no gesture is in progress; SelectItems draws a band only when
			/// this point is set.
			/// </summary>
			private Point beginSelPoint = Point.Empty;
			private Point endFormPoint = Point.Empty;
			private Point beginFormPoint = Point.Empty;
			private List<ImGearThumbnailItem> items = new List<ImGearThumbnailItem>();
			private Form rectForm;


			public Selection()
			{
			}


			/// <summary>
			/// Holds a reference to the control's own list, not a copy, so items added during the
			/// gesture are hit-tested too. It deselects every item and then shows a borderless,
			/// topmost, zero-sized form that SelectItems resizes.
			/// </summary>
			public void Begin(List<ImGearThumbnailItem> items, MouseEventArgs e)
			{
				this.items = items;
				beginSelPoint = new Point(e.X, e.Y);
				beginFormPoint = System.Windows.Forms.Control.MousePosition;
				for (int i = 0; i < items.Count; i++)
				{
					if (items[i].Selected)
						items[i].Selected = false;
				}
				rectForm = new Form();
				rectForm.Bounds = Rectangle.Empty;
				rectForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;

				// At 30 percent opacity, the highlight-colored form lets the thumbnails under it
				// stay visible.
				rectForm.Opacity = 0.30f;
				rectForm.BackColor = System.Drawing.SystemColors.Highlight;
				rectForm.StartPosition = FormStartPosition.Manual;
				rectForm.Bounds = Rectangle.Empty;
				rectForm.TopMost = true;
				rectForm.ShowInTaskbar = false;
				rectForm.Show();
			}


			/// <summary>
			/// Resets both anchors so later moves draw nothing, and closes the overlay form.
			/// </summary>
			public void End()
			{
				beginSelPoint = Point.Empty;
				beginFormPoint = Point.Empty;
				if (rectForm != null)
					rectForm.Close();
			}


			/// <summary>
			/// Each item is selected exactly when its center lies inside the band. Example: press
			/// at (10,10), cursor at (200,150), band (10,10,190,140). An item at (20,20) sized
			/// 100×100 has its center at (70,70), which is inside, so it is selected.
			/// </summary>
			public void SelectItems(MouseEventArgs e, Rectangle controlRect)
			{
				if (beginSelPoint != Point.Empty && (beginSelPoint.X != e.X || beginSelPoint.Y != e.Y))
				{
					// Calculating the selection rectangle in the client area
					Point curSelPoint = new Point(e.X, e.Y);
					Rectangle selRect = GetNormRect(beginSelPoint.X, beginSelPoint.Y, curSelPoint.X, curSelPoint.Y);
					// Selecting the items
					for (int i = 0; i < items.Count; i++)
					{
						if (selRect.Contains(new Point(items[i].Bounds.X + items[i].Bounds.Width / 2, 
													   items[i].Bounds.Y + items[i].Bounds.Height / 2)))
						{
							items[i].Selected = true;
						}
						else
						{
							items[i].Selected = false;
						}
					}
					// Drawing the selection rectangle on non-client area in the form coordinates
					endFormPoint = Control.MousePosition;

					// Clamped to the control's screen bounds. If the control spans x 100 to 458
					// and the cursor is at x 600, the band's edge stops at 458.
					if (endFormPoint.X > controlRect.Right)
						endFormPoint.X = controlRect.Right;
					else if (endFormPoint.X < controlRect.Left)
						endFormPoint.X = controlRect.Left;

					if (endFormPoint.Y > controlRect.Bottom)
						endFormPoint.Y = controlRect.Bottom;
					else if (endFormPoint.Y < controlRect.Top)
						endFormPoint.Y = controlRect.Top;

					rectForm.Bounds = GetNormRect(beginFormPoint.X, beginFormPoint.Y, endFormPoint.X, endFormPoint.Y);
				}
				else
				{
					// When the cursor returns to the press point, the band collapses to zero size
					// but stays open.
					if (rectForm != null)
						rectForm.Bounds = Rectangle.Empty;
				}
			}


			/// <summary>
			/// A plain click first clears all selected items, including the clicked one, so it
			/// always ends with only the clicked item selected. With Ctrl, clicking a selected item
			/// deselects just that item.
			/// </summary>
			public void SelectItem(Control.ControlCollection allItems, List<ImGearThumbnailItem> selectedItems, ImGearThumbnailItem item, bool multiSelect, bool rangeSelect)
			{
				if (multiSelect == false && rangeSelect == false)
					foreach (ImGearThumbnailItem selected in selectedItems)
						selected.Selected = false;

				if (!item.Selected)
				{
					if (rangeSelect)
					{
						// Items are ordered by Top, then Left, which is reading order. The anchor
						// is the first selected item in the panel's child order.
						IEnumerable<ImGearThumbnailItem> castedItems = allItems.Cast<ImGearThumbnailItem>();
						List<ImGearThumbnailItem> sortedItems = castedItems.OrderBy(thumb => thumb.Top).ThenBy(thumb => thumb.Left).ToList();
						ImGearThumbnailItem lastSelectedItem = castedItems.FirstOrDefault(thumb => thumb.Selected);

						if (lastSelectedItem != null)
						{
							int lastSelectedIndex = sortedItems.IndexOf(lastSelectedItem);
							int clickedItemIndex = sortedItems.IndexOf(item);
							int increment = lastSelectedIndex < clickedItemIndex ? 1 : -1;

							// Selects from the anchor up to, but not including, the clicked item,
							// which is selected just below. Anchor at index 2 and click at index 5
							// selects 2, 3, 4 and then 5. With no selected item, only the clicked
							// one is selected.
							for (int i = lastSelectedIndex; i != clickedItemIndex; i += increment)
								sortedItems[i].Selected = true;
						}
					}
					item.Selected = true;
				}
				else
					item.Selected = false;
			}


			/// <summary>
			/// Builds a rectangle from any two corners. (50,80) and (10,20) give x=10, y=20, width
			/// 40, height 60.
			/// </summary>
			private Rectangle GetNormRect(int x1, int y1, int x2, int y2)
			{
				int nx = Math.Min(x1, x2);
				int ny = Math.Min(y1, y2);
				int width = Math.Abs(x1 - x2);
				int height = Math.Abs(y1 - y2);

				return new Rectangle(nx, ny, width, height);
			}
		}
		#endregion


		#region Dragging_and_Dropping
		private class DragDropItems
		{
			/// <summary>
			/// Set on each item press and cleared by the first Drag call that sees the left button
			/// down, so a press starts at most one DoDragDrop.
			/// </summary>
			bool isDrag;
			/// <summary>
			/// True only while this control's own DoDragDrop is running; ThumbnailCtl_DragDrop then
			/// refuses the drop.
			/// </summary>
			bool isDrop;


			public DragDropItems()
			{
			}

			public bool IsDrop
			{
				get
				{
					return isDrop;
				}
			}

			public void BeginDrag()
			{
				isDrag = true;
			}


			/// <summary>
			/// Only items with a source file contribute a path; items made from pages or documents
			/// have none. If no paths remain, null is returned and no drag starts.
			/// </summary>
			private IDataObject FilesToClipboard(bool cut, List<ImGearThumbnailItem> itemsToDrag)
			{
				int nFiles = 0;
				foreach (ImGearThumbnailItem item in itemsToDrag)
				{
					if (item != null && item.Source != null && item.Source.File != null)
						nFiles++;
				}

				String[] fileNames = new String[nFiles];
				int n = 0;
				foreach (ImGearThumbnailItem item in itemsToDrag)
				{
					if (item != null && item.Source != null && item.Source.File != null)
						fileNames[n++] = item.Source.File.Path;
				}

				if (fileNames != null && fileNames.Length > 0)
				{
					IDataObject dataObject = new DataObject(DataFormats.FileDrop, fileNames);
					MemoryStream moveEffect = new MemoryStream(4);
					// "Preferred DropEffect" is a 4-byte little-endian value: Move (2) when cut,
					// otherwise Copy|Link (1|4=5).
					byte[] moveEffectBytes = new byte[] { cut ? (byte)DragDropEffects.Move : (byte)(DragDropEffects.Copy | DragDropEffects.Link), 0, 0, 0 };
					moveEffect.Write(moveEffectBytes, 0, moveEffectBytes.Length);
					dataObject.SetData("Preferred DropEffect", moveEffect);
					return dataObject;
				}
				else
				{
					return null;
				}
			}


			/// <summary>
			/// DoDragDrop blocks until the drop finishes, offering Copy and Move. On Move, the
			/// dragged items are detached and removed from the list but not disposed, and true asks
			/// the caller to re-lay out. The button test is exact, so left plus another button does
			/// not start a drag.
			/// </summary>
			public bool Drag(Control control, List<ImGearThumbnailItem> allItems, List<ImGearThumbnailItem> itemsToDrag)
			{
				if (isDrag && Control.MouseButtons == MouseButtons.Left)
				{
					isDrag = false;
					isDrop = true;
					IDataObject objects = FilesToClipboard(false, itemsToDrag);
					if (objects != null)
					{
						DragDropEffects retn = control.DoDragDrop(objects, DragDropEffects.Copy | DragDropEffects.Move);
						isDrop = false;
						if (retn == DragDropEffects.Move)
						{
							foreach (ImGearThumbnailItem item in itemsToDrag)
							{
								item.Parent = null;
								allItems.Remove(item);
							}
							return true;
						}
					}
				}
				return false;
			}
		}
		#endregion


		#region Comparer_adaptor
		/// <summary>
		/// ComparerByTitle class. Class designed to be a default comparer (by item names) for the thumbnails
		/// if the client does not specify his own.
		/// </summary>
		private class ComparerByTitle : IComparer<ImGearThumbnailItem>
		{
			/// <summary>
			/// Holds the option chosen at construction; only the two title options rank items.
			/// </summary>
			private ImGearSortOptions sortOptions;


			public ComparerByTitle(ImGearSortOptions sortOptions)
			{
				this.sortOptions = sortOptions;
			}


			public int Compare(ImGearThumbnailItem item1, ImGearThumbnailItem item2)
			{
				switch (sortOptions)
				{
					case ImGearSortOptions.TitleAscending:
						// Uses String.Compare's culture-sensitive comparison; descending negates
						// it, so "b" sorts before "a".
						return String.Compare(item1.Title, item2.Title);
					case ImGearSortOptions.TitleDescending:
						return -String.Compare(item1.Title, item2.Title);
					default: break;
				}
				return 0;
			}
		}




		/// <summary>
		/// IComparerAdaptor class. Class designed to be the adaptor between the client IComparer
		/// and C# 2.0 generic IComparer.
		/// </summary>
		private class IComparerAdaptor : IComparer<ImGearThumbnailItem>
		{
			/// <summary>
			/// Receives the items as plain objects, so the client comparer must cast them itself.
			/// </summary>
			private IComparer clientComparer;


			public IComparerAdaptor(IComparer clientComparer)
			{
				this.clientComparer = clientComparer;
			}

			public int Compare(ImGearThumbnailItem item1, ImGearThumbnailItem item2)
			{
				// The client comparer's result is returned as is.
				return clientComparer.Compare(item1, item2);
			}
		}
		#endregion



		private void ThumbnailCtl_QueryContinueDrag(object sender, System.Windows.Forms.QueryContinueDragEventArgs e)
		{
			// Raised on this control as the drag source while its own DoDragDrop runs; it cancels
			// when outgoing drags are not allowed.
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drop)
				e.Action = DragAction.Cancel;
		}

		/// <summary>
		/// Accepts either an in-memory list of thumbnail items or a file-drop list. A drop that
		/// starts from this control's own drag is refused with effect None.
		/// </summary>
		private void ThumbnailCtl_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
				return;

			if (dragDropItems.IsDrop)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			List<ImGearThumbnailItem> thumbnailsData = (List<ImGearThumbnailItem>)e.Data.GetData(typeof(List<ImGearThumbnailItem>));
			if (thumbnailsData != null)
			{
				for (int i = 0; i < thumbnailsData.Count; i++)
				{
					// Items are created only for a Copy or Move effect, which DragOver has set.
					if (e.Effect == DragDropEffects.Copy || e.Effect == DragDropEffects.Move)
					{
						ImGearThumbnailItem newItem;
						// Items loaded from a file are rebuilt from their loading selection;
						// page-based items are rebuilt from the page and format.
						if (thumbnailsData[i].Source != null)
							newItem = new ImGearThumbnailItem(this, thumbnailsData[i].Source, thumbnailsData[i].Title, thumbnailsData[i].PageNumber);
						else
							newItem = new ImGearThumbnailItem(this, thumbnailsData[i].Page, thumbnailsData[i].Title, thumbnailsData[i].PageNumber, thumbnailsData[i].Format);
						newItem.Title = thumbnailsData[i].Title;
						PrvAddItem(newItem);
					}
				}
				SortItems(sort);
			}
			else
			{
				// Each dropped path is format-checked and loaded; files with no detected format
				// are skipped, and the list is sorted once at the end.
				Array fileNames = (Array)e.Data.GetData(DataFormats.FileDrop);
				if (fileNames != null)
				{
					foreach (object obj in fileNames)
					{
						string fileName = obj.ToString();
						ImGearLoadingSelection loadSelection = MakeSelection(fileName);
						if (loadSelection != null)
							PrvFileAppend(loadSelection);
					}
					SortItems(sort);
				}
			}
		}

		private void ThumbnailCtl_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Refuses when drops are disallowed; otherwise the effect is left for DragOver to
			// choose.
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
				e.Effect = DragDropEffects.None;
		}

		private void ThumbnailCtl_DragLeave(object sender, System.EventArgs e)
		{
		}

		private void ThumbnailCtl_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (dragDropOptions == ImGearDragDropOptions.None || dragDropOptions == ImGearDragDropOptions.Drag)
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			// Data in neither format leaves the effect unchanged.
			if (!e.Data.GetDataPresent(typeof(List<ImGearThumbnailItem>)) && !e.Data.GetDataPresent(DataFormats.FileDrop))
				return;

			// KeyState bit 4 is Shift and bit 8 is Ctrl. Shift gives Move and Ctrl gives Copy when
			// the source allows it; otherwise Move is preferred, then None. Example: Ctrl held and
			// source allows Copy|Move, so Copy.
			if ((e.KeyState & 4) == 4 && (e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
				e.Effect = DragDropEffects.Move;
			else if ((e.KeyState & 8) == 8 && (e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
				e.Effect = DragDropEffects.Copy;
			else if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
				e.Effect = DragDropEffects.Move;
			else
				e.Effect = DragDropEffects.None;
		}
	}
}

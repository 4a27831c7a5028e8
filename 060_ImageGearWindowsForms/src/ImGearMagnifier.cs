/*
 * Magnifies part of a source ImGearPageView while the left mouse button is held over it. In popup
 * mode the enlarged area is drawn into a bitmap shown in a MagnifierPopUp form that follows the
 * cursor. Otherwise a destination page view shares the source page and is scrolled so that the
 * area under the cursor is shown. UpdateSourceSize sets the form's bounds to the size of the
 * magnified source area, and the redraw methods read that size back. On Windows versions before
 * Vista, the popup is redrawn from the source view's AfterDrawEvent rather than directly on mouse
 * moves.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;

namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Displays an enlarged image of a portion of an ImGearPageView object.
	/// </summary>
	public class ImGearMagnifier : System.ComponentModel.Component
	{
		#region Private Fields

		private System.ComponentModel.Container components = null;

		private System.Windows.Forms.Cursor oldSourceCursor = null;

		/// <summary>
		/// Built lazily by RedrawPopup and dropped on mouse-up, so each press rebuilds it from the
		/// current page and display settings.
		/// </summary>
		private ImGearPageView popupPageView = null;

		private ImGearPageView sourceView = null;

		private ImGearPageView destinationView = null;

		private MagnifierPopUp popupForm;

		/// <summary>
		/// Fixed once in the constructor; the SourceView setter uses it both to add and to remove
		/// the AfterDrawEvent handler, which keeps those two steps balanced.
		/// </summary>
		private bool isVistaOrBetter = false; 

		/// <summary>
		/// (-1, -1) lies outside any view, so the first parameterless RedrawDestination call falls
		/// back to the source view's centre.
		/// </summary>
		private Point lastDestinationCenter = new Point(-1, -1);

		private float zoom = 2;

		private int popupWidth = 100;

		private int popupHeight = 100;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		/// <param name="container">A container that contains the component. </param>
		public ImGearMagnifier(IContainer container)
		{
			container.Add(this);
			InitializeComponent();
			isVistaOrBetter = ImGearMagnifier.IsVistaOrBetter();
		}


		/// <summary>
		/// Initializes a new instance of this class.
		/// </summary>
		public ImGearMagnifier()
		{
			InitializeComponent();
			isVistaOrBetter = ImGearMagnifier.IsVistaOrBetter();
		}
		#endregion

		#region Public Methods

		private static bool IsVistaOrBetter()
		{
			OperatingSystem os = System.Environment.OSVersion;
			// Vista was the first release with NT major version 6, so any Win32NT system with
			// major version 6 or higher counts.
			return (os.Platform == PlatformID.Win32NT) && (os.Version.Major > 5);
		}


		/// <summary>
		/// Releases unmanaged resources and, if managed release the managed resources.
		/// </summary>
		/// <param name="disposing">true to release managed and unmanaged resources; false to release only unmanaged resources. </param>
		protected override void Dispose( bool disposing )
		{
			// Going through the setters detaches the event handlers from both views, so neither
			// view keeps this component alive or calls into it after disposal.
			SourceView = null;
			DestinationView = null;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Private Methods

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			popupForm = new MagnifierPopUp();
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// To access source <see cref="ImageGear.Windows.Forms.ImGearPageView"></see> object to magnifies.
		/// </summary>
		public ImGearPageView SourceView
		{
			get
			{
				return sourceView;
			}
			set
			{
				// Handlers are removed from the old view before the field changes, so replacing
				// the source never leaves two views driving the magnifier.
				if (sourceView != null)
				{
					sourceView.MouseMove -= new MouseEventHandler(sourceView_MouseMove);
					sourceView.MouseDown -= new MouseEventHandler(sourceView_MouseDown);
					sourceView.MouseUp -= new MouseEventHandler(sourceView_MouseUp);
					sourceView.SizeChanged -= new EventHandler(sourceView_SizeChanged);
					if (!isVistaOrBetter)
					{
						sourceView.AfterDrawEvent -= new EventHandler<ImGearAfterDrawEventArgs>(sourceView_AfterDrawEvent);
					}
				}
				sourceView = value;
				if (value != null)
				{
					sourceView.MouseMove += new MouseEventHandler(sourceView_MouseMove);
					sourceView.MouseDown += new MouseEventHandler(sourceView_MouseDown);
					sourceView.MouseUp += new MouseEventHandler(sourceView_MouseUp);
					sourceView.SizeChanged += new EventHandler(sourceView_SizeChanged);
					if (!isVistaOrBetter)
					{
						sourceView.AfterDrawEvent += new EventHandler<ImGearAfterDrawEventArgs>(sourceView_AfterDrawEvent);
					}
					// Redraws the destination immediately at the last centre, or at the new view's
					// centre if the last one lies outside it.
					RedrawDestination();
				}
			}
		}


		/// <summary>
		/// Specifies <see cref="ImageGear.Windows.Forms.ImGearPageView"></see> object 
		/// to which magnified image may displayed.
		/// </summary>
		public ImGearPageView DestinationView
		{
			get
			{
				return destinationView;
			}
			set
			{
				// Subscribes to the new view's SizeChanged event; assigning null detaches the
				// handler from the current view instead.
				if (value != null)
				{
					value.SizeChanged += new EventHandler(destinationView_SizeChanged);
				}
				else if (destinationView != null)
				{
					destinationView.SizeChanged -= new EventHandler(destinationView_SizeChanged);
				}

				destinationView = value;
			}
		}


		/// <summary>
		/// Specifies zoom factor of magnification
		/// </summary>
		public float Zoom
		{
			get
			{
				return zoom;
			}
			set
			{
                                float magnifierZoom = 500;
				float result = value;
				// Clamps the factor to the range 1–500, so 0.5 becomes 1 and 800 becomes 500; the
				// source area is then resized and the destination redrawn.
				if (value < 1)
				{
                                        result = 1;
				}
				if (value > magnifierZoom)
				{
                                        result = magnifierZoom;
				}
				zoom = result;
				UpdateSourceSize();
				RedrawDestination();
			}
		}


		/// <summary>
		/// Cursor object which is displayed  for magnifier.
		/// </summary>
		public Cursor Cursor
		{
			get
			{
				return popupForm.Cursor;
			}
			set
			{
				popupForm.Cursor = value;
			}
		}


		/// <summary>
		/// Shape of magnifier window..
		/// </summary>
		[DefaultValue(ImGearMagnifierShapeType.Rectangle)]
		public ImGearMagnifierShapeType ShapeType
		{
			get
			{
				return popupForm.ShapeType;
			}
			set
			{
				popupForm.ShapeType = value;
			}
		}


		/// <summary>
		/// To know whether magnifier is a popup window
		/// </summary>
		public bool IsPopUp
		{
			get
			{
				return popupForm.IsPopUp;
			}
			set
			{
				popupForm.IsPopUp = value;
				UpdateSourceSize();
			}
		}


		/// <summary>
		/// Width of popup
		/// </summary>
		public int PopupWidth
		{
			get
			{
				return popupWidth;
			}
			set
			{
				popupWidth = value;
				UpdateSourceSize();
			}
		}


		/// <summary>
		/// Height of popip
		/// </summary>
		public int PopupHeight
		{
			get
			{
				return popupHeight;
			}
			set
			{
				popupHeight = value;
				UpdateSourceSize();
			}
		}
		#endregion

		#region View events

		private void sourceView_SizeChanged(object sender, EventArgs e)
		{
			// The magnified area's size depends on the source zoom only in destination mode, so
			// popup mode ignores source resizes.
			if (!IsPopUp)
			{
				UpdateSourceSize();
				RedrawDestination();
			}
		}


		private void sourceView_AfterDrawEvent(Object sender, ImGearAfterDrawEventArgs e)
		{
			if (popupForm.Visible && popupForm.IsPopUp)
			{
				// The handler gets no cursor position, so it reads the current mouse position and
				// converts it to source client coordinates.
				Point cursorLocation = sourceView.PointToClient(System.Windows.Forms.Control.MousePosition);
				RedrawPopup(cursorLocation.X,cursorLocation.Y);
			}
		}


		private void CopyPageViewAttributes(ImGearPageView from, ImGearPageView to)
		{
			to.Display.Orientation.Value = from.Display.Orientation.Value;
			to.Display.LUT = from.Display.LUT;
			to.Display.Resampling.Method = from.Display.Resampling.Method;
			// Both alignments are forced to 0 (centre) rather than copied from the source view.
			to.Display.Layout.Alignment.Horizontal = 0;//ImGearAlignmentHModes.Center
			to.Display.Layout.Alignment.Vertical = 0;//ImGearAlignmentVModes.Center
			// Turns off scroll bars on the target, because the magnifier scrolls it in code only.
			ImGearScrollInfo si = to.Display.GetScrollInfo(to);
			si.Horizontal.Mode = ImGearScrollBarModes.SCROLLBAR_DISABLE;
			si.Vertical.Mode = ImGearScrollBarModes.SCROLLBAR_DISABLE;
			to.Display.UpdateScrollFrom(to, si);
			to.Display.AntiAliasing.Method = from.Display.AntiAliasing.Method;
			to.Display.AntiAliasing.Threshold = from.Display.AntiAliasing.Threshold;
			to.Display.ColorAntiAliasing.Method = from.Display.ColorAntiAliasing.Method;
			to.Display.Background.Color.Red = from.Display.Background.Color.Red;
			to.Display.Background.Color.Green = from.Display.Background.Color.Green;
			to.Display.Background.Color.Blue = from.Display.Background.Color.Blue;
			to.Display.Background.Color.Reserved = from.Display.Background.Color.Reserved;
			to.Display.Background.Mode = from.Display.Background.Mode;
			to.Display.ARTPage = from.Display.ARTPage;
		}


		private void RedrawPopup(int x, int y)
		{
			// Source area in device pixels: popup size divided by zoom, so a 100×100 popup at zoom
			// 2 covers 50×50, and its top-left corner is at (x-26, y-26).
			Size realSourceSize = new Size((int)(popupWidth / zoom), (int)(popupHeight / zoom));
			var sourcePoint = new ImGearPoint[] { new ImGearPoint(x - realSourceSize.Width/2 - 1, y - realSourceSize.Height/2 - 1) };
			
			var sourceGraphics = sourceView.CreateGraphics();
			
			// Turns that corner into image coordinates, so it still refers to the same image pixel
			// after the popup view's zoom changes.
			sourceView.Display.ConvertCoordinates(sourceView, sourceGraphics, ImGearCoordConvModes.DEVICE_TO_IMAGE, sourcePoint);
			
			Bitmap popupBitmap = null;
			// A page with zero width or height produces no bitmap, and the popup keeps its
			// previous image.
			if (SourceView.Page.DIB.Width != 0 && SourceView.Page.DIB.Height != 0)
			{
				if (popupPageView == null)
				{
					popupPageView = new ImGearPageView();
					popupPageView.Page = SourceView.Page;
					popupPageView.Width = PopupWidth;
					popupPageView.Height = PopupHeight;
					CopyPageViewAttributes(SourceView, popupPageView);
				}

				var srcZoomInfo = SourceView.Display.GetZoomInfo(SourceView);
				// The popup's zoom is the source's own zoom multiplied by Zoom, so at source zoom
				// 0.5 and Zoom 2 the popup shows the image at 1:1.
				double ZoomX = srcZoomInfo.Horizontal.Value * Zoom;
				double ZoomY = srcZoomInfo.Vertical.Value * Zoom;

				popupPageView.Display.UpdateZoomFrom(new ImGearZoomInfo(
					ZoomX, ZoomY, 
					true, true));

				// Scrolling to 0,0 first makes the image-to-device conversion relative to the
				// unscrolled view; scrolling to the result then puts the chosen image pixel at the
				// popup's top-left corner.
				popupPageView.Display.ScrollTo(popupPageView, 0, 0);
				popupPageView.Display.ConvertCoordinates(popupPageView, sourceGraphics, ImGearCoordConvModes.IMAGE_TO_DEVICE, sourcePoint);
				popupPageView.Display.ScrollTo(popupPageView, sourcePoint[0].X, sourcePoint[0].Y);
				
				// Creates the bitmap from the source view's Graphics, so it uses that surface's
				// resolution.
				popupBitmap = new Bitmap(PopupWidth, PopupHeight, sourceGraphics);
				Graphics graphics = Graphics.FromImage(popupBitmap);
				popupPageView.Display.Draw(popupPageView, graphics);
				graphics.Dispose();
			}
			sourceGraphics.Dispose();
			if (popupBitmap != null)
			{
				// The bitmap of the previous move is shown no more: release it.
				Image shownBitmap = popupForm.pictureBox.Image;
				popupForm.pictureBox.Image = popupBitmap;
				if (shownBitmap != null)
					shownBitmap.Dispose();
				popupForm.Update();
			}
		}


		private void RedrawDestination(int x, int y)
		{
			if (destinationView != null && sourceView != null && SourceView.Page != null && SourceView.Display != null )
			{
				// A null page means the view was reset by UpdateSourceSize or a mouse press, so
				// the page, display settings and zoom are applied again here.
				if (DestinationView.Page == null)
				{
					DestinationView.Page = SourceView.Page;
					CopyPageViewAttributes(SourceView, DestinationView);
					// Unlike the popup, the destination gets Zoom as an absolute zoom and does not
					// multiply it by the source's zoom.
					DestinationView.Display.UpdateZoomFrom(new ImGearZoomInfo(Zoom, Zoom, true, true));
				}

				// The popup form's bounds were sized by UpdateSourceSize to the source area that
				// fills the destination view, so they serve as the region size here.
				Size realSourceSize = popupForm.Size;
				var sourcePoint = new ImGearPoint[] { new ImGearPoint(x - realSourceSize.Width/2 - 1, y - realSourceSize.Height/2 - 1) };
				var sourceGraphics = sourceView.CreateGraphics();
				
				// Same steps as in RedrawPopup: convert the corner to image coordinates, convert
				// it back in the unscrolled destination view, then scroll so that point becomes
				// its top-left corner.
				sourceView.Display.ConvertCoordinates(sourceView, sourceGraphics, ImGearCoordConvModes.DEVICE_TO_IMAGE, sourcePoint);				DestinationView.Display.ScrollTo(DestinationView, 0, 0);
				DestinationView.Display.ConvertCoordinates(DestinationView, sourceGraphics, ImGearCoordConvModes.IMAGE_TO_DEVICE, sourcePoint);
				DestinationView.Display.ScrollTo(DestinationView, sourcePoint[0].X, sourcePoint[0].Y);

				sourceGraphics.Dispose();
				DestinationView.Refresh();
				// Remembered so that later resizes and zoom changes can redraw around the same
				// point.
				lastDestinationCenter = new Point(x, y);
			}
		}
		#endregion

		#region Mouse events

		private void sourceView_MouseMove(object sender, MouseEventArgs e)
		{
			Rectangle rect = popupForm.Bounds;
			Point location = sourceView.PointToScreen(new Point(e.X, e.Y));
			// Recentres the form's rectangle on the cursor: bounds spanning 0–100 have centre 50,
			// so a cursor at screen X 300 moves them to 250–350.
			rect.Offset(location.X - (rect.Right + rect.Left) / 2, location.Y - (rect.Bottom + rect.Top) / 2);

			if (SourceView.Display == null)
				return;
			Rectangle srcBounds = sourceView.Bounds;
			// Bounds are in the parent's client coordinates, so they are converted to screen
			// coordinates before being compared with the screen-space cursor.
			if(sourceView.Parent != null)
				srcBounds = sourceView.Parent.RectangleToScreen(srcBounds);
			if(((e.Button & MouseButtons.Left) == MouseButtons.Left)
				&& srcBounds.Contains(location))
			{
				if(popupForm.IsPopUp)
				{
					if(isVistaOrBetter)
					{
						RedrawPopup(e.X, e.Y);
					}
					else
					{
						// Repaints the source area under the popup, plus 4 pixels on each side; on
						// these systems the popup itself is redrawn from the AfterDrawEvent
						// handler.
						int padding = 8;
						Rectangle clientRect = sourceView.RectangleToClient(rect);
						sourceView.Update(new ImGearRectangle(
							clientRect.Left - padding / 2,
							clientRect.Top - padding / 2,
							rect.Width + padding, rect.Height + padding));
					}
				}
				else
				{
					RedrawDestination(e.X, e.Y);
				}
				// The form follows the cursor in both modes; in destination mode the source view
				// is then updated at once.
				popupForm.Bounds = rect;
				if (sourceView != null && !popupForm.IsPopUp)
				{
					sourceView.Update();
				}
			}
		}


		private void RedrawDestination()
		{
			if (sourceView != null)
			{
				// Any remembered centre outside the source view, including the initial (-1, -1),
				// is replaced by the view's centre, for example (200, 150) for a 400×300 view.
				if (lastDestinationCenter.X < 0 ||
					lastDestinationCenter.X > sourceView.Width ||
					lastDestinationCenter.Y < 0 ||
					lastDestinationCenter.Y > sourceView.Height)
				{
					lastDestinationCenter = new Point(sourceView.Width/2, sourceView.Height/2);
				}
				RedrawDestination(lastDestinationCenter.X, lastDestinationCenter.Y);
			}
		}


		private void sourceView_MouseDown(object sender, MouseEventArgs e)
		{
			// Only a single left click on a view that has a page and a display starts magnifying;
			// double clicks are ignored.
			if (((e.Button & MouseButtons.Left) == MouseButtons.Left) &&
				sourceView.Page != null && SourceView.Display != null && e.Clicks < 2)
			{
				if (IsPopUp || DestinationView != null)
				{
					popupForm.Cursor = popupForm.Cursor;
					if (!IsPopUp && DestinationView != null)
					{
						// Clearing the destination page makes RedrawDestination attach the current
						// source page and its settings again.
						DestinationView.Page = null;
					}
					// The source cursor is saved here and restored on mouse-up, while the
					// magnifier's cursor is shown during the drag.
					oldSourceCursor = sourceView.Cursor;
					sourceView.Cursor = popupForm.Cursor;

					// Handles the press as a move, so the form is positioned and the content drawn
					// before the form first becomes visible.
					sourceView_MouseMove(sender, e);
					if (!popupForm.Visible)
					{
						popupForm.Visible = true;
						UpdateSourceSize();
					}
				}
			}
		}


		private void sourceView_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				popupForm.Visible = false;
				// Dropping the popup view makes the next press build a new one with the current
				// page and settings.
				popupPageView = null;
				if (oldSourceCursor != null)
				{
					sourceView.Cursor = oldSourceCursor;
				}
				oldSourceCursor = null;
			}
		}

		
		private void UpdateSourceSize()
		{
			Rectangle rect = popupForm.Bounds;
			Size sourceSize = new System.Drawing.Size();
			// The form's current centre is kept, so resizing grows or shrinks it around the point
			// last magnified.
			Point center = new Point((rect.Left + rect.Right) / 2, (rect.Top + rect.Bottom) / 2); 
			
			if (popupForm.IsPopUp)
			{
				sourceSize.Width = popupWidth;
				sourceSize.Height = popupHeight;
			}
			else 
			{
				// Resets the destination so that the next redraw applies the current zoom and page
				// settings.
				if (destinationView != null)
					destinationView.Page = null;

				if (destinationView != null && sourceView != null && sourceView.Display != null)
				{
					ImGearZoomInfo srcZoomInfo = SourceView.Display.GetZoomInfo(SourceView);
					// Source area equals destination size divided by Zoom, times the source zoom:
					// a 200-pixel-wide destination at Zoom 2 and source zoom 0.5 gives 200/2×0.5 =
					// 50.
					sourceSize.Width = (int)(DestinationView.Bounds.Width / Zoom * srcZoomInfo.Horizontal.Value);
					sourceSize.Height = (int)(DestinationView.Bounds.Height / Zoom * srcZoomInfo.Vertical.Value);
					// Truncation can yield 0 for small views or large zooms, so each dimension is
					// kept at least 1 pixel.
					if (sourceSize.Width == 0)
						sourceSize.Width = 1;
					if (sourceSize.Height == 0)
						sourceSize.Height = 1;
				}
				else
				{
					sourceSize.Width = 1;
					sourceSize.Height = 1;
				}
			}
			
			rect.X = center.X - sourceSize.Width / 2;
			rect.Width = sourceSize.Width;
			rect.Y = center.Y - sourceSize.Height / 2;
			rect.Height = sourceSize.Height;
			// Clamps the top-left corner to the screen origin, which shifts the form instead of
			// letting it start at negative coordinates.
			if (rect.X < 0)
				rect.X = 0;
			if (rect.Y < 0)
				rect.Y = 0;
			popupForm.Bounds = rect;
			popupForm.UpdateShape();
		}

		private void destinationView_SizeChanged(object sender, EventArgs e)
		{
			// In destination mode the magnified area depends on the destination's size, so a
			// resize recomputes it and redraws.
			if (!popupForm.IsPopUp)
			{
				UpdateSourceSize();
				RedrawDestination();
			}
		}

#endregion
	}
}

/*
 * Links two ImageGear page views showing the same page. A source view is scrolled by dragging in
 * it, and a destination view carries a marker of the source's visible area. Pressing or dragging
 * in the destination view with PanButton centres the source view on that image point. After each
 * scroll, F maps the source client area into destination pixels, keeps it in old and invalidates
 * the old and new areas. DrawPan then paints old whenever the destination draws. Event hooks are
 * attached only in the SourceView and DestinationView setters, so both views must be assigned
 * through those properties.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using ImageGear.Windows.Forms;
using A;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace ImageGear.WPF
{
	public class ImGearPanCtl : System.Windows.Controls.Control
	{
		/// <summary>
		/// Property names come from StringResources offsets. The defaults are no views, the left
		/// mouse button and the hand cursor.
		/// </summary>
		public static readonly DependencyProperty SourceViewProperty = DependencyProperty.Register(StringResources.GetString(81), typeof(ImGearPageView), typeof(ImGearPanCtl), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty SourceViewHostProperty = DependencyProperty.Register(StringResources.GetString(102), typeof(UIElement), typeof(ImGearPanCtl), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty DestinationViewProperty = DependencyProperty.Register(StringResources.GetString(131), typeof(ImGearPageView), typeof(ImGearPanCtl), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty PanButtonProperty = DependencyProperty.Register(StringResources.GetString(254), typeof(MouseButtons), typeof(ImGearPanCtl), new FrameworkPropertyMetadata((object)MouseButtons.Left));

		public static readonly DependencyProperty CursorProperty = DependencyProperty.Register(StringResources.GetString(273), typeof(Cursor), typeof(ImGearPanCtl), new FrameworkPropertyMetadata((object)Cursors.Hand));

		/// <summary>
		/// Exists only between a pan-button press and the matching release in the source view. The
		/// start point and scroll position are captured at the press, so every move is measured
		/// from the press, not from the previous move.
		/// </summary>
		internal class PanState
		{
			public Cursor PreviousCursor;

			public Point StartPoint;

			public ImageGear.Display.ImGearScrollInfo ScrollInfo;
		}

		private PanState panState;

		/// <summary>
		/// The marker rectangle in destination device pixels. F invalidates it before replacing it
		/// so the previous outline is repainted away.
		/// </summary>
		private System.Drawing.Rectangle old;

		public ImGearPanCtl()
		{
			// Makes bindings in the control's template resolve against the control's own
			// properties.
			DataContext = this;
		}

		[ReadOnly(true)]
		public ImGearPageView SourceView
		{
			get
			{
				return (ImGearPageView)GetValue(SourceViewProperty);
			}
			set
			{
                // A non-null view gets the mouse and invalidation handlers, and the marker is
                // recomputed at once. Assigning null detaches the handlers from the current view
                // before the value is cleared.
                if (null != value)
                {
                    value.MouseMove += new MouseEventHandler(sourceView_MouseMove);
                    value.MouseDown += new MouseEventHandler(sourceView_MouseDown);
                    value.MouseUp += new MouseEventHandler(sourceView_MouseUp);
                    value.Invalidated += new InvalidateEventHandler(sourceView_Invalidated);

                    F();
                }
                else if (SourceView != null)
                {
                    SourceView.MouseMove -= new MouseEventHandler(sourceView_MouseMove);
                    SourceView.MouseDown -= new MouseEventHandler(sourceView_MouseDown);
                    SourceView.MouseUp -= new MouseEventHandler(sourceView_MouseUp);
                    SourceView.Invalidated -= new InvalidateEventHandler(sourceView_Invalidated);
                }
                SetValue(SourceViewProperty, (object)value);
			}
		}

        /// <summary>
        /// Any repaint request on the source view recomputes the marker, so the marker tracks
        /// scroll or display changes made elsewhere.
        /// </summary>
        void sourceView_Invalidated(object sender, InvalidateEventArgs e)
        {
            F();
        }

        /// <summary>
        /// Swapped onto the source view when a pan starts; the view's previous cursor is restored
        /// on release.
        /// </summary>
        [Browsable(false)]
        [Description("Mouse cursor for source view.")]
		public Cursor Cursor
		{
			get
			{
				return (Cursor)GetValue(CursorProperty);
			}
			set
			{
				SetValue(CursorProperty, (object)value);
			}
		}

		[Description("Mouse button on which panning is to be executed.")]
		[ImGearFilter("Default")]
		public MouseButtons PanButton
		{
			get
			{
				return (MouseButtons)GetValue(PanButtonProperty);
			}
			set
			{
				SetValue(PanButtonProperty, (object)value);
			}
		}

		[ImGearFilter("Default")]
		[ReadOnly(true)]
		public ImGearPageView DestinationView
		{
			get
			{
				return (ImGearPageView)GetValue(DestinationViewProperty);
			}
			set
			{
               // Handlers are detached from the previous view before the new one is hooked, so a
               // replaced view stops driving this control. AfterDrawEvent is what keeps the marker
               // painted.
               ImGearPageView pv = (ImGearPageView)GetValue(DestinationViewProperty);
                if (pv != null)
                {
                    pv.MouseMove -= new MouseEventHandler(destinationView_MouseMove);
                    pv.MouseDown -= new MouseEventHandler(destinationView_MouseDown);
                    pv.MouseUp -= new MouseEventHandler(destinationView_MouseUp);
                    pv.SizeChanged -= new EventHandler(destinationView_SizeChanged);
                    pv.AfterDrawEvent -= new EventHandler<ImageGear.Windows.Forms.ImGearAfterDrawEventArgs>(DrawPan);
                }
               if (value != null)
                {
                    value.MouseMove += new MouseEventHandler(destinationView_MouseMove);
                    value.MouseDown += new MouseEventHandler(destinationView_MouseDown);
                    value.MouseUp += new MouseEventHandler(destinationView_MouseUp);
                    value.SizeChanged += new EventHandler(destinationView_SizeChanged);
                    value.AfterDrawEvent += new EventHandler<ImageGear.Windows.Forms.ImGearAfterDrawEventArgs>(DrawPan);
                }
                SetValue(DestinationViewProperty, (object)value);
			}
		}

		private void destinationView_MouseDown(object sender, MouseEventArgs e)
		{
			// The mask test passes when at least the PanButton buttons are down, so holding extra
			// buttons does not block it. Capture keeps move events coming while the pointer leaves
			// the view, so dragging keeps re-centring the source.
			if ((e.Button & PanButton) == PanButton)
			{
				DestinationView.Capture = true;
				E(e.X, e.Y);
			}
		}

		private void destinationView_MouseUp(object sender, MouseEventArgs e)
		{
			// Capture is released on any button, not only PanButton.
			DestinationView.Capture = false;
		}

		private void destinationView_MouseMove(object sender, MouseEventArgs e)
		{
			if ((e.Button & PanButton) == PanButton)
			{
				E(e.X, e.Y);
			}
		}

		/// <summary>
		/// Swaps edges when Width or Height is negative, so Left ends up at or left of Right and
		/// Top at or above Bottom.
		/// </summary>
		private ImageGear.Core.ImGearRectangle C(ImageGear.Core.ImGearRectangle A)
		{
			if (A.Width < 0)
			{
				int left = A.Left;
				A.Left = A.Right;
				A.Right = left;
			}
			if (A.Height < 0)
			{
				int top = A.Top;
				A.Top = A.Bottom;
				A.Bottom = top;
			}
			return A;
		}

		/// <summary>
		/// Copies orientation and anti-aliasing settings from A to B. It also pins B's content to
		/// the top-left and disables both of B's scrollbars.
		/// </summary>
		private void D(ImageGear.Windows.Forms.ImGearPageView A, ImageGear.Windows.Forms.ImGearPageView B)
		{
			B.Display.Orientation.Value = A.Display.Orientation.Value;
			B.Display.Layout.Alignment.Horizontal = ImageGear.Display.ImGearAlignmentHModes.LEFT;
			B.Display.Layout.Alignment.Vertical = ImageGear.Display.ImGearAlignmentVModes.TOP;
			ImageGear.Display.ImGearScrollInfo scrollInfo = B.Display.GetScrollInfo(B);
			scrollInfo.Horizontal.Mode = ImageGear.Display.ImGearScrollBarModes.SCROLLBAR_DISABLE;
			scrollInfo.Vertical.Mode = ImageGear.Display.ImGearScrollBarModes.SCROLLBAR_DISABLE;
			B.Display.UpdateScrollFrom(B, scrollInfo);
			B.Display.AntiAliasing.Method = A.Display.AntiAliasing.Method;
			B.Display.AntiAliasing.Threshold = A.Display.AntiAliasing.Threshold;
			B.Display.ColorAntiAliasing.Method = A.Display.ColorAntiAliasing.Method;
		}

		/// <summary>
		/// The new scroll position is the press-time scroll plus the press point minus the current
		/// point, so the content follows the pointer. For example, with a start scroll of (100,
		/// 40), a press at (200, 150) and the pointer now at (180, 160), it scrolls to (120, 30).
		/// </summary>
		private void sourceView_MouseMove(object sender, MouseEventArgs e)
		{
			if (panState != null)
			{
				int pos = panState.ScrollInfo.Vertical.Pos;
				int pos2 = panState.ScrollInfo.Horizontal.Pos;
                SourceView.Display.ScrollTo(SourceView, pos2 - e.X + (int)panState.StartPoint.X, pos - e.Y + (int)panState.StartPoint.Y);
				F();
				if (DestinationView != null)
				{
					DestinationView.Refresh();
				}
				if (SourceView != null)
				{
					SourceView.Refresh();
				}
			}
		}

		/// <summary>
		/// Centres the source view on destination point (A, B). First it converts that point to
		/// image coordinates. Then it measures the source's visible size in image units and backs
		/// off half of it. Finally it converts the resulting top-left image point into a source
		/// scroll position. Each Graphics object is created only for one conversion and disposed
		/// right after it.
		/// </summary>
		private void E(int A, int B)
		{
			ImageGear.Core.ImGearPoint[] array = new ImageGear.Core.ImGearPoint[1];
			array[0].X = A;
			array[0].Y = B;
			System.Drawing.Graphics graphics = DestinationView.CreateGraphics();
			DestinationView.Display.ConvertCoordinates(DestinationView, graphics, ImageGear.Display.ImGearCoordConvModes.DEVICE_TO_IMAGE, array);
			graphics.Dispose();
			System.Drawing.Rectangle displayRectangle = SourceView.DisplayRectangle;
			ImageGear.Core.ImGearPoint[] array2 = new ImageGear.Core.ImGearPoint[2];
			array2[0].X = displayRectangle.Left;
			array2[0].Y = displayRectangle.Top;
			array2[1].X = displayRectangle.Right;
			array2[1].Y = displayRectangle.Bottom;
			graphics = SourceView.CreateGraphics();
			SourceView.Display.ConvertCoordinates(SourceView, graphics, ImageGear.Display.ImGearCoordConvModes.DEVICE_TO_IMAGE, array2);
			graphics.Dispose();
			// Gives the size of the source's visible area in image (DIB) units; half of it is
			// subtracted so the clicked point lands in the centre rather than at the top-left
			// corner. A rotated or flipped view gives the corners in reverse order: the size is then
			// negative, which still centres the point (a System.Windows.Size would refuse it).
			System.Drawing.Size size = new System.Drawing.Size(array2[1].X - array2[0].X, array2[1].Y - array2[0].Y);
			// For example, a click at image X 500 with a visible width of 300 gives 500 - 150 =
			// 350. The cast to int truncates the fraction.
			int x = (int)((double)array[0].X - size.Width / 2.0);
			int y = (int)((double)array[0].Y - size.Height / 2.0);
			ImageGear.Core.ImGearPoint[] array3 = new ImageGear.Core.ImGearPoint[1];
			array3[0].X = x;
			array3[0].Y = y;
			graphics = SourceView.CreateGraphics();
			ImageGear.Display.ImGearScrollInfo scrollInfo = SourceView.Display.GetScrollInfo(SourceView);
			SourceView.Display.ConvertCoordinates(SourceView, graphics, ImageGear.Display.ImGearCoordConvModes.IMAGE_TO_DEVICE, array3);
			// The converted point is relative to the source's current viewport. Adding the current
			// scroll position turns it into the absolute position that ScrollTo takes.
			array3[0].X += scrollInfo.Horizontal.Pos;
			array3[0].Y += scrollInfo.Vertical.Pos;
			graphics.Dispose();
            SourceView.Display.ScrollTo(SourceView, array3[0].X, array3[0].Y);
			F();
			if (DestinationView != null)
			{
				DestinationView.Refresh();
			}
			if (SourceView != null)
			{
				SourceView.Refresh();
			}
		}

		/// <summary>
		/// Paints the marker rectangle old in light green on top of each destination redraw, so the
		/// outline survives every repaint.
		/// </summary>
		private void DrawPan(System.Object sender, ImageGear.Windows.Forms.ImGearAfterDrawEventArgs e)
		{
			System.Drawing.Rectangle rect = new System.Drawing.Rectangle(old.Location, old.Size);
			rect.Inflate(-1, -1);
			e.graphics.DrawRectangle(System.Drawing.Pens.LightGreen, old);
			rect.Inflate(-2, -2);
			rect.Offset(1, 1);
			e.graphics.DrawRectangle(System.Drawing.Pens.LightGreen, old);
		}

		/// <summary>
		/// Does nothing unless both views exist, the source has a page and a display, and neither
		/// view is disposed. A destination without a page gets the source's page at actual size.
		/// The source client corners go from device to image coordinates, then from image to
		/// destination device coordinates.
		/// </summary>
		private void F()
		{
			if (DestinationView != null)
			{
				if (SourceView != null)
				{
					if (SourceView.Page != null)
					{
						if (SourceView.Display != null && !SourceView.IsDisposed && !DestinationView.IsDisposed)
						{
							if (DestinationView.Page == null)
							{
								DestinationView.Page = SourceView.Page;
								DestinationView.Display.Layout.FitMode = ImageGear.Display.ImGearFitModes.ACTUAL_SIZE;
							}
							ImageGear.Core.ImGearRectangle clientRectangle = ((ImageGear.Display.IImGearScrollableView)SourceView).ClientRectangle;
							ImageGear.Core.ImGearPoint[] array = new ImageGear.Core.ImGearPoint[2];
							array[0].X = clientRectangle.Left;
							array[0].Y = clientRectangle.Top;
							array[1].X = clientRectangle.Right;
							array[1].Y = clientRectangle.Bottom;
							System.Drawing.Graphics graphics = SourceView.CreateGraphics();
							SourceView.Display.ConvertCoordinates(SourceView, graphics, ImageGear.Display.ImGearCoordConvModes.DEVICE_TO_IMAGE, array);
							graphics.Dispose();
							graphics = DestinationView.CreateGraphics();
							DestinationView.Display.ConvertCoordinates(DestinationView, graphics, ImageGear.Display.ImGearCoordConvModes.IMAGE_TO_DEVICE, array);
							graphics.Dispose();
							System.Drawing.Point point = new System.Drawing.Point(array[0].X, array[0].Y);
							System.Drawing.Point point2 = new System.Drawing.Point(array[1].X, array[1].Y);
							// The corners are clamped to the destination: the top-left to at least
							// 0, the bottom-right to at most Bounds minus 1. For example, (-5, 10)
							// and (130, 90) in a 120x100 view become (0, 10) and (119, 90), giving
							// a 119x80 rectangle.
							if (point.X < 0)
							{
								point.X = 0;
							}
							if (point.Y < 0)
							{
								point.Y = 0;
							}
							if (point2.X >= DestinationView.Bounds.Width)
							{
								point2.X = DestinationView.Bounds.Width - 1;
							}
							if (point2.Y >= DestinationView.Bounds.Height)
							{
								point2.Y = DestinationView.Bounds.Height - 1;
							}
							System.Drawing.Rectangle rectangle = new System.Drawing.Rectangle(point, new System.Drawing.Size(point2.X - point.X, point2.Y - point.Y));
							// Invalidating the previous rectangle before storing the new one
							// repaints over the old outline. Update then paints both areas now
							// rather than on a later paint message.
							DestinationView.Invalidate(old);
							old = rectangle;
							DestinationView.Invalidate(old);
							DestinationView.Update();
						}
					}
				}
			}
		}

		/// <summary>
		/// A pan starts only with the PanButton, a loaded page and a display, and never on a
		/// double-click. The immediate MouseMove call has a zero offset, so it re-applies the
		/// captured scroll and draws the marker. Capture keeps the drag alive outside the view.
		/// </summary>
		private void sourceView_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & PanButton) == PanButton)
			{
				if (SourceView.Page != null)
				{
					if (SourceView.Display != null && e.Clicks < 2)
					{
                        panState = new PanState();
                        panState.PreviousCursor = SourceView.Cursor;
                        panState.StartPoint.X = e.X;
                        panState.StartPoint.Y = e.Y;
                        panState.ScrollInfo = SourceView.Display.GetScrollInfo(SourceView);
                        SourceView.Cursor = Cursor;
						sourceView_MouseMove(sender, e);
						SourceView.Capture = true;
					}
				}
			}
		}

		/// <summary>
		/// The cursor is restored and the pan ended only for the PanButton; capture is dropped on
		/// any button.
		/// </summary>
		private void sourceView_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & PanButton) == PanButton)
			{
				if (panState != null)
				{
					SourceView.Cursor = panState.PreviousCursor;
					panState = null;
				}
			}
			SourceView.Capture = false;
		}

		/// <summary>
		/// Resizing the destination changes how image points map to its pixels, so the marker is
		/// recomputed.
		/// </summary>
		private void destinationView_SizeChanged(object sender, EventArgs e)
		{
			F();
		}

		static ImGearPanCtl()
		{
			// Makes WPF look up this control's default style by its own type instead of the base
			// Control's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ImGearPanCtl), new FrameworkPropertyMetadata(typeof(ImGearPanCtl)));
		}
	}
}

/*
 * Links two page views so that the destination shows the source's whole page with a rectangle
 * marking the part visible in the source. Dragging in the source scrolls it by hand, and pressing
 * or dragging in the destination centres the source on that point. Both paths end in
 * RedrawDestination, which also runs on any source invalidation and on destination resize. It
 * copies the source page and orientation into the destination, maps the source's visible area
 * through image coordinates into destination pixels and stores the result in panRect. Drawing
 * happens later, in the destination's AfterDrawEvent.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ImageGear.Core;
using ImageGear.Display;


namespace ImageGear.Windows.Forms
{
	/// <summary>
	/// Component that shows a whole image in a destination view and marks the area visible in the source view.
	/// </summary>
    /// <remarks>
	/// Drop the component onto the form. Then set the source and the destination view
	/// using SourceView and DestinationView properties.
	/// The destination view can have no page set. In this case the component will
	/// show the page of the source view in the destination view. After that it 
	/// will follow the changes.
    /// </remarks>
	public class ImGearPan : Component
	{
		private Container components;
		/// <summary>
		/// Non-null only during a source drag, from a qualifying MouseDown until the pan button is
		/// released; MouseMove scrolls only while it is set.
		/// </summary>
		private PanSrcDragParams DragParams;
		private ImGearPageView sourceView;
		private MouseButtons panButton = MouseButtons.Left;
		/// <summary>
		/// Last navigation rectangle in destination device pixels; RedrawDestination invalidates
		/// the old and the new value so the previous frame is erased.
		/// </summary>
		private Rectangle panRect = new Rectangle(0, 0, 0, 0);
		private ImGearPageView destinationView;
		private Cursor oldDestinationViewCursor;
		private Color lineColor = Color.LightGreen;
		private float lineThickness = 1.0F;
		private Cursor sourceViewCursor = Cursors.Hand;

		/// <summary>
		/// Adding the component to the container lets the designer's container dispose it with the
		/// form.
		/// </summary>
		public ImGearPan(IContainer container)
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			container.Add(this);

			InitializeComponent();
			AdjustNavigationRectangleByImage = false;
			LineColor = Color.LightGreen;
			DestinationViewCursor = Cursors.Hand;
		}



		public ImGearPan()
		{
			InitializeComponent();
			AdjustNavigationRectangleByImage = false;
			DestinationViewCursor = Cursors.Hand;
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Assigning null through the setters detaches every event handler from both views
			// before disposal.
			DestinationView = null;
			SourceView = null;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			//
			// ImGearPan
			//
			components = new Container();
			PanButton = MouseButtons.Left;
		}
 
		#region Properties

		/// <summary>
		/// Which mouse button is responsible for the pan control. 
		/// </summary>
		public MouseButtons PanButton
		{
			set { panButton = value; }
			get { return panButton;  }
		}


		/// <summary>
		/// View that should be navigated
		/// </summary>
		public ImGearPageView SourceView
		{
			// Handlers are removed from the previous view before they are attached to the new one,
			// so reassigning a view never doubles subscriptions; removal with a fresh delegate
			// works because delegates compare equal by target and method.
			set 
			{
				if (sourceView != null)
				{
					sourceView.MouseMove -= new System.Windows.Forms.MouseEventHandler(sourceView_MouseMove);
					sourceView.MouseDown -= new System.Windows.Forms.MouseEventHandler(sourceView_MouseDown);
					sourceView.MouseUp -= new System.Windows.Forms.MouseEventHandler(sourceView_MouseUp);
					sourceView.Invalidated -= new InvalidateEventHandler(value_Invalidated);
				}
				if (value != null)
				{
					value.MouseMove += new System.Windows.Forms.MouseEventHandler(sourceView_MouseMove);
					value.MouseDown += new System.Windows.Forms.MouseEventHandler(sourceView_MouseDown);
					value.MouseUp += new System.Windows.Forms.MouseEventHandler(sourceView_MouseUp);
					value.Invalidated += new InvalidateEventHandler(value_Invalidated);
				}
				sourceView = value;
			}

			get {return sourceView; }
		}

		/// <summary>
		/// Cursor of the source page view area.
		/// </summary>
		public Cursor SourceViewCursor
		{
			set { sourceViewCursor = value; }
			get { return this.sourceViewCursor;  }
		}

		/// <summary>
		/// Cursor of the destination page view area.
		/// </summary>
		public Cursor DestinationViewCursor {get; set;}

		/// <summary>
		/// View that shows a whole image
		/// </summary>
		public ImGearPageView DestinationView
		{
			// AfterDrawEvent is the hook that paints the rectangle, so a view assigned here gets
			// the overlay on each redraw.
			set 
			{ 
				if( destinationView != null )
				{
					destinationView.MouseMove -= new System.Windows.Forms.MouseEventHandler(destinationView_MouseMove);
					destinationView.MouseDown -= new System.Windows.Forms.MouseEventHandler(destinationView_MouseDown);
					destinationView.MouseUp -= new System.Windows.Forms.MouseEventHandler(destinationView_MouseUp);
					destinationView.SizeChanged -= new System.EventHandler(destinationView_SizeChanged);
					destinationView.AfterDrawEvent -= new EventHandler<ImGearAfterDrawEventArgs>(this.DrawPan);
					
				}

				destinationView = value;
				
				if( destinationView != null ) 
				{
					destinationView.MouseMove += new System.Windows.Forms.MouseEventHandler(destinationView_MouseMove);
					destinationView.MouseDown += new System.Windows.Forms.MouseEventHandler(destinationView_MouseDown);
					destinationView.MouseUp += new System.Windows.Forms.MouseEventHandler(destinationView_MouseUp);
					destinationView.SizeChanged += new System.EventHandler(destinationView_SizeChanged);
					destinationView.AfterDrawEvent += new EventHandler<ImGearAfterDrawEventArgs>(this.DrawPan);
				}

				
			}

			get {return destinationView;  }
		}

		/// <summary>
		/// Adjust the lines of the navigation through the destination view by its image.
		/// </summary>
		public bool AdjustNavigationRectangleByImage {get; set;}

		/// <summary>
		/// Color of the pan navigation rectangle.
		/// </summary>
		public Color LineColor
		{
			get { return lineColor;  }
			
			set 
			{ 
				lineColor = value;
				if( destinationView != null )
				{
					destinationView.Invalidate();
				}
			}
		}


		/// <summary>
		/// Thickness of the pan navigation rectangle's lines.
		/// </summary>
		public float LineThickness
		{
			get { return lineThickness;  }
			
			set 
			{ 
				// Accepts values greater than 0 and up to 100 inclusive; anything else throws
				// before the field changes.
				if (value <= 0 || value > 100)
				{
					throw new ArgumentOutOfRangeException("value", "Illegal value for line thicknes: Not in 0 - 100 range");
				}

				lineThickness = value;
				if( destinationView != null )
				{
					destinationView.Invalidate();
				}
			}
		}

		#endregion
		#region Events

        /// <summary>
        /// Any repaint request of the source, such as a scroll or zoom, recomputes the rectangle.
        /// </summary>
        void value_Invalidated(object sender, InvalidateEventArgs e)
        {
			RedrawDestination();
        }

        private void destinationView_MouseDown(object sender, MouseEventArgs e)
        {
			// The test requires every bit of panButton to be present in e.Button.
			if( (e.Button & panButton) == panButton)
			{
				// Capturing keeps mouse-move events coming while the pointer leaves the
				// destination during a drag.
				DestinationView.Capture = true;
				SetPanCenter(e.X, e.Y);
				oldDestinationViewCursor = destinationView.Cursor;
				destinationView.Cursor = DestinationViewCursor;
			}
        }

        private void destinationView_MouseUp(object sender, MouseEventArgs e)
        {
			// Runs for any button, restoring the cursor saved at MouseDown and releasing capture.
			destinationView.Cursor =  oldDestinationViewCursor;
			oldDestinationViewCursor = null;

			destinationView.Capture = false;
        }

        private void destinationView_MouseMove(object sender, MouseEventArgs e)
        {
			if( (e.Button & panButton) == panButton)
			{
				SetPanCenter(e.X, e.Y);
			}
        }

        private void sourceView_MouseDown(object sender, MouseEventArgs e)
        {
			// A drag starts only with a page and a display present, and e.Clicks < 2 leaves
			// double-clicks out.
			if( (e.Button & panButton) == panButton && sourceView.Page != null && SourceView.Display != null && e.Clicks < 2)
			{
				DragParams = new PanSrcDragParams();
				DragParams.oldSourceViewCursor = sourceView.Cursor;
				DragParams.initialPoint.X = e.X;
				DragParams.initialPoint.Y = e.Y;
				// The scroll position at drag start is the base that every later move offsets
				// from.
				DragParams.scrollInfo = sourceView.Display.GetScrollInfo(sourceView);
				sourceView.Cursor = sourceViewCursor;
				// Calling the move handler at the start point gives a zero offset, so the
				// rectangle is drawn right away.
				sourceView_MouseMove(sender, e);

				sourceView.Capture = true;
			}
        }

        private void sourceView_MouseUp(object sender, MouseEventArgs e)
        {
			if( (e.Button & panButton) == panButton)
			{
				if( DragParams != null)
				{
					sourceView.Cursor = DragParams.oldSourceViewCursor;
					DragParams = null;
				}
			}

			sourceView.Capture = false;

        }

        private void sourceView_MouseMove(object sender, MouseEventArgs e)
        {
			if( DragParams != null)
			{			
				int vertPos = DragParams.scrollInfo.Vertical.Pos;
				int horPos = DragParams.scrollInfo.Horizontal.Pos;

                // The content follows the hand: with a start scroll of 100, a start X of 50 and a
                // current X of 30, the target is 100 - 30 + 50 = 120, so dragging left by 20
                // scrolls right by 20.
                sourceView.Display.ScrollTo(sourceView, horPos - e.X + DragParams.initialPoint.X, vertPos - e.Y + DragParams.initialPoint.Y);

				RedrawDestination();

				if( DestinationView != null ) DestinationView.Refresh();
				if( SourceView != null ) SourceView.Refresh();
			}		
        }

		#endregion
		#region Support procedures

		/// <summary>
		/// Turns a destination point into a source scroll position that centres the source on it.
		/// The point goes to image coordinates, the source's display rectangle is measured in image
		/// pixels, and half of that size is subtracted to get the top-left corner. For example, a
		/// click mapping to image point (500, 400) with a source showing 200 x 100 image pixels
		/// gives (400, 350). That corner is converted back to source device coordinates for
		/// ScrollTo.
		/// </summary>
		private void SetPanCenter(int X, int Y)
		{
			// Without a display there is no coordinate mapping, so the click is ignored.
			if( destinationView.Display == null )
			{
				return;
			}
			//convert DP mouse coords to DIB coordinates
			ImGearPoint[] point = new ImGearPoint[1];
			point[0].X = X;
			point[0].Y = Y;
			Graphics g = destinationView.CreateGraphics();
			destinationView.Display.ConvertCoordinates( 
                destinationView,
				g,
				ImGearCoordConvModes.DEVICE_TO_IMAGE,
				point
				);
			g.Dispose();

			//find how much DIB takes the source view
			Rectangle sourceDispRect = sourceView.DisplayRectangle;
			ImGearPoint[] oppCorners = new ImGearPoint[2];
			oppCorners[0].X = sourceDispRect.Left;
			oppCorners[0].Y = sourceDispRect.Top;
			oppCorners[1].X = sourceDispRect.Right;
			oppCorners[1].Y = sourceDispRect.Bottom;
			g = sourceView.CreateGraphics();
			sourceView.Display.ConvertCoordinates( 
                sourceView,
				g,
				ImGearCoordConvModes.DEVICE_TO_IMAGE,
				oppCorners
				);
			g.Dispose();
			Size sizeInDIB = new Size(oppCorners[1].X - oppCorners[0].X, oppCorners[1].Y - oppCorners[0].Y);

			//calculate the scrollinfo
			int horPos = point[0].X - sizeInDIB.Width / 2;
			int vertPos = point[0].Y - sizeInDIB.Height / 2;
			ImGearPoint[] DIBPoint = new ImGearPoint[1];
			DIBPoint[0].X = horPos;
			DIBPoint[0].Y = vertPos;
			g = sourceView.CreateGraphics();
            ImGearScrollInfo si = sourceView.Display.GetScrollInfo(sourceView);

            sourceView.Display.ConvertCoordinates(sourceView, g, ImGearCoordConvModes.IMAGE_TO_DEVICE, DIBPoint);
            // The device point is offset by the current scroll position so the target is in the
            // same scroll coordinates that GetScrollInfo reports and ScrollTo takes.
            DIBPoint[0].X += si.Horizontal.Pos;
            DIBPoint[0].Y += si.Vertical.Pos;

			g.Dispose();

           sourceView.Display.ScrollTo( sourceView, DIBPoint[0].X, DIBPoint[0].Y );
		   RedrawDestination();

		   if (DestinationView != null) DestinationView.Refresh();
           if (SourceView != null) SourceView.Refresh();	
		}

        internal class PanSrcDragParams
        {
            public Cursor oldSourceViewCursor;
            public Point initialPoint;
            public ImGearScrollInfo scrollInfo;
        };

	
        #endregion

		/// <summary>
		/// Paints the stored panRect with the configured colour and thickness after each
		/// destination draw.
		/// </summary>
		private void DrawPan(object sender, ImGearAfterDrawEventArgs e)
		{
			Rectangle PanBorder = new Rectangle(panRect.Location, panRect.Size);

			using (Pen pen = new Pen(lineColor, lineThickness))
			{
				PanBorder.Inflate(-1, -1);
				e.graphics.DrawRectangle(pen, panRect);
				PanBorder.Inflate(-2, -2);
				PanBorder.Offset(1, 1);
				e.graphics.DrawRectangle(pen, panRect);
			}
		}

		/// <summary>
		/// Does nothing unless both views exist, are not disposed and the source has a page and a
		/// display.
		/// </summary>
		private void RedrawDestination()
		{
			if (destinationView != null && 
			    sourceView != null &&  
			    SourceView.Page != null && 
				SourceView.Display != null &&
				!sourceView.IsDisposed && 
				!destinationView.IsDisposed)
			{
				if (DestinationView.Page == null || DestinationView.Page != SourceView.Page)
				{
                    // Assigning the page resets the fit mode to FIT_TO_DEVICE so the destination
                    // shows the whole page.
                    DestinationView.Page = SourceView.Page;
                    this.DestinationView.Display.Layout.FitMode = ImGearFitModes.FIT_TO_DEVICE;
                }

				if (DestinationView.Display.Orientation.Value != SourceView.Display.Orientation.Value)
				{
					DestinationView.Display.Orientation.Value = SourceView.Display.Orientation.Value;
				}

				// The source's client rectangle corners are converted to image coordinates, which
				// both views share.
				ImGearRectangle DispRect = ((IImGearScrollableView)sourceView).ClientRectangle;
				ImGearPoint[] corners = new ImGearPoint[2];
				corners[0].X = DispRect.Left;
				corners[0].Y = DispRect.Top;
				corners[1].X = DispRect.Right;
				corners[1].Y = DispRect.Bottom;
				Graphics g = sourceView.CreateGraphics();
				sourceView.Display.ConvertCoordinates(
                    sourceView,
					g,
					ImGearCoordConvModes.DEVICE_TO_IMAGE,
					corners
					);
				g.Dispose();

				// When enabled, the clamp uses image bounds, so a zoomed-out or over-scrolled
				// source yields a rectangle that stops at the image edge.
				if (AdjustNavigationRectangleByImage)
				{
					if (corners[0].X < 0)
					{
						corners[0].X = 0;
					}
					if (corners[0].Y < 0)
					{
						corners[0].Y = 0;
					}
					if (corners[1].X > destinationView.Page.DIB.Width)
					{
						corners[1].X = destinationView.Page.DIB.Width;
					}
					if (corners[1].Y > destinationView.Page.DIB.Height)
					{
						corners[1].Y = destinationView.Page.DIB.Height;
					}
				}

				g = destinationView.CreateGraphics();
				destinationView.Display.ConvertCoordinates(
                    destinationView,
					g,
					ImGearCoordConvModes.IMAGE_TO_DEVICE,
					corners
					);
				g.Dispose();

				Point newLocation = new Point(corners[0].X, corners[0].Y);
				Point newEndPoint = new Point(corners[1].X, corners[1].Y);

				// Otherwise the clamp uses the destination control's bounds; the - 1 keeps the
				// right and bottom lines inside the control.
				if (!AdjustNavigationRectangleByImage)
				{
					if (newLocation.X < 0)
					{
						newLocation.X = 0;
					}
					if (newLocation.Y < 0)
					{
						newLocation.Y = 0;
					}
					if (newEndPoint.X >= DestinationView.Bounds.Width)
					{
						newEndPoint.X = DestinationView.Bounds.Width - 1;
					}
					if (newEndPoint.Y >= DestinationView.Bounds.Height)
					{
						newEndPoint.Y = DestinationView.Bounds.Height - 1;
					}
				}

				Rectangle newRect = new Rectangle(newLocation, new Size(newEndPoint.X - newLocation.X, newEndPoint.Y - newLocation.Y));
				// Invalidating the old and new areas and then calling Update repaints both at
				// once, so the old frame is erased and AfterDrawEvent draws the new one.
				DestinationView.Invalidate(panRect);
				panRect = newRect;
				DestinationView.Invalidate(panRect);
				DestinationView.Update();
			}			
		}

		/// <summary>
		/// A size change alters the destination's image-to-device mapping, so the rectangle must be
		/// recomputed.
		/// </summary>
		private void destinationView_SizeChanged(object sender, EventArgs e)
		{
			RedrawDestination();
		}
    }
}

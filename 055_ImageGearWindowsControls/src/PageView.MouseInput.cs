/*
 * Routes mouse, wheel, enter/leave and focus events on the page view to the interaction that
 * MouseTool selects: hand panning, a floating magnifier, rectangle zoom, rectangle selection,
 * click zoom in and out, or, for any other tool, the annotation calls on Q. A gesture spans three
 * calls that share state. OnMouseDown records the start (m_MouseStart and HE for panning, U and T
 * for the rectangle tools, V for the magnifier). OnMouseMove scrolls the view or resizes the drag
 * rectangle from that start, and OnMouseUp or a mouse leave ends the gesture and removes any
 * overlay from ElementCanvas. Screen points become image points through
 * Display.ConvertCoordinates, and two properties map the mouse tool to an annotation controller
 * name and mark type.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.ART;
using ImageGear.Display;
using ImageGear.Windows;

namespace ImageGear.Windows.Controls
{
	/// <summary>
	/// Implements a container for displaying a single <see cref="ImGearPage">page</see> from a document set. 
	/// Supports image annotation.
	/// </summary>
	public partial class PageView : Control, IImGearScrollableView, IImGearCommandManager
	{
		#region Properties

		/// <summary>
		/// Gets or sets a value indicating whether mouse wheel scroll is enabled.
		/// </summary>		
		public bool IsMouseWheelScrollEnabled
		{
			// PageView_MouseWheel reads this; when it is false the wheel does nothing in this
			// control.
			get { return (bool)GetValue(IsMouseWheelScrollEnabledProperty); }
			set { SetValue(IsMouseWheelScrollEnabledProperty, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Converts the <see cref="System.Windows.FrameworkElement"/> coordinates into image coordinates.
		/// </summary>
		/// <param name="element">The framework element to convert.</param>
		/// <returns>An <see cref="ImGearRectangle"/> that holds the conversion results.</returns>
		private ImGearRectangle ConvertUICanvasElementCoordinatesToDevice(FrameworkElement element)
		{
			// With no page bitmap there is nothing to map onto, so an empty rectangle comes back;
			// with a positive MinimumArea, OnMouseUp then treats the drag as too small.
			if (Display == null || Display.Page == null || Display.Page.DIB == null)
			{
				return new ImGearRectangle(0, 0, 0, 0);
			}
			// The element's top-left and bottom-right corners in control coordinates, taken from
			// its Canvas placement and size.
			double left = Canvas.GetLeft(element);
			double top = Canvas.GetTop(element);
			double right = left + element.Width;
			double bottom = top + element.Height;

			ImGearDoublePoint[] pS = new ImGearDoublePoint[2] { new ImGearDoublePoint(left, top), new ImGearDoublePoint(right, bottom) };
			// Both corners are converted in place. Math.Abs keeps width and height non-negative if
			// the conversion reverses the corner order. Example: if the display maps at zoom 2
			// with no scroll, (10,20) and (110,70) become (5,10) and (55,35), giving x=5, y=10,
			// width=50, height=25.
			Display.ConvertCoordinates(this, ImGearCoordConvModes.DEVICE_TO_IMAGE, pS);
			int x = (int)Math.Round(pS[0].X);
			int y = (int)Math.Round(pS[0].Y);
			int width = Math.Abs(x - (int)Math.Round(pS[1].X));
			int height = Math.Abs(y - (int)Math.Round(pS[1].Y));
			return new ImGearRectangle(x, y, width, height);
		}

		/// <summary>
		/// Handles the MouseDown event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		protected override void OnMouseDown(MouseButtonEventArgs e)
		{
			// Without a display no tool runs, but the base handler and the focus request at the
			// end still do.
			if (Display != null)
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					// Every left press, whatever the tool, first clears the previous selection
					// rectangle from the canvas and resets SelectionRectangle to empty.
					if(MouseToolSettings!=null)
					{
						if(MouseToolSettings.Select!=null)
						{
							ElementCanvas.Children.Remove(MouseToolSettings.Select.A);
							MouseToolSettings.Select.SelectionRectangle=new ImGearRectangle(0,0,0,0);
						}
					}
					switch (MouseTool)
					{
						case ImGearMouseTool.None:
							break;
						case ImGearMouseTool.HandPan:
							// A press starts panning only when no pan is already running and
							// panning is enabled.
							if (!m_MouseScrolling && IsHandPanEnabled)
							{
								{
									// With InteractionArea set to Image, a press where
									// IsPointValid fails leaves the pan unstarted.
									if (MouseToolSettings.HandPan.InteractionArea == ImGearInteractionArea.Image)
									{
										if (!IsPointValid(new Point(e.GetPosition(this).X, e.GetPosition(this).Y)))
											break;
									}
								}
								// The scroll position at the press (HE) and the press point are
								// the baseline OnMouseMove offsets from. m_MouseScrolling is set
								// only if capture succeeds, so moves outside the control keep
								// arriving during the drag.
								HE = Display.GetScrollInfo(this);
								m_MouseStart = e.GetPosition(this);

								if (CaptureMouse())
								{
									m_MouseScrolling = true;
								}
							}
							break;
						case ImGearMouseTool.Magnifier:
							// The magnifier is shown only when both of its configured dimensions
							// are positive.
							if (MouseToolSettings.Magnifier.Width > 0)
							{
								if (MouseToolSettings.Magnifier.Height > 0)
								{
									// The magnifier PageView is created on the first press and
									// reused after that; pageView_Loaded completes its zoom and
									// position once it has loaded.
									if (m_MagnifierWindow == null)
									{
										m_MagnifierWindow = new PageView();
										m_MagnifierWindow.Loaded += new RoutedEventHandler(pageView_Loaded);
										m_MagnifierWindow.ElementHorizontalScrollBar = new ScrollBar();
										m_MagnifierWindow.ElementVerticalScrollBar = new ScrollBar();
									}
									else
									{
										// A reused magnifier is taken off the canvas first,
										// because adding an element that is already a child of the
										// panel throws.
										if (ElementCanvas.Children.Contains(m_MagnifierWindow))
										{
											ElementCanvas.Children.Remove(m_MagnifierWindow);
										}
									}
									// Each press gives the magnifier a new display on the current
									// page, so the settings copied below follow the main view's
									// current state.
									m_MagnifierWindow.Display = new ImGearPresentationPageDisplay(Display.Page);
									m_MagnifierWindow.Width = MouseToolSettings.Magnifier.Width;
									m_MagnifierWindow.Height = MouseToolSettings.Magnifier.Height;
									// The cursor stays hidden while the lens follows the pointer;
									// OnMouseUp restores the magnifier cursor. V holds the pointer
									// position that MoveMagnifier centres on.
									this.Cursor = Cursors.None;
									CopyDisplayToDisplay(Display, m_MagnifierWindow.Display);

									V.X = e.GetPosition(this).X;
									V.Y = e.GetPosition(this).Y;

									ElementCanvas.Children.Add(m_MagnifierWindow);
									// The lens starts at Z index 0; pageView_Loaded raises it to
									// 1.
									Panel.SetZIndex(m_MagnifierWindow, 0);
								}
							}
							break;
						case ImGearMouseTool.RectangleZoom:
							// U keeps the press point as the fixed corner of the drag. A press
							// that fails IsPointValid leaves T unset, so later moves draw nothing.
							U = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);
							{
								if (MouseToolSettings.RectangleZoom.InteractionArea==ImGearInteractionArea.Image)
								{
									if (!IsPointValid(U))
										break;
								}
							}
							// Rectangle A starts at the press point with zero size; OnMouseMove
							// adds it to the canvas on the first move.
							T = true;
							Canvas.SetLeft(MouseToolSettings.RectangleZoom.A, U.X);
							Canvas.SetTop(MouseToolSettings.RectangleZoom.A, U.Y);
							MouseToolSettings.RectangleZoom.A.Width = 0;
							MouseToolSettings.RectangleZoom.A.Height = 0;
							break;
						case ImGearMouseTool.Select:
							// Same start as rectangle zoom, using the Select settings and
							// rectangle.
							U = new Point(e.GetPosition(this).X, e.GetPosition(this).Y);
							{
								if(MouseToolSettings.Select.InteractionArea==ImGearInteractionArea.Image)
								{
									if(!IsPointValid(U))
										return;
								}
							}
							T=true;
							Canvas.SetLeft(MouseToolSettings.Select.A,U.X);
							Canvas.SetTop(MouseToolSettings.Select.A,U.Y);
							MouseToolSettings.Select.A.Width=0;
							MouseToolSettings.Select.A.Height=0;
							break;
						case ImGearMouseTool.ZoomIn:
							if (MouseToolSettings != null)
								if (MouseToolSettings.ZoomIn != null)
								{
									if (MouseToolSettings.ZoomIn.InteractionArea == ImGearInteractionArea.Image)
									{
										if (!IsPointValid(new Point(e.GetPosition(this).X, e.GetPosition(this).Y)))
											break;
									}

									// Both axes are marked Fixed and scaled by ZoomFactor.
									// Example: a zoom of 1.0 with ZoomFactor 2 becomes 2.0; Update
									// then redraws the view.
									ImGearZoomInfo zoomInfo = Display.GetZoomInfo(this);
									zoomInfo.Horizontal.Fixed = true;
									zoomInfo.Vertical.Fixed = true;
									zoomInfo.Horizontal.Value *= MouseToolSettings.ZoomIn.ZoomFactor;
                                    zoomInfo.Vertical.Value *= MouseToolSettings.ZoomIn.ZoomFactor;
									Display.UpdateZoomFrom(zoomInfo);
									Update();
								}
							break;
						case ImGearMouseTool.ZoomOut:
							if (MouseToolSettings != null)
								if (MouseToolSettings.ZoomOut != null)
								{
									if (MouseToolSettings.ZoomOut.InteractionArea == ImGearInteractionArea.Image)
									{
										if (!IsPointValid(new Point(e.GetPosition(this).X, e.GetPosition(this).Y)))
											break;
									}

									ImGearZoomInfo zoomInfo = Display.GetZoomInfo(this);
									zoomInfo.Horizontal.Fixed = true;
									zoomInfo.Vertical.Fixed = true;
									// The new zoom is applied only while both axes stay above
									// 0.005. Example: a zoom of 0.01 with ZoomFactor 0.5 gives
									// 0.005, which is not above the limit, so the zoom stays at
									// 0.01.
									double newZoomHorz = zoomInfo.Horizontal.Value * MouseToolSettings.ZoomOut.ZoomFactor;
									double newZoomVert = zoomInfo.Vertical.Value * MouseToolSettings.ZoomOut.ZoomFactor;
									// Don't allow zoom to go to zero or negative values, which could potentially cause exceptions
									if (newZoomHorz > 0.005 && newZoomVert > 0.005)
									{
										zoomInfo.Horizontal.Value = newZoomHorz;
										zoomInfo.Vertical.Value = newZoomVert;
										Display.UpdateZoomFrom(zoomInfo);
										Update();
									}
								}
							break;
						default:
							// Every other tool goes to the annotation calls.
							// ImGearARTAccessDeniedException is caught and ignored, so a refused
							// action makes the press do nothing.
							if (AnnotationsAreAvailable())
							{
								try
								{
									Point mouseDownPosition = e.GetPosition(this);
									HandleMouseDown(mouseDownPosition.X, mouseDownPosition.Y);
								}
								catch (ImGearARTAccessDeniedException)
								{
								}
							}
							break;

					}
				}
			}
			// The base handler runs first, then the view takes keyboard focus if it can.
			base.OnMouseDown(e);
			if (Focusable)
				Focus();
		}
		/// <summary>
		/// Handles the MouseMove event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseEventArgs"/> instance containing the event data.</param>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (Display != null)
			{
				switch (MouseTool)
				{
					case ImGearMouseTool.None:
						break;
					case ImGearMouseTool.ZoomIn:
						break;
					case ImGearMouseTool.ZoomOut:
						break;
					case ImGearMouseTool.HandPan:
						// The pointer's offset from the press point is added to the press-time
						// scroll position. Example: press at (100,100), scroll at (40,0), pointer
						// now at (70,110) gives ScrollTo(70,-10), so the content follows the
						// pointer.
						if (m_MouseScrolling)
						{
							Point currentMousePosition = e.GetPosition(this);
							ImGearScrollInfo newScrollInfo = Display.ScrollTo(this,
								HE.Horizontal.Pos + (int)(m_MouseStart.X - currentMousePosition.X),
								HE.Vertical.Pos + (int)(m_MouseStart.Y - currentMousePosition.Y));
							Update(true);
						}
						break;
					case ImGearMouseTool.Magnifier:
						// The lens moves only while it is on the canvas, that is between a
						// magnifier press and the release or mouse leave.
						if (m_MagnifierWindow != null)
						{
							if (m_MagnifierWindow.Display != null)
							{
								if (ElementCanvas.Children.Contains(m_MagnifierWindow))
								{
									this.Cursor = Cursors.None;
									V.X = e.GetPosition(this).X;
									V.Y = e.GetPosition(this).Y;
									MoveMagnifier();
								}
							}
						}
						break;
					case ImGearMouseTool.RectangleZoom:
						// T is true only between a valid press and the release, so plain hovering
						// draws nothing.
						if (T)
						{
							if (MouseToolSettings != null)
							{
								if (MouseToolSettings.RectangleZoom != null)
								{
									if (MouseToolSettings.RectangleZoom.InteractionArea == ImGearInteractionArea.Image)
									{
										// A point off the image leaves the rectangle as it was at
										// its last valid position.
										if (!IsPointValid(new Point(e.GetPosition(this).X, e.GetPosition(this).Y)))
											break;
									}
									// The rectangle spans the press point U and the pointer: the
									// smaller coordinates place it and the absolute differences
									// size it, so a drag works in any direction. Example:
									// U=(200,150), pointer at (120,180) gives left 120, top 150,
									// width 80, height 30.
									Canvas.SetLeft(MouseToolSettings.RectangleZoom.A, Math.Min(e.GetPosition(this).X, U.X));
									Canvas.SetTop(MouseToolSettings.RectangleZoom.A, Math.Min(e.GetPosition(this).Y, U.Y));
									MouseToolSettings.RectangleZoom.A.Width = Math.Abs(e.GetPosition(this).X - U.X);
									MouseToolSettings.RectangleZoom.A.Height = Math.Abs(e.GetPosition(this).Y - U.Y);
									if (!ElementCanvas.Children.Contains(MouseToolSettings.RectangleZoom.A))
									{
										// The rectangle joins the canvas on the first move after a
										// press.
										int addChildIndex = ElementCanvas.Children.Add(MouseToolSettings.RectangleZoom.A);
									}
								}
							}
						}
						break;
					case ImGearMouseTool.Select:
						if(T)
						{
							if(MouseToolSettings!=null)
							{
								if(MouseToolSettings.Select!=null)
								{
									if(MouseToolSettings.Select.InteractionArea==ImGearInteractionArea.Image)
									{
										if(!IsPointValid(new Point(e.GetPosition(this).X, e.GetPosition(this).Y)))
											break;
									}
									Canvas.SetLeft(MouseToolSettings.Select.A, Math.Min(e.GetPosition(this).X, U.X));
									Canvas.SetTop(MouseToolSettings.Select.A, Math.Min(e.GetPosition(this).Y, U.Y));
									MouseToolSettings.Select.A.Width = Math.Abs(e.GetPosition(this).X - U.X);
									MouseToolSettings.Select.A.Height = Math.Abs(e.GetPosition(this).Y - U.Y);
									// Select also refreshes SelectionRectangle in image
									// coordinates on every move, so it always matches the drawn
									// rectangle.
									MouseToolSettings.Select.SelectionRectangle=ConvertUICanvasElementCoordinatesToDevice(MouseToolSettings.Select.A);
									if(!ElementCanvas.Children.Contains(MouseToolSettings.Select.A))
									{
										int addChildIndex=ElementCanvas.Children.Add(MouseToolSettings.Select.A);
									}
								}
							}
						}
						break;
					default:
						// Other tools forward each move to the annotation calls and ignore
						// ImGearARTAccessDeniedException.
						Point mouseMovePosition = e.GetPosition(this);
						if (AnnotationsAreAvailable())
						{
							try
							{
								HandleMouseMove(mouseMovePosition.X, mouseMovePosition.Y);
							}
							catch (ImGearARTAccessDeniedException)
							{
							}
						}
						break;

				}
			}
			base.OnMouseMove(e);
		}

		/// <summary>
		/// Handles the MouseUp event.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.Input.MouseButtonEventArgs"/> instance containing the event data.</param>
		protected override void OnMouseUp(MouseButtonEventArgs e)
		{
			// Capture is released for every button and tool. This ends the capture taken for
			// panning, and the capture that pageView_Loaded takes for the magnifier.
			ReleaseMouseCapture();
			if (Display != null)
			{
				if (e.ChangedButton == MouseButton.Left)
				{
					switch (MouseTool)
					{
						case ImGearMouseTool.None:
							break;
						case ImGearMouseTool.ZoomIn:
							break;
						case ImGearMouseTool.ZoomOut:
							break;
						case ImGearMouseTool.HandPan:
							// Only a pan that actually started needs ending.
							if (m_MouseScrolling)
							{
								HandlePanMouseUp();
							}
							break;
						case ImGearMouseTool.Magnifier:
							{
								// Restores the magnifier's configured cursor, which OnMouseDown
								// and OnMouseMove hid, and removes the lens.
								this.Cursor = MouseToolSettings.Magnifier.Cursor;
								HandleMagnifierMouseUp();
							}
							break;
						case ImGearMouseTool.RectangleZoom:
							if (MouseToolSettings != null)
							{
								if (MouseToolSettings.RectangleZoom != null)
								{
									// T is cleared first, so no later move resizes the rectangle
									// even if the checks below return early.
									T = false;
									// MinimumArea is measured in image pixels. Example: with
									// MinimumArea 100, an 8 by 10 image rectangle (80) is
									// discarded without zooming. base.OnMouseUp is called before
									// the early return so the base class still sees the release.
									if (MouseToolSettings.RectangleZoom.MinimumArea > 0)
									{
										ImGearRectangle rect = ConvertUICanvasElementCoordinatesToDevice(MouseToolSettings.RectangleZoom.A);
										if (rect.Width * rect.Height < MouseToolSettings.RectangleZoom.MinimumArea)
										{
											ElementCanvas.Children.Remove(MouseToolSettings.RectangleZoom.A);
											base.OnMouseUp(e);
											return;
										}

									}
									// A zero-width or zero-height rectangle, such as a click
									// without a drag, does not zoom.
									if (MouseToolSettings.RectangleZoom.A.Width > 0)
									{
										if (MouseToolSettings.RectangleZoom.A.Height > 0)
										{
											// Control coordinates are rounded by adding 0.5 and
											// truncating, so a left edge of 12.6 becomes 13.
											ImGearRectangle zoomRectangle = new ImGearRectangle((int)(Canvas.GetLeft(MouseToolSettings.RectangleZoom.A) + 0.5), (int)(Canvas.GetTop(MouseToolSettings.RectangleZoom.A) + 0.5), (int)(MouseToolSettings.RectangleZoom.A.Width + 0.5), (int)(MouseToolSettings.RectangleZoom.A.Height + 0.5));
											Display.ZoomToRectangle(this, zoomRectangle);
											Update();
										}
									}

									// The drag rectangle is removed whether or not a zoom took
									// place.
									ElementCanvas.Children.Remove(MouseToolSettings.RectangleZoom.A);

								}
							}
							break;
						case ImGearMouseTool.Select:
							// After release the selection rectangle and SelectionRectangle remain
							// unless the area is below MinimumArea; OnMouseDown clears them at the
							// next left press.
							T = false;
							if(MouseToolSettings.Select.MinimumArea > 0)
							{
								ImGearRectangle rect = ConvertUICanvasElementCoordinatesToDevice(MouseToolSettings.Select.A);
								if(rect.Width * rect.Height < MouseToolSettings.Select.MinimumArea)
								{
									ElementCanvas.Children.Remove(MouseToolSettings.Select.A);
									MouseToolSettings.Select.SelectionRectangle = new ImGearRectangle(0, 0, 0, 0);
								}
							}
							break;
						default:
							// Other tools pass the release to the annotation calls, ignoring
							// ImGearARTAccessDeniedException.
							if (AnnotationsAreAvailable())
							{
								try
								{
									Point mouseUpPosition = e.GetPosition(this);
									HandleMouseUp(mouseUpPosition.X, mouseUpPosition.Y);
								}
								catch (ImGearARTAccessDeniedException)
								{
								}
							}
							break;
					}
				}
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Runs when the magnifier element loads. It captures the mouse for the view so moves keep
		/// reaching OnMouseMove. It sets the lens zoom to Magnifier.Zoom times the main view's zoom
		/// on each axis (for example 3 × 0.5 = 1.5), places the lens, and raises its Z index to 1.
		/// </summary>
		private void pageView_Loaded(object sender, RoutedEventArgs e)
		{
			CaptureMouse();
			ImGearZoomInfo zoomInfo = Display.GetZoomInfo(this);
			double magXZoom = MouseToolSettings.Magnifier.Zoom * zoomInfo.Horizontal.Value;
			double magYZoom = MouseToolSettings.Magnifier.Zoom * zoomInfo.Vertical.Value;
			m_MagnifierWindow.Display.UpdateZoomFrom(new ImGearZoomInfo(magXZoom, magYZoom, true, true));
			m_MagnifierWindow.Update(true);
			MoveMagnifier();
			Panel.SetZIndex(m_MagnifierWindow, 1);
		}

		private void HandleMouseDown(double x, double y)
		{
			// Passes the press position, in control coordinates, to Q.K.
			Q.K(x, y);
		}

		/// <summary>
		/// Places the lens around the pointer, then scrolls its view so the image point under the
		/// pointer sits at the lens centre. It does nothing until a lens with a display exists.
		/// </summary>
		private void MoveMagnifier()
		{
			if ((m_MagnifierWindow == null) || (m_MagnifierWindow.Display == null))
				return;

			// The lens is centred on V and clamped to the control. Example: width 200, ActualWidth
			// 800, V.X 750 gives left 650, which overflows to 850, so left becomes 600.
			double left = V.X - MouseToolSettings.Magnifier.Width / 2;
			if (left < 0)
				left = 0;
			if (left + MouseToolSettings.Magnifier.Width > ActualWidth)
				left = ActualWidth - MouseToolSettings.Magnifier.Width;
			double top = V.Y - MouseToolSettings.Magnifier.Height / 2;
			if (top < 0)
				top = 0;
			if (top + MouseToolSettings.Magnifier.Height > ActualHeight)
				top = ActualHeight - MouseToolSettings.Magnifier.Height;

			Canvas.SetLeft(m_MagnifierWindow, left);
			Canvas.SetTop(m_MagnifierWindow, top);

			// The pointer goes from device to image coordinates on the main display, then, after
			// the lens is scrolled to its origin, from image to lens device coordinates. The
			// result is the point's position in the unscrolled lens.
			ImGearPoint[] pts = new ImGearPoint[1];
			pts[0].X = Convert.ToInt32(V.X);
			pts[0].Y = Convert.ToInt32(V.Y);
			Display.ConvertCoordinates(this, ImGearCoordConvModes.DEVICE_TO_IMAGE, pts);
			ImGearScrollInfo scrollInfo = m_MagnifierWindow.Display.ScrollTo(m_MagnifierWindow, 0, 0);
			m_MagnifierWindow.Display.ConvertCoordinates(m_MagnifierWindow, ImGearCoordConvModes.IMAGE_TO_DEVICE, pts);

			// Scrolling by that position minus half the lens size centres the point; values below
			// zero are clamped to 0.
			int destinationLeft = Convert.ToInt32(pts[0].X - MouseToolSettings.Magnifier.Width / 2);
			if (destinationLeft < 0)
				destinationLeft = 0;
			int destinationTop = Convert.ToInt32(pts[0].Y - MouseToolSettings.Magnifier.Height / 2);
			if (destinationTop < 0)
				destinationTop = 0;
			m_MagnifierWindow.Display.ScrollTo(m_MagnifierWindow, destinationLeft, destinationTop);
			m_MagnifierWindow.Update(true);
		}

		private void HandleMouseMove(double x, double y)
		{
			// Passes the move position to Q.O.
			Q.O(x, y);
		}

		private void HandleMouseUp(double x, double y)
		{
			// Passes the release position to Q.N.
			Q.N(x, y);
		}

		/// <summary>
		/// Ends a pan; OnMouseUp and PageView_MouseLeave both call this.
		/// </summary>
		private void HandlePanMouseUp()
		{
			m_MouseScrolling = false;
			this.ReleaseMouseCapture();
		}

		private void HandleMagnifierMouseUp()
		{
			// A leave can come before any magnifier press, when no lens exists yet.
			if (m_MagnifierWindow == null)
				return;
			if (ElementCanvas.Children.Contains(m_MagnifierWindow))
			{
				ElementCanvas.Children.Remove(m_MagnifierWindow);
			}
		}
		/// <summary>
		/// Leaving the control ends the gesture in progress. A pan stops, the lens is removed, and
		/// a rectangle zoom is cancelled with no zoom. Select only clears T, so its rectangle and
		/// SelectionRectangle stay.
		/// </summary>
		private void PageView_MouseLeave(object sender, MouseEventArgs e)
		{
			if (Display == null)
                return;

            switch (MouseTool)
			{
                case ImGearMouseTool.HandPan:
                    HandlePanMouseUp();
					break;
                case ImGearMouseTool.Magnifier:
					HandleMagnifierMouseUp();
					break;
                case ImGearMouseTool.RectangleZoom:
					T=false;
					if(MouseToolSettings!=null)
						if(MouseToolSettings.RectangleZoom != null)
							ElementCanvas.Children.Remove(MouseToolSettings.RectangleZoom.A);
					break;
				case ImGearMouseTool.Select:
					T = false;
					break;
			}
		}

		/// <summary>
		/// Entering applies the configured cursor of the current tool; the other tools keep the
		/// cursor already set.
		/// </summary>
		private void PageView_MouseEnter(object sender, MouseEventArgs e)
		{
			if (MouseToolSettings == null)
                return;

            switch (MouseTool)
			{
                case ImGearMouseTool.Magnifier:
                    Cursor = MouseToolSettings.Magnifier.Cursor;
                    break;
                case ImGearMouseTool.HandPan:
                    Cursor = MouseToolSettings.HandPan.Cursor;
                    break;
                case ImGearMouseTool.RectangleZoom:
                    Cursor = MouseToolSettings.RectangleZoom.Cursor;
                    break;
                case ImGearMouseTool.ZoomIn:
                    Cursor = MouseToolSettings.ZoomIn.Cursor;
                    break;
                case ImGearMouseTool.ZoomOut:
                    Cursor = MouseToolSettings.ZoomOut.Cursor;
                    break;
				case ImGearMouseTool.Select:
					Cursor = MouseToolSettings.Select.Cursor;
					break;
            }
        }

        /// <summary>
        /// Copies the orientation, LUT, resampling, anti-aliasing and background of one display to
        /// another. Layout and scrolling are forced to fit-to-device, top-left alignment and
        /// disabled scroll bars. OnMouseDown uses this to match the lens to the main view.
        /// </summary>
        private void CopyDisplayToDisplay(IImGearPageDisplay sourceDisplay, IImGearPageDisplay destinationDisplay)
        {
			destinationDisplay.Orientation.Value = sourceDisplay.Orientation.Value;
            destinationDisplay.LUT = sourceDisplay.LUT;
            destinationDisplay.Resampling.Method = sourceDisplay.Resampling.Method;
            destinationDisplay.Layout.FitMode = ImGearFitModes.FIT_TO_DEVICE;
            destinationDisplay.Layout.Alignment.Horizontal = ImGearAlignmentHModes.LEFT;
            destinationDisplay.Layout.Alignment.Vertical = ImGearAlignmentVModes.TOP;
            ImGearScrollInfo scrollInfo = new ImGearScrollInfo();
            scrollInfo.Horizontal.Mode = ImGearScrollBarModes.SCROLLBAR_DISABLE;
            scrollInfo.Vertical.Mode = ImGearScrollBarModes.SCROLLBAR_DISABLE;
            destinationDisplay.UpdateScrollFrom(m_MagnifierWindow, scrollInfo);

            destinationDisplay.AntiAliasing.Method = sourceDisplay.AntiAliasing.Method;
            destinationDisplay.AntiAliasing.Threshold = sourceDisplay.AntiAliasing.Threshold;
            destinationDisplay.ColorAntiAliasing.Method = sourceDisplay.ColorAntiAliasing.Method;
            destinationDisplay.Background.Color.Red = sourceDisplay.Background.Color.Red;
            destinationDisplay.Background.Color.Green = sourceDisplay.Background.Color.Green;
            destinationDisplay.Background.Color.Blue = sourceDisplay.Background.Color.Blue;
            destinationDisplay.Background.Color.Reserved = sourceDisplay.Background.Color.Reserved;
            destinationDisplay.Background.Mode = sourceDisplay.Background.Mode;
        }

		/// <summary>
		/// Gives the annotation controller name for each mark-creation tool. For CreateCustomMark
		/// it gives CustomMarkController, or an empty string when that is null. SelectMark and any
		/// other tool also give an empty string.
		/// </summary>
		internal string SelectedMarkAnnotator
		{
			get
			{
				switch (MouseTool)
				{
					case ImGearMouseTool.CreateCurveMark:
						return "ImGearARTCurveMarkController";					
					case ImGearMouseTool.CreateEllipseMark:
						return "ImGearARTEllipseMarkController";
					case ImGearMouseTool.CreateFreehandMark:
						return "ImGearARTFreehandMarkController";
					case ImGearMouseTool.CreateImageMark:
						return "ImGearARTImageMarkController";
					case ImGearMouseTool.CreateLineMark:
						return "ImGearARTLineMarkController";
					case ImGearMouseTool.CreatePointMark:
						return "ImGearARTPointMarkController";
					case ImGearMouseTool.CreatePolygonMark:
						return "ImGearARTPolygonMarkController";
					case ImGearMouseTool.CreatePolylineMark:
						return "ImGearARTPolylineMarkController";
					case ImGearMouseTool.CreateRectangleMark:
						return "ImGearARTRectangleMarkController";
					case ImGearMouseTool.CreateRulerMark:
						return "ImGearARTRulerMarkController";
					case ImGearMouseTool.CreatePolyRulerMark:
						return "ImGearARTPolyRulerMarkController";
					case ImGearMouseTool.CreateTextMark:
						return "ImGearARTTextMarkController";
					case ImGearMouseTool.CreateProtractorMark:
						return "ImGearARTProtractorMarkController";
					case ImGearMouseTool.CreateCustomMark:
						if (CustomMarkController != null)
							return CustomMarkController;
						return "";
					case ImGearMouseTool.CreatePopupTextMark:
						return "ImGearARTPopupTextMarkController";
					case ImGearMouseTool.SelectMark:
					default:
						return "";
				}
			}
		}

		/// <summary>
		/// The getter gives the mark type of each creation tool and 0 for SelectMark or any other
		/// tool. The setter does the reverse and chooses SelectMark for any type it does not list,
		/// 0 included. Example: setting iartnMTLine selects CreateLineMark, and reading back then
		/// gives iartnMTLine.
		/// </summary>
		internal ImGearARTMarkType SelectedMarkType
		{
			get
			{
				switch (MouseTool)
				{
					case ImGearMouseTool.CreateCurveMark:
						return ImGearARTMarkType.iartnMTCurve;
					case ImGearMouseTool.CreateEllipseMark:
						return ImGearARTMarkType.iartnMTEllipse;
					case ImGearMouseTool.CreateFreehandMark:
                        return ImGearARTMarkType.iartnMTFreehand;
					case ImGearMouseTool.CreateImageMark:
                        return ImGearARTMarkType.iartnMTImage;
					case ImGearMouseTool.CreateLineMark:
                        return ImGearARTMarkType.iartnMTLine;
					case ImGearMouseTool.CreatePointMark:
                        return ImGearARTMarkType.iartnMTPoint;
					case ImGearMouseTool.CreatePolygonMark:
                        return ImGearARTMarkType.iartnMTPolygon;
					case ImGearMouseTool.CreatePolylineMark:
                        return ImGearARTMarkType.iartnMTPolyline;
					case ImGearMouseTool.CreateRectangleMark:
                        return ImGearARTMarkType.iartnMTRectangle;
					case ImGearMouseTool.CreateRulerMark:
                        return ImGearARTMarkType.iartnMTRuler;
					case ImGearMouseTool.CreatePolyRulerMark:
                        return ImGearARTMarkType.iartnMTPolyRuler;
					case ImGearMouseTool.CreateTextMark:
                        return ImGearARTMarkType.iartnMTText;
					case ImGearMouseTool.CreateProtractorMark:
                        return ImGearARTMarkType.iartnMTProtractor;
					case ImGearMouseTool.CreateCustomMark:
                        return ImGearARTMarkType.iartnMTCustom;
					case ImGearMouseTool.CreatePopupTextMark:
                        return ImGearARTMarkType.iartnMTPopupText;
					case ImGearMouseTool.SelectMark:
					default:
						return 0;
				}
			}
			set
			{
				switch (value)
				{
					case ImGearARTMarkType.iartnMTFreehand:
						MouseTool = ImGearMouseTool.CreateFreehandMark;
						break;
					case ImGearARTMarkType.iartnMTLine:
						MouseTool = ImGearMouseTool.CreateLineMark;
						break;
					case ImGearARTMarkType.iartnMTPolyline:
						MouseTool = ImGearMouseTool.CreatePolylineMark;
						break;
					case ImGearARTMarkType.iartnMTRuler:
						MouseTool = ImGearMouseTool.CreateRulerMark;
						break;
                    case ImGearARTMarkType.iartnMTProtractor:
                        MouseTool = ImGearMouseTool.CreateProtractorMark;
                        break;
					case ImGearARTMarkType.iartnMTCurve:
						MouseTool = ImGearMouseTool.CreateCurveMark;
						break;
					case ImGearARTMarkType.iartnMTEllipse:
						MouseTool = ImGearMouseTool.CreateEllipseMark;
						break;
					case ImGearARTMarkType.iartnMTImage:
						MouseTool = ImGearMouseTool.CreateImageMark;
						break;
					case ImGearARTMarkType.iartnMTPoint:
						MouseTool = ImGearMouseTool.CreatePointMark;
						break;
					case ImGearARTMarkType.iartnMTPolygon:
						MouseTool = ImGearMouseTool.CreatePolygonMark;
						break;
					case ImGearARTMarkType.iartnMTRectangle:
						MouseTool = ImGearMouseTool.CreateRectangleMark;
						break;
					case ImGearARTMarkType.iartnMTPolyRuler:
						MouseTool = ImGearMouseTool.CreatePolyRulerMark;
						break;
					case ImGearARTMarkType.iartnMTText:
						MouseTool = ImGearMouseTool.CreateTextMark;
						break;
					case ImGearARTMarkType.iartnMTCustom:
						MouseTool = ImGearMouseTool.CreateCustomMark;
						break;
					case ImGearARTMarkType.iartnMTPopupText:
						MouseTool = ImGearMouseTool.CreatePopupTextMark;
						break;
					default:
						MouseTool = ImGearMouseTool.SelectMark;
						break;
				}
			}
		}

        #region Scripted_class_PageView_override_HandleMouseWheel
	    
		/// <summary>
		/// The wheel scrolls vertically with no modifier keys and horizontally with Shift alone;
		/// any other modifier combination, or IsMouseWheelScrollEnabled being false, leaves the
		/// event unused.
		/// </summary>
		private void PageView_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (Display == null)
				return;

            if (IsMouseWheelScrollEnabled)
			{
				if (Keyboard.Modifiers == 0)
				{
					// The scroll bar value drops by the wheel delta, so rolling up scrolls toward
					// the top. Example: value 300 and Delta 120 give 180. The bar is updated and
					// the same position is then passed to Display.HandleScroll.
					int pos = (int)ElementVerticalScrollBar.Value - e.Delta;
					ElementVerticalScrollBar.Value = pos;
					Display.HandleScroll(this, ImGearScrollBarType.Vertical, pos);
					return;
				}
				else if (Keyboard.Modifiers == ModifierKeys.Shift)
				{
					int pos = (int)ElementHorizontalScrollBar.Value - e.Delta;
					ElementHorizontalScrollBar.Value = pos;
					Display.HandleScroll(this, ImGearScrollBarType.Horizontal, pos);
					return;
				}
			}
		}
	    #endregion

		private void SetAskMarkChanges(bool value)
		{
			// Passes the flag straight to Q.L.
			Q.L = value;
		}

        private void SetEditMode(bool value)
		{
			// Passes the flag straight to Q.M.
			Q.M = value;
		}

		private void PageView_LostFocus(object sender, RoutedEventArgs e)
		{
			// When focus leaves while SelectMark is active, both flags are set to false;
			// ImGearARTAccessDeniedException from either setter is ignored.
			if (MouseTool == ImGearMouseTool.SelectMark)
			{
				if (AnnotationsAreAvailable())
				{
					try
					{
						SetAskMarkChanges(false);
						SetEditMode(false);
					}
					catch (ImGearARTAccessDeniedException)
					{
					}
				}
			}
		}

		#endregion
    }
}

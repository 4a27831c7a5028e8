/*
 * Resizes or reshapes one mark by dragging a handle. ResizeType picks which edges move for
 * box-shaped marks (text, rectangle, ellipse, image), and the point ID picks which vertex moves
 * for lines, rulers, poly marks and protractors. Each Draw converts the points to image
 * coordinates, lets the limiter adjust them, applies the new geometry, fires a modify event and
 * redraws. Complete then normalizes the box so its width and height are not negative.
 */
using System;

using ImageGear.Core;

namespace ImageGear.ART.Windows.Controls
{
	class ResizeAction : Action
	{
		#region Constructor

		public ResizeAction(Annotator annotator, ImGearARTPage page,
			ImGearARTMark mark, ResizeType type, int pointID)
			: base(annotator, page)
		{
			_mark = mark;
			_type = type;
			_pointID = pointID;
		}

		#endregion

		#region Event handlers

		public override void Draw(ImGearPoint[] points)
		{
			// points[1] is the current drag position used by every branch, so at least two points
			// are required.
			if ( points.Length < 2 )
				return;

			points = ConvertToImage(points);

			InteractionLimiter.Evaluate(points);

			int x;
			int y;
			int width;
			int height;

			switch (_mark.Type)
			{
				case ImGearARTMarkType.Text:
				{
					ImGearARTText txtMark = _mark as ImGearARTText;

					// A point ID of -1 means the text box itself is being resized; any other ID
					// moves the callout end.
					if ( _pointID == -1 )
					{
						x = txtMark.X;
						y = txtMark.Y;
						width = txtMark.Width;
						height = txtMark.Height;

						if ( resizeRect(points, ref x, ref y, ref width, ref height) )
						{
							txtMark.X = x;
							txtMark.Y = y;
							txtMark.Width = width;
							txtMark.Height = height;
						}
					}
					else if ( txtMark.Callout != null )
					{
						// Callout coordinates are stored relative to the text box origin: text at
						// (100,50) dragged to (130,40) gives a callout of (30,-10).
						ImGearPoint pt = resizePoint(points);
						txtMark.Callout.X = pt.X - txtMark.X;
						txtMark.Callout.Y = pt.Y - txtMark.Y;
					}

					break;
				}
				case ImGearARTMarkType.Rectangle:
				{
					ImGearARTRectangle rectMark = _mark as ImGearARTRectangle;
					x = rectMark.X;
					y = rectMark.Y;
					width = rectMark.Width;
					height = rectMark.Height;

					if ( resizeRect(points, ref x, ref y, ref width, ref height) )
					{
						rectMark.X = x;
						rectMark.Y = y;
						rectMark.Width = width;
						rectMark.Height = height;
					}
					break;
				}
				case ImGearARTMarkType.Ellipse:
				{
					ImGearARTEllipse ellipseMark = _mark as ImGearARTEllipse;
					x = ellipseMark.X;
					y = ellipseMark.Y;
					width = ellipseMark.Width;
					height = ellipseMark.Height;

					if (resizeRect(points, ref x, ref y, ref width, ref height))
					{
						ellipseMark.X = x;
						ellipseMark.Y = y;
						ellipseMark.Width = width;
						ellipseMark.Height = height;
					}
					break;
				}
				case ImGearARTMarkType.Line:
				{
					ImGearARTLine lineMark = _mark as ImGearARTLine;
					if ( _pointID == 0 )
						lineMark.StartPoint = resizePoint(points);

					if ( _pointID == 1)
						lineMark.EndPoint = resizePoint(points);

					break;
				}
				case ImGearARTMarkType.Ruler:
				{
					ImGearARTRuler rulerMark = _mark as ImGearARTRuler;
					if ( _pointID == 0 )
						rulerMark.StartPoint = resizePoint(points);

					if ( _pointID == 1)
						rulerMark.EndPoint = resizePoint(points);

					break;
				}
				case ImGearARTMarkType.Polygon:
				{
					ImGearARTPolygon polygonMark = _mark as ImGearARTPolygon;
					// For poly marks the point ID is the vertex index passed to SetPoint.
					polygonMark.SetPoint(_pointID, resizePoint(points));
					break;
				}
				case ImGearARTMarkType.Polyline:
				{
					ImGearARTPolyline polylineMark = _mark as ImGearARTPolyline;
					polylineMark.SetPoint(_pointID, resizePoint(points));
					break;
				}
				case ImGearARTMarkType.PolyRuler:
				{
					ImGearARTPolyRuler polyrulerMark = _mark as ImGearARTPolyRuler;
					polyrulerMark.SetPoint(_pointID, resizePoint(points));
					break;
				}
				case ImGearARTMarkType.Curve:
				{
					ImGearARTCurve curveMark = _mark as ImGearARTCurve;
					curveMark.SetPoint(_pointID, resizePoint(points));
					break;
				}
				case ImGearARTMarkType.Point:
				{
					ImGearARTPoint pointMark = _mark as ImGearARTPoint;
					pointMark.X = resizePoint(points).X;
					pointMark.Y = resizePoint(points).Y;
					break;
				}
				case ImGearARTMarkType.Protractor:
				{
					ImGearARTProtractor protractorMark = _mark as ImGearARTProtractor;
					if( points.Length > 1 )
					{
						// IDs 0, 1 and 2 select the start, head and end points; any other ID
						// changes nothing.
						if ( _pointID == 0 )
							protractorMark.StartPoint = resizePoint(points);

						if ( _pointID == 1)
							protractorMark.HeadPoint = resizePoint(points);

						if ( _pointID == 2)
							protractorMark.EndPoint = resizePoint(points);
					}
					break;
				}
				case ImGearARTMarkType.Image:
				{
					ImGearARTImage imgMark = _mark as ImGearARTImage;
					x = imgMark.X;
					y = imgMark.Y;
					width = imgMark.Width;
					height = imgMark.Height;

					if (resizeRect(points, ref x, ref y, ref width, ref height))
					{
						imgMark.X = x;
						imgMark.Y = y;
						imgMark.Width = width;
						imgMark.Height = height;
					}
					break;
				}
			}

			// Fired on every drag step, even when the selected branch changed nothing.
			_annotator.FireModifyEvent(
				new ModifyMarkEventArgs(_mark, ModifyReason.Resize));

			_annotator.PageView.UpdateAnnotations(true);
		}

		public override void Complete(ImGearPoint[] points)
		{
			if ( _mark != null )
			{
				// Dragging a left or top handle past the opposite edge leaves a negative width or
				// height; this flips it back once the drag ends.
				NormalizeCurrentItemRect();
			}
		}

		#endregion

		#region Auxilary methods

		// Normalize the item's bound rectangle so that the left and top sides 
		// are less than the right and bottom sides respectively

		private void NormalizeCurrentItemRect()
		{
			ImGearARTMark mark = _mark;

			ImGearRectangle rect = mark.Bounds;

			// Swapping the two edges makes the width positive while covering the same span.
			if ( rect.Width < 0 )
			{
				int temp = rect.Right;
				rect.Right = rect.Left;
				rect.Left = temp;
			}

			if ( rect.Height < 0 )
			{
				int temp = rect.Top;
				rect.Top = rect.Bottom;
				rect.Bottom = temp;
			}

			switch ( mark.Type )
			{
				case ImGearARTMarkType.Image:
				{
					ImGearARTImage image = (ImGearARTImage)mark;

					image.X = rect.Left;
					image.Y = rect.Top;
					image.Width = rect.Width;
					image.Height = rect.Height;
					break;
				}
				case ImGearARTMarkType.Ellipse:
				{
					ImGearARTEllipse ellipse = (ImGearARTEllipse)mark;

					ellipse.X = rect.Left;
					ellipse.Y = rect.Top;
					ellipse.Width = rect.Width;
					ellipse.Height = rect.Height;

					break;
				}
				// Point-based marks have no box to normalize.
				case ImGearARTMarkType.Ruler:
				case ImGearARTMarkType.Polygon:
				case ImGearARTMarkType.Line:
				case ImGearARTMarkType.Polyline:
				case ImGearARTMarkType.PolyRuler:
				{
					break;
				}
				case ImGearARTMarkType.Rectangle:
				{
					ImGearARTRectangle rectAnnotation = (ImGearARTRectangle)mark;

					rectAnnotation.X = rect.Left;
					rectAnnotation.Y = rect.Top;
					rectAnnotation.Width = rect.Width;
					rectAnnotation.Height = rect.Height;

					break;
				}
				case ImGearARTMarkType.Text:
				{
					ImGearARTText text = (ImGearARTText)mark;

					text.X = rect.Left;
					text.Y = rect.Top;
					text.Width = rect.Width;
					text.Height = rect.Height;

					break;
				}
			}
		}

		//Shared helper methods

		private bool resizeRect(ImGearPoint[] points,
			ref int X, ref int Y, ref int Width, ref int Height)
		{
			// Each case moves only the edges named by _type, using points[1] as the new edge
			// position; returns true whenever a second point exists.
			if ( points.Length > 1 )
			{
				switch ( _type )
				{
					// West edge: X follows the pointer and the width shrinks by the same amount,
					// so the right edge stays put. X=10, Width=20 and pointer 5 give X=5,
					// Width=25; pointer 40 gives X=40, Width=-10, which NormalizeCurrentItemRect
					// flips later.
					case ResizeType.W:
						Width -= points[1].X - X;
						X = points[1].X;
						break;
					// East edge: this reduces to Width = pointer X - X + 1, counting both end
					// pixels; X=10 with pointer 50 gives Width 41.
					case ResizeType.E:
						Width += points[1].X - X - Width + 1;
						break;
					case ResizeType.N:
						Height -= points[1].Y - Y;
						Y = points[1].Y;
						break;
					case ResizeType.S:
						Height += points[1].Y - Y - Height + 1;
						break;
					case ResizeType.NW:
						Height -= points[1].Y - Y;
						Y = points[1].Y;
						Width -= points[1].X - X;
						X = points[1].X;
						break;
					case ResizeType.NE:
						Height -= points[1].Y - Y;
						Y = points[1].Y;
						Width += points[1].X - X - Width + 1;
						break;
					case ResizeType.SW:
						Height += points[1].Y - Y - Height + 1;
						Width -= points[1].X - X;
						X = points[1].X;
						break;
					case ResizeType.SE:
						Height += points[1].Y - Y - Height + 1;
						Width += points[1].X - X - Width + 1;
						break;
					default:
						break;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns a new point at the current drag position, points[1].
		/// </summary>
		private ImGearPoint resizePoint(ImGearPoint[] points)
		{
			return new ImGearPoint(points[1].X, points[1].Y);
		}

		#endregion

		#region Fields

		/// <summary>
		/// The mark being edited; every Draw changes this object directly.
		/// </summary>
		private ImGearARTMark _mark;

		private ResizeType _type;

		/// <summary>
		/// Vertex or handle index, or -1 for the text box frame.
		/// </summary>
		private int _pointID;

		#endregion
	}
}

/*
 * Draws a live WPF preview of a mark while it is being created. The constructor picks one painter
 * for the mark type and sets the fill color from the settings. Each Draw puts a private canvas
 * onto the page view's canvas, empties it and repaints the whole shape from the current points.
 * Clear removes that canvas and drops the painter, so any later Draw adds only an empty canvas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.Core;
using ImageGear.Display;
using ImageGear.Windows.Controls;

namespace ImageGear.ART.Windows.Controls
{
	// This class draws marks using the WPF-Framework.

	class WpfCreator
	{
		// Create a creator according to a specified mark type.

		public WpfCreator(ImGearARTMarkType markType, AnnotatorSettings settings)
		{
			_settings = settings;

			// Alpha comes from CreatorOpacity and the RGB channels from CreatorColor.
			_color = Color.FromArgb(
				settings.CreatorOpacity,
				settings.CreatorColor.R,
				settings.CreatorColor.G,
				settings.CreatorColor.B
			);

			switch ( markType )
			{
				case ImGearARTMarkType.Ellipse:
					_painter = fillEllipse;
					break;

				case ImGearARTMarkType.Line:
				case ImGearARTMarkType.Ruler:
					_painter = drawLine;
					break;

				case ImGearARTMarkType.Polygon:
					_painter = fillPolygon;
					break;

				case ImGearARTMarkType.Polyline:
				case ImGearARTMarkType.Protractor:
				case ImGearARTMarkType.FreeLine:
				case ImGearARTMarkType.PolyRuler:
					_painter = drawPolyline;
					break;

				case ImGearARTMarkType.Curve:
					_painter = drawCurve;
					break;

				case ImGearARTMarkType.Point:
					_painter = drawPoint;
					break;

				// Rectangle, text, image and any other remaining type are previewed as a filled
				// box.
				default:
					_painter = fillRect;
					break;
			}
		}

		// Draw a mark.

		public void Draw(PageView pageView, ImGearPoint[] points)
		{
			if ( pageView == null || pageView.Canvas == null )
				return;

			// The canvas is attached once and reused; clearing its children on each call means the
			// preview reflects only the latest points.
			if ( !pageView.Canvas.Children.Contains(_content) )
			{
				pageView.Canvas.Children.Add(_content);
			}

			_content.Children.Clear();

			if ( _painter != null )
			{
				_painter(points);
			}
		}

		// Clear a mark.

		public void Clear(PageView pageView)
		{
			if ( pageView == null || pageView.Canvas == null )
				return;

			_content.Children.Clear();
			pageView.Canvas.Children.Remove(_content);

			// Dropping the painter makes the creator single-use for previews.
			_painter = null;
		}

		#region Painters

		// Fills a rectangle.

		private void fillRect(ImGearPoint[] points)
		{
			if ( points.Length > 1 )
			{
				Rectangle rect = new Rectangle();

				rect.IsHitTestVisible = false;

				rect.SetValue(Canvas.LeftProperty, (double)Math.Min(points[0].X, points[1].X));
				rect.SetValue(Canvas.TopProperty, (double)Math.Min(points[0].Y, points[1].Y));

				// The +1 keeps the box inclusive of both points, matching the rectangle
				// CreateAction builds, and gives a one-pixel box when both points coincide.
				rect.Width = Math.Abs(points[1].X - points[0].X) + 1;
				rect.Height = Math.Abs(points[1].Y - points[0].Y) + 1;

				rect.Fill = new SolidColorBrush(_color);

				_content.Children.Add(rect);
			}
		}

		// Fills a Ellipse with the screen color

		private void fillEllipse(ImGearPoint[] points)
		{
			if ( points.Length > 1 )
			{
				Ellipse ellipse = new Ellipse();

				ellipse.IsHitTestVisible = false;

				ellipse.SetValue(Canvas.LeftProperty, (double)Math.Min(points[0].X, points[1].X));
				ellipse.SetValue(Canvas.TopProperty, (double)Math.Min(points[0].Y, points[1].Y));

				ellipse.Width = Math.Abs(points[1].X - points[0].X) + 1;
				ellipse.Height = Math.Abs(points[1].Y - points[0].Y) + 1;
				ellipse.Fill = new SolidColorBrush(_color);

				_content.Children.Add(ellipse);
			}
		}

		// Draws a line.

		private void drawLine(ImGearPoint[] points)
		{
			// Only exactly two points draw anything; other counts leave the canvas empty.
			if ( points.Length == 2 )
			{
				Line line = new Line();

				line.IsHitTestVisible = false;

				line.X1 = (double)points[0].X;
				line.Y1 = (double)points[0].Y;
				line.X2 = (double)points[1].X;
				line.Y2 = (double)points[1].Y;

				line.Stroke = new SolidColorBrush(_color);

				_content.Children.Add(line);
			}
		}

		// Fills the Polygon with the screen color

		private void fillPolygon(ImGearPoint[] points)
		{
			// Two points preview as a line until a third point makes an area.
			if ( points.Length == 2 )
			{
				drawLine(points);
			}
			else if ( points.Length > 2 )
			{
				Polygon polygon = new Polygon();

				polygon.IsHitTestVisible = false;

				for(int i = 0; i < points.Length; i++)
				{
					polygon.Points.Add(new Point(
						points[i].X, points[i].Y));
				}

				polygon.Fill = new SolidColorBrush(_color);

				_content.Children.Add(polygon);
			}
		}

		// Draws a Polyline with the screen color.

		private void drawPolyline(ImGearPoint[] points)
		{
			if ( points.Length == 2 )
			{
				drawLine(points);
			}
			else if ( points.Length > 2 )
			{
				bool doClosePolyMark = false;
				// Mirrors the closing test in CreateAction.MustClosePolyMark: when there are more
				// than three points and the last lies within the threshold of the first, a segment
				// back to the start is added.
				if ( _settings.IsPolylineAutoCloseEnabled && points.Length > 3 )
				{
					double xDiff = points[points.Length - 1].X - points[0].X;
					double yDiff = points[points.Length - 1].Y - points[0].Y;
					if ( Math.Sqrt(xDiff * xDiff + yDiff * yDiff)
						<= _settings.PolyMarkPointRadiusThreshold )
					{
						doClosePolyMark = true;
					}
				}
				
				Polyline polyline = new Polyline();


				polyline.IsHitTestVisible = false;

				for(int i = 0; i < points.Length; i++)
				{
					polyline.Points.Add(new Point(
						points[i].X, points[i].Y));
				}

				if ( doClosePolyMark )
				{
					polyline.Points.Add(new Point(
						points[0].X, points[0].Y));
				}

				polyline.Stroke = new SolidColorBrush(_color);

				_content.Children.Add(polyline);
			}
		}

		// Creates a curve

		private void drawCurve(ImGearPoint[] points)
		{
			// With one point drawLine draws nothing, and two points show a straight line. Longer
			// lists go to CardinalSplineHelper with 0.6, the same value CreateAction passes when
			// it builds the curve mark.
			if ( points.Length <= 2 )
			{
				drawLine(points);
			}
			else
			{
				Path path = CardinalSplineHelper.CreatePath(points, 0.6, _color);

				path.IsHitTestVisible = false;

				_content.Children.Add(path);
			}
		}

		// Creates a point

		private void drawPoint(ImGearPoint[] points)
		{
			if ( points.Length == 0 )
				return;

			ImGearPoint last = points[points.GetLength(0) - 1];

			Ellipse el = new Ellipse();

			el.IsHitTestVisible = false;

			// Centres the dot on the last point: with size 1 the offset is 0.5, so point (10,10)
			// gives left and top 9.5.
			float halfSize = _pointSize / 2;
			el.SetValue(Canvas.LeftProperty, (double)(last.X - halfSize));
			el.SetValue(Canvas.TopProperty, (double)(last.Y - halfSize));

			el.Width = _pointSize;
			el.Height = _pointSize;
			el.Fill = new SolidColorBrush(_color);

			_content.Children.Add(el);
		}

		#endregion

		// Collection of drawing primitives

		private Canvas _content = new Canvas();

		// Mark color

		private Color _color;

		// Draw method

		private delegate void Painter(ImGearPoint[] points);

		/// <summary>
		/// Null after Clear, in which case Draw only empties the canvas.
		/// </summary>
		private Painter _painter;

		// Mark point size

		private float _pointSize = (float)1;

		// UI settings.

		private AnnotatorSettings _settings;
	}
}

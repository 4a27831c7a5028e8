/*
 * Shows a temporary preview of a mark while it is drawn, as WPF shapes on a private Canvas. The
 * constructor picks one drawing routine by mark type and fixes the color, using the transparency
 * as alpha. Draw adds the canvas to view.UF's children on first use, empties it and redraws from
 * the current points, so each call replaces the previous frame. Clear empties and detaches the
 * canvas and drops the routine, after which Draw shows nothing.
 */
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace A
{
    /// <summary>
    /// Draws the graphics of an annotation mark being created.
    /// </summary>
    internal class MarkCreationGraphics
    {
        #region Class data

        /// <summary>
        /// Pen color.
        /// </summary>
        private Color color;

        /// <summary>
        /// Canvas holding the graphics of the mark being created.
        /// </summary>
        private Canvas canvas = new Canvas();

        /// <summary>
        /// Draw graphic.
        /// </summary>
        private DrawGraphicHandler drawGraphic;

        /// <summary>
        /// Point size.
        /// </summary>
        private float pointSize = 1.0f;

        /// <summary>
        /// Whether to close polyline or not.
        /// </summary>
        private bool drawClosed;

        /// <summary>
        /// Maximum distance between the last point and the first point at which the polyline is closed.
        /// </summary>
        private int maxDistance = 50;
        #endregion

        #region Constructor

        /// <summary>
        /// maxDistance overrides the field default of 50 on every construction.
        /// </summary>
        public MarkCreationGraphics(ImGearARTMarkType markType, Color color, byte transparency, bool drawClosed, int maxDistance)
        {
            this.drawClosed = drawClosed;
            this.maxDistance = maxDistance;
            // The alpha channel of the given color is replaced by transparency. Only R, G and B
            // are kept.
            this.color = Color.FromArgb(transparency, color.R, color.G, color.B);

            // Line and Ruler draw a straight segment, while Polyline, Freehand, Protractor and
            // PolyRuler draw connected points. Types without a case, such as Rectangle, Text or
            // Image, fall through to the filled rectangle.
            switch (markType)
            {
                case ImGearARTMarkType.Line:
                case ImGearARTMarkType.Ruler:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawLine);
                    break;

                case ImGearARTMarkType.Polyline:
                case ImGearARTMarkType.Freehand:
                case ImGearARTMarkType.Protractor:
                case ImGearARTMarkType.PolyRuler:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawPolyline);
                    break;

                case ImGearARTMarkType.Ellipse:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawEllipse);
                    break;

                case ImGearARTMarkType.Polygon:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawPolygon);
                    break;

                case ImGearARTMarkType.Curve:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawCurve);
                    break;

                case ImGearARTMarkType.Point:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawPoint);
                    break;

                default:

                    this.drawGraphic = new DrawGraphicHandler(this.DrawRectangle);
                    break;
            }
        }

        #endregion

        #region Methods

        public void Draw(AnnotatorView view, ImGearPoint[] points)
        {
            // A missing view or UF makes the call do nothing.
            if ((null == view) || (null == view.UF))
            {
                return;
            }

            // The canvas is added once and then reused, so repeated calls do not stack canvases.
            if (!view.UF.Children.Contains(this.canvas))
            {
                view.UF.Children.Add(this.canvas);
            }

            // Clearing first means only the shape for the latest points is shown.
            this.canvas.Children.Clear();

            if (null != this.drawGraphic)
            {
                this.drawGraphic(points);
            }
        }


        public void Clear(AnnotatorView view)
        {
            if ((null == view) || (null == view.UF))
            {
                return;
            }

            canvas.Children.Clear();

            view.UF.Children.Remove(canvas);
            // Setting the routine to null makes later Draw calls leave the canvas empty.
            this.drawGraphic = null;
        }

        private void DrawRectangle(ImGearPoint[] points)
        {
            if (points.Length > 1)
            {
                Rectangle rectangle = new Rectangle();
                rectangle.IsHitTestVisible = false;

                // Uses the same inclusive formula as CreateMarkOperation.CreateMark: (10,20) and
                // (4,25) give left 4, top 20 and a size of 7 by 6. With one point nothing is
                // drawn.
                Canvas.SetLeft(rectangle, System.Math.Min(points[0].X, points[1].X));
                Canvas.SetTop(rectangle, System.Math.Min(points[0].Y, points[1].Y));
                rectangle.Width = System.Math.Abs(points[1].X - points[0].X) + 1;
                rectangle.Height = System.Math.Abs(points[1].Y - points[0].Y) + 1;

                rectangle.Fill = new SolidColorBrush(this.color);

                this.canvas.Children.Add(rectangle);
            }
        }


        private void DrawEllipse(ImGearPoint[] points)
        {
            if (points.Length > 1)
            {
                Ellipse ellipse = new Ellipse();
                ellipse.IsHitTestVisible = false;

                // Same inclusive bounds as DrawRectangle, filled with the preview color.
                Canvas.SetLeft(ellipse, System.Math.Min(points[0].X, points[1].X));
                Canvas.SetTop(ellipse, System.Math.Min(points[0].Y, points[1].Y));
                ellipse.Width = System.Math.Abs(points[1].X - points[0].X) + 1;
                ellipse.Height = System.Math.Abs(points[1].Y - points[0].Y) + 1;

                ellipse.Fill = new SolidColorBrush(this.color);

                this.canvas.Children.Add(ellipse);
            }
        }


        private void DrawLine(ImGearPoint[] points)
        {
            // Draws only with exactly two points. Any other count adds nothing.
            if (points.Length == 2)
            {
                Line line = new Line();
                line.IsHitTestVisible = false;
                line.X1 = points[0].X;
                line.Y1 = points[0].Y;
                line.X2 = points[1].X;
                line.Y2 = points[1].Y;

                line.Stroke = new SolidColorBrush(this.color);

                this.canvas.Children.Add(line);
            }
        }


        private void DrawPolygon(ImGearPoint[] points)
        {
            // Two points show a line until a third point allows a filled polygon. A single point
            // draws nothing.
            if (points.Length == 2)
            {
                this.DrawLine(points);
            }
            else if (points.Length > 2)
            {
                Polygon polygon = new Polygon();
                polygon.IsHitTestVisible = false;

                for (int i = 0; i < points.Length; ++i)
                {
                    polygon.Points.Add(new System.Windows.Point(points[i].X, points[i].Y));
                }

                polygon.Fill = new SolidColorBrush(this.color);

                this.canvas.Children.Add(polygon);
            }
        }

        private void DrawPolyline(ImGearPoint[] points)
        {
            if (points.Length == 2)
            {
                this.DrawLine(points);
            }
            else if (points.Length > 2)
            {
                bool closePolyline = false;
                // Closes only when drawClosed is set, there are more than three points, and the
                // last point lies within maxDistance of the first. For example, with maxDistance
                // 50, first (0,0) and last (30,40) are 50 apart and close.
                if (this.drawClosed && points.Length > 3)
                {
                    double dx = points[points.Length - 1].X - points[0].X;
                    double dy = points[points.Length - 1].Y - points[0].Y;
                    if (System.Math.Sqrt(dx * dx + dy * dy) <= this.maxDistance)
                    {
                        closePolyline = true;
                    }
                }

                Polyline polyline = new Polyline();
                polyline.IsHitTestVisible = false;

                for (int i = 0; i < points.Length; i++)
                {
                    polyline.Points.Add(new System.Windows.Point(points[i].X, points[i].Y));
                }

                if (closePolyline)
                {
                    // Closing appends the first point again, so the stroke returns to the start.
                    polyline.Points.Add(new System.Windows.Point(points[0].X, points[0].Y));
                }

                polyline.Stroke = new SolidColorBrush(this.color);

                this.canvas.Children.Add(polyline);
            }
        }


        private void DrawPoint(ImGearPoint[] points)
        {
            if (points.Length > 0)
            {
                // Only the last point is drawn, as an ellipse of pointSize centred on it. With
                // pointSize 1, the ellipse's corner sits 0.5 left of and above the point.
                ImGearPoint lastPoint = points[points.GetLength(0) - 1];
                Ellipse ellipse = new Ellipse();
                ellipse.IsHitTestVisible = false;

                float halfSize = this.pointSize / 2;

                Canvas.SetLeft(ellipse, lastPoint.X - halfSize);
                Canvas.SetTop(ellipse, lastPoint.Y - halfSize);
                ellipse.Width = this.pointSize;
                ellipse.Height = this.pointSize;

                ellipse.Fill = new SolidColorBrush(this.color);

                this.canvas.Children.Add(ellipse);
            }
        }

        private void DrawCurve(ImGearPoint[] points)
        {
            // With two or fewer points the curve falls back to DrawLine, which draws only when
            // there are exactly two.
            if (points.Length > 2)
            {
                Path path = ImageGear.Windows.Controls.CubicSpline.CreateSplinePath(points, 0.6, this.color);
                path.IsHitTestVisible = false;

                this.canvas.Children.Add(path);
            }
            else
            {
                this.DrawLine(points);
            }
        }
        #endregion

        #region Inner types

        /// <summary>
        /// Each drawing routine takes the current view points and adds its shapes to the canvas.
        /// </summary>
        private delegate void DrawGraphicHandler(ImGearPoint[] points);
        #endregion
    }
}

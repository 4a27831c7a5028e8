/*
 * Draws three kinds of annotation mark (points, polygons and polylines) as WPF shapes, and tests
 * whether a location hits each of them. Each renderer derives from MarkShapeRenderer, builds
 * shapes from its Mark through Converter.K, and adds them to the caller's element list. Each hit
 * tester is built with a hit location, a mark, a context and a converter; its E method returns
 * InsideMark or OutsideMark. The point renderer and the point hit tester repeat the same offset
 * arithmetic, so a change to one must be matched in the other. The polyline renderer and the
 * polyline hit tester both build their arrow heads with LineHeadMaker from the first two and the
 * last two selection points.
 */
using System;
using System.Windows.Media;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
    /// <summary>
    /// Implements drawing of an <see cref="ImGearARTPoint"/> instance.
    /// </summary>
    internal class PointRenderer : MarkShapeRenderer<ImGearARTPoint, object>
    {
        public PointRenderer(ImGearARTPoint mark, ReferenceLayerContext owner, G converter) : base(mark, owner, converter)
        {
        }

        /// <summary>
        /// Draws <see cref="ImGearARTPoint"/> on the canvas.
        /// </summary>
        /// <param name="elements"> The list of elements that receives the drawing of the mark. </param>
        protected override object E(System.Collections.Generic.IList<System.Windows.UIElement> elements)
        {
            // Calculate size.
            System.Windows.Shapes.Ellipse ellipse = new System.Windows.Shapes.Ellipse();
            // Width and position are converted into canvas units before any layout. The half size
            // is divided by 2.0 so that odd sizes keep their half pixel: size 5 at center x 100
            // gives left 97.5.
            int size = Converter.K(Mark.Width);
            var center = Converter.K(new ImageGear.Core.ImGearDoublePoint(Mark.X, Mark.Y));
            double left = center.X - size / 2.0;
            double top = center.Y - size / 2.0;
            System.Windows.Controls.Canvas.SetLeft(ellipse, left);
            System.Windows.Controls.Canvas.SetTop(ellipse, top);
            // The ellipse is drawn with diameter 2*size-1 but positioned as if it had diameter
            // size, so its center sits at left + size - 0.5 rather than at the mark position.
            // Example: size 4 gives left = cx - 2 and diameter 7, so the drawn center is cx + 1.5.
            // The hit test in PointHitTester repeats this same offset and must stay in step with it.
            size = 2 * size - 1;
            // This floor keeps the ellipse visible at the smallest sizes: a converted size of 1
            // gives 2*1-1 = 1, and a converted size of 0 gives -1; both become a diameter of 2.
            if (size <= 1)
            {
                size = 2;
            }
            ellipse.Width = size;
            ellipse.Height = size;
            // Painting.
            System.Windows.Media.Color color = GeometryHelper.ToColor(Mark.Opacity, Mark.Color);
            ellipse.Fill = new System.Windows.Media.SolidColorBrush(color);
            elements.Add(ellipse);

            // The renderer reports nothing back; its whole output is the ellipse added to
            // elements.
            return null;
        }
    }

    /// <summary>
    /// Implements hit test for an <see cref="ImGearARTPoint"/> instance.
    /// </summary>
    internal class PointHitTester
    {
        /// <summary>
        /// The hit location is compared directly with mark coordinates that have been through
        /// converter.K, so it must already be in that converted space.
        /// </summary>
        private ImGearDoublePoint hitPoint;
        private ImGearARTPoint mark;
        private K context;
        private G converter;

        public PointHitTester(ImGearDoublePoint hitPoint, ImGearARTPoint mark, K context, G converter)
        {
            this.hitPoint = hitPoint;
            this.mark = mark;
            this.context = context;
            this.converter = converter;
        }

        /// <summary>
        /// Rebuilds the drawn ellipse's center and radius, then tests the hit location against a
        /// circle 2 units larger. An inclusive test against the squared radius avoids a square
        /// root.
        /// </summary>
        public ImGearARTMarkHitTest E()
        {
            // Sizes in transformed coordinates.
            int pointSize = converter.K(mark.Width);
            var point = converter.K(new ImGearDoublePoint(mark.X, mark.Y));

            // Radius for the inscribed circle.
            double pointSizeMinus1 = (2 * pointSize) - 1;
            // This mirrors the drawing in PointRenderer: the radius is half of 2*pointSize-1, with a floor
            // of 1 that matches the minimum diameter of 2 used there. Example: pointSize 4 gives a
            // diameter of 7 and a radius of 3.5.
            double points1Radius = pointSizeMinus1 <= 1 ? 1 : pointSizeMinus1 / 2;

            // Center of the point in transformed coordinates.
            double x = point.X - (pointSize / 2.0) + points1Radius;
            double y = point.Y - (pointSize / 2.0) + points1Radius;

            // The 2-unit margin makes small points easier to hit. Example: pointSize 4 gives a
            // radius of 3.5, so any hit within 5.5 units of the drawn center counts as inside.
            double R3 = points1Radius + 2;

            // Check if the point lies within the enlarged circle.
            if (Math.Pow(hitPoint.X - x, 2) + Math.Pow(hitPoint.Y - y, 2) <= R3 * R3)
            {
                return ImGearARTMarkHitTest.InsideMark;
            }

            // The point is outside mark.
            return ImGearARTMarkHitTest.OutsideMark;
        }
    }

    /// <summary>
    /// Implements drawing of an <see cref="ImGearARTPolygon"/> instance.
    /// </summary>
    internal class PolygonRenderer : MarkShapeRenderer<ImGearARTPolygon, object>
    {
        public PolygonRenderer(ImGearARTPolygon mark, ReferenceLayerContext owner, G converter) : base(mark, owner, converter)
        {
        }

        /// <summary>
        /// Draws <see cref="ImGearARTPolygon"/> on the canvas.
        /// </summary>
        /// <param name="elements"> The list of elements that receives the drawing of the mark. </param>
        protected override object E(System.Collections.Generic.IList<System.Windows.UIElement> elements)
        {
            Converter.K(Mark.Bounds);
            int? borderWidth = null;
            Color? borderColor = null;
            // One WPF point is made for each selection point, in the same order, each mapped
            // through the converter. An empty selection produces an empty polygon, not an error.
            var points = new System.Windows.Point[Mark.SelectionPoints.Count];
            for (int i = 0; i < Mark.SelectionPoints.Count; i++)
            {
                ImGearPoint point = Mark.SelectionPoints[i];
                var transformedPoint = Converter.K(point);
                points[i].X = transformedPoint.X;
                points[i].Y = transformedPoint.Y;
            }
            // A highlighter always uses full alpha, for the fill and for the border, whatever its
            // Opacity.
            int transparency = Mark.IsHighlighter ? 255 : Mark.Opacity;
            // With no border, width and color stay null and K leaves the WPF stroke unset, so no
            // outline is drawn.
            if (Mark.Border != null)
            {
                borderWidth = Converter.K(Mark.Border.Width);
                borderColor = GeometryHelper.ToColor(transparency, Mark.Border.Color);
            }
            var polygon = K(transparency, Mark.FillColor, borderWidth, borderColor, points);
            if (Mark.Border != null)
            {
                // The dash pattern is applied only after K has created the polygon, because it
                // fills the polygon's own StrokeDashArray. Without a border there is no stroke to
                // dash.
                SetDashPattern(polygon.StrokeDashArray, Mark.Border.Style);
            }

            // Draw polygon with holes according to the fill rule of the mark.
            if (Mark.FillRule == ImGearARTFillRule.NonZero)
            {
                // WPF polygons default to EvenOdd, so only the NonZero rule needs setting. With
                // EvenOdd, overlapping or nested loops show as holes.
                polygon.FillRule = System.Windows.Media.FillRule.Nonzero;
            }

            elements.Add(polygon);

            return null;
        }

        /// <summary>
        /// Builds a filled polygon from points that are already in canvas units. A null borderWidth
        /// keeps the WPF default thickness, and a null borderColor leaves Stroke null, so no
        /// outline is painted.
        /// </summary>
        public static System.Windows.Shapes.Polygon K(int transparency, IImGearRGBQuad fillColor, int? borderWidth, Color? borderColor, System.Windows.Point[] points)
        {
            System.Windows.Shapes.Polygon polygon = new System.Windows.Shapes.Polygon();
            for (int i = 0; i < points.Length; i++)
            {
                polygon.Points.Add(points[i]);
            }
            // The fill alpha is the given transparency, so a caller passing 255 gets an opaque
            // fill.
            Color color = GeometryHelper.ToColor(transparency, fillColor);
            polygon.Fill = new System.Windows.Media.SolidColorBrush(color);
            if (borderWidth.HasValue)
            {
                polygon.StrokeThickness = borderWidth.Value;
            }
            if (borderColor.HasValue)
            {
                polygon.Stroke = new System.Windows.Media.SolidColorBrush(borderColor.Value);
            }
            return polygon;
        }
    }

    /// <summary>
    /// Implements hit test for an <see cref="ImGearARTPolygon"/> instance.
    /// </summary>
    internal class PolygonMarkHitTester
    {
        /// <summary>
        /// The hit location is passed through converter.L and then compared with the mark's raw
        /// selection points, so L maps it into the mark's own coordinates.
        /// </summary>
        private ImGearDoublePoint hitPoint;
        private ImGearARTPolygon mark;
        private K context;
        private G converter;

        public PolygonMarkHitTester(ImGearDoublePoint hitPoint, ImGearARTPolygon mark, K context, G converter)
        {
            this.hitPoint = hitPoint;
            this.mark = mark;
            this.context = context;
            this.converter = converter;
        }

        /// <summary>
        /// Tests the interior first and the border stroke second; either hit means InsideMark. All
        /// geometry is in mark coordinates, not canvas units.
        /// </summary>
        public ImGearARTMarkHitTest E()
        {
            // Point coordinates in transformed points.
            var point = GeometryHelper.ToPoint(converter.L(hitPoint));

            // ImGearARTMark points.
            var markPoints = GeometryHelper.ToPoints(mark.SelectionPoints);

            // Apply hit test to the internal of the polygon, excluding the stroke.
            var hittest1 = new GeometryHelper.PolygonHitTester(point, markPoints);
            // The interior test covers the filled area only, so a hit on the outline just outside
            // the edge is caught by the stroke test below.
            if(hittest1.Contains())
            {
                return ImGearARTMarkHitTest.InsideMark;
            }
            // Apply hit test to the stroke.
            else if (mark.Border != null)
            {
                // The tolerance is the border width as stored in the mark, unconverted, which
                // matches the unconverted points used here.
                int strokeSize = mark.Border.Width;
                var hittest2 = new GeometryHelper.PolylineHitTester(point, markPoints, strokeSize);
                if (hittest2.Contains())
                {
                    return ImGearARTMarkHitTest.InsideMark;
                }
            }

            return ImGearARTMarkHitTest.OutsideMark;
        }
    }

    /// <summary>
    /// Implements drawing of an <see cref="ImGearARTPolyline"/> instance.
    /// </summary>
    internal class PolylineRenderer : MarkShapeRenderer<ImGearARTPolyline, object>
    {
        public PolylineRenderer(ImGearARTPolyline mark, ReferenceLayerContext owner, G converter) : base(mark, owner, converter)
        {
        }

        /// <summary>
        /// Draws <see cref="ImGearARTPolyline"/> on the canvas.
        /// </summary>
        /// <param name="elements"> The list of elements that receives the drawing of the mark. </param>
        protected override object E(System.Collections.Generic.IList<System.Windows.UIElement> elements)
        {
            // Selection points are in mark coordinates; every drawn point is mapped through
            // Converter.K below.
            System.Collections.ObjectModel.ReadOnlyCollection<ImGearPoint> points = Mark.SelectionPoints;
            // A line needs two points, so with fewer nothing is added to elements and the mark
            // draws nothing.
            if (points.Count < 2)
            {
                return null;
            }

            System.Windows.Point[] polylinePoints = null;
            // Opacity is set on the container canvas, so the line and its heads fade together and
            // their own brushes can stay opaque. Example: Opacity 128 gives 128/255 ≈ 0.50; a
            // highlighter is always fully opaque. The Tag holds the polyline type name.
            System.Windows.Controls.Canvas canvas = new System.Windows.Controls.Canvas()
            {
                Tag = typeof(ImGearARTPolyline).Name,
                Opacity = (Mark.IsHighlighter ? 1.0f : Mark.Opacity / 255.0f)
            };

            // Only an open polyline gets heads. A closed one is drawn as a loop with no ends.
            if (!Mark.IsClosed)
            {
                // The start head comes from the first two points, and the end head from the last
                // two. With exactly two points, both makers use the same segment.
                LineHeadMaker startSegment = new LineHeadMaker(points[0], points[1]);
                LineHeadMaker endSegment = new LineHeadMaker(points[points.Count - 2], points[points.Count - 1]);

                if (Mark.StartHeadType != ImGearARTLineHeadType.None)
                {
                    // The head vertices come from the mark's start angle, length and type,
                    // computed by LineHeadMaker from the unconverted points.
                    LineHeadMaker.LineHead startHead = startSegment.CreateHead(LineHeadMaker.LineEnd.Start, Mark.StartHeadAngle, Mark.StartHeadLength, Mark.StartHeadType);

                    // A null head is skipped rather than added, so an unsupported head type leaves
                    // only the line.
                    System.Windows.Shapes.Shape head1 = CreateHead(startHead);
                    if (head1 != null)
                    {
                        canvas.Children.Add(head1);
                    }
                }
                if (Mark.EndHeadType != ImGearARTLineHeadType.None)
                {
                    LineHeadMaker.LineHead endHead = endSegment.CreateHead(LineHeadMaker.LineEnd.End, Mark.EndHeadAngle, Mark.EndHeadLength, Mark.EndHeadType);

                    System.Windows.Shapes.Shape head2 = CreateHead(endHead);
                    if (head2 != null)
                    {
                        canvas.Children.Add(head2);
                    }
                }

                // The array matches the point count. The inner loop fills indices 1 to Count-2,
                // and the two ends are set afterwards.
                polylinePoints = new System.Windows.Point[points.Count];

                // Transform.
                for (int i = 1; i < points.Count - 1; i++)
                {
                    // Interior points go straight through the converter. Example: with 4 points,
                    // only indices 1 and 2 are filled here.
                    var point = Converter.K(points[i]);
                    polylinePoints[i].X = point.X;
                    polylinePoints[i].Y = point.Y;
                }
                // The two end points are read back from the LineHeadMaker segments, not from the
                // selection list. This keeps the drawn line's ends tied to the same segment
                // objects that produced the heads.
                var p1 = Converter.K(startSegment.Start);
                var p2 = Converter.K(endSegment.End);

                polylinePoints[0] = new System.Windows.Point(p1.X, p1.Y);
                polylinePoints[points.Count - 1] = new System.Windows.Point(p2.X, p2.Y);
            }
            else
            {
                // A closed line gets one extra slot, so the last vertex connects back to the
                // first. Example: 3 points become 4 polyline points, A B C A.
                polylinePoints = new System.Windows.Point[points.Count + 1];
                for (int i = 0; i < points.Count; i++)
                {
                    var point = Converter.K(points[i]);

                    polylinePoints[i].X = point.X;
                    polylinePoints[i].Y = point.Y;
                }
                // The copy is made after the loop, so index 0 already holds the converted first
                // point.
                polylinePoints[points.Count] = polylinePoints[0];
            }

            System.Windows.Shapes.Polyline polyline = new System.Windows.Shapes.Polyline();
            foreach (System.Windows.Point polylinePoint in polylinePoints)
            {
                polyline.Points.Add(polylinePoint);
            }

            // Painting.
            int size = Converter.K(Mark.Width);
            // The stroke thickness is the mark width converted into canvas units, the same value
            // that CreateHead uses for the heads.
            polyline.StrokeThickness = size;
            // Alpha is fixed at 255 because transparency is applied once, through the canvas
            // Opacity.
            polyline.Stroke = new System.Windows.Media.SolidColorBrush(GeometryHelper.ToColor(255, Mark.Color));
            // Cap styles other than Flat and Round leave the WPF defaults in place.
            switch (Mark.CapStyle)
            {
                case ImGearARTCapStyle.Flat:

                    polyline.StrokeStartLineCap = System.Windows.Media.PenLineCap.Flat;
                    polyline.StrokeEndLineCap = System.Windows.Media.PenLineCap.Flat;
                    polyline.StrokeDashCap = System.Windows.Media.PenLineCap.Flat;
                    break;
                case ImGearARTCapStyle.Round:
                    polyline.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                    polyline.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                    polyline.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
                    break;
            }
            // Join styles other than Miter and Round keep the WPF default join.
            switch (Mark.JoinStyle)
            {
                case ImGearARTJoinStyle.Miter:
                    polyline.StrokeLineJoin = System.Windows.Media.PenLineJoin.Miter;
                    break;
                case ImGearARTJoinStyle.Round:
                    polyline.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                    break;
            }
            // The same Style dash pattern is applied to the line and to every head, so they share
            // one look.
            SetDashPattern(polyline.StrokeDashArray, Mark.Style);

            canvas.Children.Add(polyline);

            // The line and its heads are added as a single canvas, so the caller sees one element
            // for the whole mark.
            elements.Add(canvas);

            return null;
        }

        /// <summary>
        /// Turns one head description into a WPF shape: an open polyline, a polygon (filled or
        /// outlined) or a circle. It returns null when the head has no vertices or its style is not
        /// handled, and the caller then leaves the head out.
        /// </summary>
        private System.Windows.Shapes.Shape CreateHead(LineHeadMaker.LineHead head)
        {
            // Transform the head points.
            if (head.Points != null)
            {
                Converter.K(head.Points);
            }
            else if (head.DoublePoints != null)
            {
                Converter.K(head.DoublePoints);
            }
            else
            {
                // With neither integer nor double vertices, there is nothing to draw.
                return null;
            }

            // Open heads are polylines, so their ends are not joined.
            if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.Open)
            {
                // Draw the head as an open polyline.
                System.Windows.Shapes.Polyline polyline = new System.Windows.Shapes.Polyline();
                if (head.Points != null)
                {
                    foreach (ImGearPoint point in head.Points)
                    {
                        polyline.Points.Add(new System.Windows.Point(point.X, point.Y));
                    }
                }
                else
                {
                    foreach (ImGearDoublePoint point in head.DoublePoints)
                    {
                        polyline.Points.Add(new System.Windows.Point(point.X, point.Y));
                    }
                }
                polyline.Stroke = new System.Windows.Media.SolidColorBrush(GeometryHelper.ToColor(255, Mark.Color));
                // The head uses the same converted width and color as the main line.
                polyline.StrokeThickness = Converter.K(Mark.Width);
                SetDashPattern(polyline.StrokeDashArray, Mark.Style);
                // Unlike the main line, a head's join follows its cap style: Flat pairs with Miter
                // and Round pairs with Round.
                switch (Mark.CapStyle)
                {
                    case ImGearARTCapStyle.Flat:
                        polyline.StrokeStartLineCap = System.Windows.Media.PenLineCap.Flat;
                        polyline.StrokeEndLineCap = System.Windows.Media.PenLineCap.Flat;
                        polyline.StrokeDashCap = System.Windows.Media.PenLineCap.Flat;
                        polyline.StrokeLineJoin = System.Windows.Media.PenLineJoin.Miter;
                        break;
                    case ImGearARTCapStyle.Round:
                        polyline.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                        polyline.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                        polyline.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
                        polyline.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                        break;
                }

                return polyline;
            }
            else if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.Filled || head.Style == LineHeadMaker.LineHead.LineHeadStyle.Closed)
            {
                // Draw the head as a polygon.
                int headWidth = Converter.K(Mark.Width);

                // For rhombus heads with double vertices, one diagonal is rebuilt from the other,
                // so both diagonals end up the same length.
                if (head.IsRhombus)
                {
                    if (head.DoublePoints != null)
                    {
                        // If vertices 0 and 2 differ in X, vertices 1 and 3 are placed above and
                        // below their midpoint. Example: (0,5) and (10,5) give midpoint X 5 and
                        // distance 5, so vertex 1 becomes (5,10) and vertex 3 becomes (5,0).
                        if (head.DoublePoints[0].X != head.DoublePoints[2].X)
                        {
                            double pointX = (head.DoublePoints[0].X + head.DoublePoints[2].X) / 2.0;
                            double distance = Math.Abs(head.DoublePoints[2].X - head.DoublePoints[0].X) / 2.0;
                            head.DoublePoints[1] = new ImGearDoublePoint(pointX, head.DoublePoints[0].Y + distance);
                            head.DoublePoints[3] = new ImGearDoublePoint(pointX, head.DoublePoints[0].Y - distance);
                        }
                        else
                        {
                            // Otherwise vertices 0 and 2 are rebuilt from the X spread of vertices
                            // 1 and 3, centered on vertex 1's Y. Example: X values 2 and 8 give
                            // (5, y1+3) and (5, y1-3).
                            double pointX = (head.DoublePoints[1].X + head.DoublePoints[3].X) / 2.0;
                            double distance = Math.Abs(head.DoublePoints[1].X - head.DoublePoints[3].X) / 2.0;
                            head.DoublePoints[0] = new ImGearDoublePoint(pointX, head.DoublePoints[1].Y + distance);
                            head.DoublePoints[2] = new ImGearDoublePoint(pointX, head.DoublePoints[1].Y - distance);
                        }
                    }
                }
                System.Windows.Shapes.Polygon polygon = new System.Windows.Shapes.Polygon();
                if (head.Points != null)
                {
                    foreach (ImGearPoint point in head.Points)
                    {
                        polygon.Points.Add(new System.Windows.Point(point.X, point.Y));
                    }
                }
                else
                {
                    foreach (ImGearDoublePoint point in head.DoublePoints)
                    {
                        polygon.Points.Add(new System.Windows.Point(point.X, point.Y));
                    }
                }
                // A Closed head is drawn as an outline only, while a Filled head also gets
                // HeadFillColor.
                if (head.Style != LineHeadMaker.LineHead.LineHeadStyle.Closed)
                    polygon.Fill = new System.Windows.Media.SolidColorBrush(GeometryHelper.ToColor(255, Mark.HeadFillColor));
                polygon.Stroke = new System.Windows.Media.SolidColorBrush(GeometryHelper.ToColor(255, Mark.Color));
                // Polygon heads use the converted mark width as their outline thickness.
                polygon.StrokeThickness = headWidth;
                SetDashPattern(polygon.StrokeDashArray, Mark.Style);
                switch (Mark.CapStyle)
                {
                    case ImGearARTCapStyle.Flat:
                        polygon.StrokeStartLineCap = System.Windows.Media.PenLineCap.Flat;
                        polygon.StrokeEndLineCap = System.Windows.Media.PenLineCap.Flat;
                        polygon.StrokeDashCap = System.Windows.Media.PenLineCap.Flat;
                        polygon.StrokeLineJoin = System.Windows.Media.PenLineJoin.Miter;
                        break;
                    case ImGearARTCapStyle.Round:
                        polygon.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
                        polygon.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
                        polygon.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
                        polygon.StrokeLineJoin = System.Windows.Media.PenLineJoin.Round;
                        break;
                }

                return polygon;
            }
            else if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.FilledSquare)
            {
                // Draw circle.
                int headWidth = Converter.K(Mark.Width);
                // The circle diameter is head.Size converted into canvas units, and it is centered
                // on head.Points[0]. Example: diameter 10 at (50,40) gives left 45 and top 35.
                double circleDiameter = Converter.K(head.Size);
                double top = head.Points[0].Y - circleDiameter / 2.0;
                double left = head.Points[0].X - circleDiameter / 2.0;
                System.Windows.Shapes.Ellipse circle = new System.Windows.Shapes.Ellipse()
                {
                    Height = circleDiameter,
                    Width = circleDiameter,
                    StrokeThickness = headWidth
                };
                System.Windows.Media.Color strokeColor = GeometryHelper.ToColor(255, Mark.Color);
                // The circle is drawn as an outline only, with no Fill.
                circle.Stroke = new System.Windows.Media.SolidColorBrush(strokeColor);
                SetDashPattern(circle.StrokeDashArray, Mark.Style);
                System.Windows.Controls.Canvas.SetLeft(circle, left);
                System.Windows.Controls.Canvas.SetTop(circle, top);

                return circle;
            }

            // Any style not handled above produces no head.
            return null;
        }
    }

    /// <summary>
    /// Implements hit test for an <see cref="ImGearARTPolyline"/> instance.
    /// </summary>
    internal class PolylineMarkHitTester
    {
        /// <summary>
        /// Same coordinate rules as the polygon tester: the hit location goes through converter.L
        /// and is compared with raw selection points.
        /// </summary>
        private ImGearDoublePoint hitPoint;
        private ImGearARTPolyline mark;
        private K context;
        private G converter;

        public PolylineMarkHitTester(ImGearDoublePoint hitPoint, ImGearARTPolyline mark, K context, G converter)
        {
            this.hitPoint = hitPoint;
            this.mark = mark;
            this.context = context;
            this.converter = converter;
        }

        /// <summary>
        /// Tests the line stroke first, then the heads of an open polyline. The first hit returns
        /// InsideMark.
        /// </summary>
        public ImGearARTMarkHitTest E()
        {
            // Mark's points.
            var points = mark.SelectionPoints;
            // Point coordinates in transformed points.
            var point = GeometryHelper.ToPoint(converter.L(hitPoint));
            // ImGearARTMark points.
            System.Windows.Point[] markPoints = null;
            // A closed mark repeats its first point at the end, as the renderer does, so the
            // closing edge is tested too.
            if (mark.IsClosed)
            {
                markPoints = new System.Windows.Point[points.Count + 1];
                GeometryHelper.ToPoints(points).CopyTo(markPoints, 0);
                markPoints[points.Count] = markPoints[0];
            }
            else
            {
                markPoints = GeometryHelper.ToPoints(points);
            }

            // Hit test for the stroke of the polyline.
            var hittest1 = new GeometryHelper.PolylineHitTester(point, markPoints, mark.Width);
            // The stroke tolerance is mark.Width in mark units.
            if (hittest1.Contains())
            {
                return ImGearARTMarkHitTest.InsideMark;
            }

            // This check follows the stroke test, so a one-point mark can still register a stroke
            // hit. Heads, however, need two points.
            if (points.Count < 2)
            {
                // Hit test fails.
                return ImGearARTMarkHitTest.OutsideMark;
            }

            // If polyline is open check heads to determine hit test result.
            if (!mark.IsClosed)
            {
                if (mark.StartHeadType != ImGearARTLineHeadType.None)
                {
                    // The start head is rebuilt from the first two points, with the same angle,
                    // length and type as drawing uses.
                    if (CheckOneHead(point, points[0], points[1], mark.StartHeadAngle, mark.StartHeadLength, mark.StartHeadType))
                    {
                        return ImGearARTMarkHitTest.InsideMark;
                    }
                }
                if (mark.EndHeadType != ImGearARTLineHeadType.None)
                {
                    // The points are passed last-first, so CheckOneHead can build the end head as
                    // the start of the reversed segment.
                    if (CheckOneHead(point, points[points.Count - 1], points[points.Count - 2], mark.EndHeadAngle, mark.EndHeadLength, mark.EndHeadType))
                    {
                        return ImGearARTMarkHitTest.InsideMark;
                    }
                }
            }
            // Mark hasn't been hit.
            return ImGearARTMarkHitTest.OutsideMark;
        }

        /// <summary>
        /// Rebuilds one head at the start of the segment from start to next, then tests the
        /// location against that head's shape. Filled heads test the area, Open and Closed heads
        /// test the outline, and FilledSquare heads test a ring.
        /// </summary>
        private bool CheckOneHead(System.Windows.Point point, ImGearPoint start, ImGearPoint next, int angle, int length, ImGearARTLineHeadType headType)
        {
            // Calculate vertices of the head.
            LineHeadMaker segment = new LineHeadMaker(start, next);
            // LineEnd.Start is always used here; callers reverse the point order to get an end
            // head.
            LineHeadMaker.LineHead head = segment.CreateHead(LineHeadMaker.LineEnd.Start, angle, length, headType);

            // Convert to ImGearPoint for convenience.
            ImGearPoint[] points = head.Points;
            if (points == null)
            {
                points = new ImGearPoint[head.DoublePoints.Length];
                for (int i = 0; i < head.DoublePoints.Length; i++)
                {
                    // Double vertices are rounded to integers; Math.Round rounds halves to even,
                    // so 2.5 becomes 2 and 3.5 becomes 4.
                    points[i] = new ImGearPoint((int)Math.Round(head.DoublePoints[i].X), (int)Math.Round(head.DoublePoints[i].Y));
                }
            }

            if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.Filled)
            {
                // Only the area is tested here; the outline width adds no margin.
                var hittest1 = new GeometryHelper.PolygonHitTester(point, GeometryHelper.ToPoints(points));
                if (hittest1.Contains())
                {
                    return true;
                }
            }
            else if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.Open || head.Style == LineHeadMaker.LineHead.LineHeadStyle.Closed)
            {
                // Closed heads are tested as a loop that includes the closing edge, and Open heads
                // as an open chain.
                var hittest1 = new GeometryHelper.PolylineHitTester(point, GeometryHelper.ToPoints(points), mark.Width){IsClosed = head.Style == LineHeadMaker.LineHead.LineHeadStyle.Closed};
                if (hittest1.Contains())
                {
                    return true;
                }
            }
            else if (head.Style == LineHeadMaker.LineHead.LineHeadStyle.FilledSquare)
            {
                // The hit counts only on the circle's ring, between these two radii. Example:
                // length 10 and width 2 give 4 and 6, so a distance of 5 hits and a distance of 3
                // does not.
                double circleRadiusExternal = (length + mark.Width) / 2.0;
                double circleRadiusInternal = (length - mark.Width) / 2.0;

                var hittest1 = new GeometryHelper.CircleHitTester(GeometryHelper.ToPoint(points[0]), circleRadiusInternal);
                // A location inside the inner circle falls through to false, so the hollow center
                // of the ring is not a hit.
                if (!hittest1.Contains(point))
                {
                    var hittest2 = new GeometryHelper.CircleHitTester(GeometryHelper.ToPoint(points[0]), circleRadiusExternal);
                    return hittest2.Contains(point);
                }
            }

            // Reached for styles not handled above, and for any test that misses.
            return false;
            
        }
    }

}

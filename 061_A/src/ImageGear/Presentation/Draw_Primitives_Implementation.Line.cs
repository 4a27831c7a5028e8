/*
 * Renders line marks, with optional head shapes at either end, and hit-tests them. The renderer
 * asks ImGearARTLineImpl for the endpoints and for one HeadInfo per head. It turns each HeadInfo
 * into a Polyline, Polygon or Ellipse and groups the heads and the line in one Canvas, whose
 * opacity applies to all of them. The hit tester checks the segment first, then rebuilds each
 * head's HeadInfo in logical units and tests it with the region test that matches its primitive
 * type.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ART = ImageGear.ART;
using Core = ImageGear.Core;

namespace ImageGear.Presentation
{
    internal class ImGearARTLinePresentationImpl :
        MarkShapeRenderer<ART.ImGearARTLine, object>
    {
        public ImGearARTLinePresentationImpl(ART.ImGearARTLine mark, DisplayDrawARTContext context, DrawGearContext paint)
            : base(mark, context, paint) { }

        /// <summary>
        /// Heads are added to the canvas before the line, so the line is drawn on top of them.
        /// </summary>
        protected override object OnDrawDisplay(IList<UIElement> elements)
        {
            // The line body is drawn from lineImpl's StartPoint and EndPoint after both
            // GetHeadDrawInfo calls. Whatever endpoints lineImpl holds at that point are the ones
            // drawn, not necessarily Mark's own points.
            ImGearARTLineImpl lineImpl =
                new ImGearARTLineImpl(Mark.StartPoint, Mark.EndPoint);

            Canvas headCanvas = new Canvas();
            
            if (Mark.StartHeadType != ART.ImGearARTLineHeadType.None)
            {
                ImGearARTLineImpl.HeadInfo hi =
                    lineImpl.GetHeadDrawInfo
                    (
                        ImGearARTLineImpl.EndPointType.Start, Mark.StartHeadAngle, Mark.StartHeadLength,
                        Mark.StartHeadType
                    );

                // DrawHead returns null when the HeadInfo has no points or an unhandled primitive
                // type. In that case the head is simply left out.
                Shape shape = DrawHead(hi);

                if (shape != null)
                {
                    headCanvas.Children.Add(shape);
                }
            }

            if (Mark.EndHeadType != ART.ImGearARTLineHeadType.None)
            {
                ImGearARTLineImpl.HeadInfo hi =
                    lineImpl.GetHeadDrawInfo
                    (
                        ImGearARTLineImpl.EndPointType.End, Mark.EndHeadAngle, Mark.EndHeadLength, Mark.EndHeadType
                    );

                Shape shape = DrawHead(hi);

                if (shape != null)
                {
                    headCanvas.Children.Add(shape);
                }
            }

            int deviceWidth = Converter.ToDeviceInt32(Mark.Width);

            Core.IImGearPoint p1 = Converter.ToDevicePoint(lineImpl.StartPoint);
            Core.IImGearPoint p2 = Converter.ToDevicePoint(lineImpl.EndPoint);

            // The brush opacity is fixed at 255 because the mark's opacity is applied once to the
            // whole canvas below. Putting Mark.Opacity on the brush as well would compound the
            // two.
            Line line = CreateLine(p1, p2, deviceWidth, 255, Mark.Color);

            SetDashPattern(line.StrokeDashArray, Mark.Style);

            // Cap styles other than Flat and Round leave WPF's default caps in place.
            switch (Mark.CapStyle)
            {
                case ART.ImGearARTCapStyle.Flat:
                    line.StrokeStartLineCap = PenLineCap.Flat;
                    line.StrokeEndLineCap = PenLineCap.Flat;
                    line.StrokeDashCap = PenLineCap.Flat;
                    break;
                case ART.ImGearARTCapStyle.Round:
                    line.StrokeStartLineCap = PenLineCap.Round;
                    line.StrokeEndLineCap = PenLineCap.Round;
                    line.StrokeDashCap = PenLineCap.Round;
                    break;
            }

            headCanvas.Children.Add(line);

            // The Tag identifies this canvas by the line mark type's name, "ImGearARTLine".
            headCanvas.Tag = typeof(ART.ImGearARTLine).Name;

            // Highlighters are fully opaque. Otherwise the 0–255 mark opacity is scaled to WPF's
            // 0–1 range, so 128 becomes about 0.5.
            headCanvas.Opacity = Mark.IsHighlighter ? 1f : Mark.Opacity / 255f;

            elements.Add(headCanvas);

            return null;
        }

        /// <summary>
        /// Builds a WPF Line between two device points. A width of exactly 1 becomes a 0.5 stroke
        /// and any other width is used as is. A null color leaves Stroke unset, so WPF draws
        /// nothing for the line.
        /// </summary>
        public static Line CreateLine(Core.IImGearPoint p1, Core.IImGearPoint p2, int lineWidth, int lineColorOpacity, Core.IImGearRGBQuad lineColor)
        {
            Line line = new Line();

            line.X1 = p1.X;
            line.Y1 = p1.Y;

            line.X2 = p2.X;
            line.Y2 = p2.Y;

            line.StrokeThickness = lineWidth == 1 ? 0.5 : lineWidth;

            if (lineColor != null)
            {
                line.Stroke = new SolidColorBrush(Routine.TightLoop.ToColor(lineColorOpacity, lineColor));
            }

            return line;
        }

        /// <summary>
        /// Turns one HeadInfo into a single WPF shape in device units, using the mark's color,
        /// width, dash style and cap style. The point arrays are passed to LogicalToDevice and no
        /// result is kept, so the later code reads the converted values from those same arrays.
        /// </summary>
        private Shape DrawHead(ImGearARTLineImpl.HeadInfo meta)
        {
            // PolyPoints takes precedence over DoublePoints. With neither set there is nothing to
            // draw, and null is returned before any shape is made.
            if (meta.PolyPoints != null)
            {
                Converter.LogicalToDevice((System.Array)meta.PolyPoints);
            }
            else if (meta.DoublePoints != null)
            {
                Converter.LogicalToDevice((System.Array)meta.DoublePoints);
            }
            else return null;

            if (meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Polyline)
            {
                Polyline theline = new Polyline();

                if (meta.PolyPoints != null)
                {
                    foreach (Core.ImGearPoint p in meta.PolyPoints)
                    {
                        theline.Points.Add(new Point(p.X, p.Y));
                    }
                }
                else
                {
                    foreach (Core.ImGearDoublePoint p in meta.DoublePoints)
                    {
                        theline.Points.Add(new Point(p.X, p.Y));
                    }
                }

                // Head brushes use full opacity; the enclosing canvas supplies the mark's opacity.
                theline.Stroke = new SolidColorBrush(Routine.TightLoop.ToColor(255, Mark.Color));
                theline.StrokeThickness = Converter.ToDeviceInt32(Mark.Width);
                SetDashPattern(theline.StrokeDashArray, Mark.Style);
                switch (Mark.CapStyle)
                {
                    case ART.ImGearARTCapStyle.Flat:
                        theline.StrokeStartLineCap = PenLineCap.Flat;
                        theline.StrokeEndLineCap = PenLineCap.Flat;
                        theline.StrokeDashCap = PenLineCap.Flat;
                        // Joins follow the cap style: flat caps pair with mitered corners and
                        // round caps with rounded corners.
                        theline.StrokeLineJoin = PenLineJoin.Miter;
                        break;
                    case ART.ImGearARTCapStyle.Round:
                        theline.StrokeStartLineCap = PenLineCap.Round;
                        theline.StrokeEndLineCap = PenLineCap.Round;
                        theline.StrokeDashCap = PenLineCap.Round;
                        theline.StrokeLineJoin = PenLineJoin.Round;
                        break;
                }

                return theline;
            }
            else if (
                        (meta.PrimitiveType==ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Polygon) ||
                        (meta.PrimitiveType==ImGearARTLineImpl.HeadInfo.PrimitiveTypes.OpenPolygon)
                    )
            {
                int deviceWidth = Converter.ToDeviceInt32(Mark.Width);

                // With DrawThickLine, DoublePoints must hold at least four points, and they are
                // reshaped into a diamond. When points 0 and 2 differ in X, points 1 and 3 are
                // moved onto the vertical through their midpoint, r above and below point 0's Y.
                // For example, 0=(10,20) and 2=(30,20) give x=20 and r=10, so 1=(20,30) and
                // 3=(20,10). Otherwise the roles swap, and points 1 and 3 position points 0 and 2.
                if (meta.DrawThickLine && meta.DoublePoints != null)
                {
                    if (meta.DoublePoints[0].X != meta.DoublePoints[2].X)
                    {
                        double x = (meta.DoublePoints[0].X + meta.DoublePoints[2].X) / 2;
                        double r = Math.Abs(meta.DoublePoints[2].X - meta.DoublePoints[0].X) / 2;

                        meta.DoublePoints[1] = new Core.ImGearDoublePoint(x, meta.DoublePoints[0].Y + r);
                        meta.DoublePoints[3] = new Core.ImGearDoublePoint(x, meta.DoublePoints[0].Y - r);
                    }
                    else
                    {
                        double x = (meta.DoublePoints[1].X + meta.DoublePoints[3].X) / 2;
                        double r = Math.Abs(meta.DoublePoints[1].X - meta.DoublePoints[3].X) / 2;

                        meta.DoublePoints[0] = new Core.ImGearDoublePoint(x, meta.DoublePoints[1].Y + r);
                        meta.DoublePoints[2] = new Core.ImGearDoublePoint(x, meta.DoublePoints[1].Y - r);
                    }
                }

                Polygon thepolygon = new Polygon();
                if (meta.PolyPoints != null)
                {
                    foreach (Core.ImGearPoint p in meta.PolyPoints)
                    {
                        thepolygon.Points.Add(new Point(p.X, p.Y));
                    }
                }
                else
                {
                    foreach (Core.ImGearDoublePoint p in meta.DoublePoints)
                    {
                        thepolygon.Points.Add(new Point(p.X, p.Y));
                    }
                }

                // Only Polygon heads get a fill, in HeadFillColor; OpenPolygon heads get a stroke
                // only.
                if (meta.PrimitiveType != ImGearARTLineImpl.HeadInfo.PrimitiveTypes.OpenPolygon)
                {
                    thepolygon.Fill = new SolidColorBrush(Routine.TightLoop.ToColor(255, Mark.HeadFillColor));
                }

                thepolygon.Stroke = new SolidColorBrush(Routine.TightLoop.ToColor(255, Mark.Color));
                thepolygon.StrokeThickness = deviceWidth;
                SetDashPattern(thepolygon.StrokeDashArray, Mark.Style);
                switch (Mark.CapStyle)
                {
                    case ART.ImGearARTCapStyle.Flat:
                        thepolygon.StrokeStartLineCap = PenLineCap.Flat;
                        thepolygon.StrokeEndLineCap = PenLineCap.Flat;
                        thepolygon.StrokeDashCap = PenLineCap.Flat;
                        thepolygon.StrokeLineJoin = PenLineJoin.Miter;
                        break;
                    case ART.ImGearARTCapStyle.Round:
                        thepolygon.StrokeStartLineCap = PenLineCap.Round;
                        thepolygon.StrokeEndLineCap = PenLineCap.Round;
                        thepolygon.StrokeDashCap = PenLineCap.Round;
                        thepolygon.StrokeLineJoin = PenLineJoin.Round;
                        break;
                }

                return thepolygon;
            }
            else if (meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Ellipse)
            {
                // Ellipse heads are circles of meta.Diameter, converted to device units and
                // centred on the first PolyPoint. The centre is read only from PolyPoints, which
                // were converted above, so this branch needs PolyPoints to be set. Example: a
                // diameter of 20 centred at (100,50) gives Left=90 and Top=40.
                int deviceWidth = Converter.ToDeviceInt32(Mark.Width);

                // ToDeviceInt32 yields an integer, so the diameter is a whole number of device
                // units even though it is stored as a double.
                double deviceDiameter = Converter.ToDeviceInt32(meta.Diameter);

                Ellipse ellipse = new Ellipse();

                ellipse.Height = deviceDiameter;
                ellipse.Width = deviceDiameter;
                ellipse.StrokeThickness = deviceWidth;

                // No Fill is set, so the head is drawn as a ring.
                Color theColor = Routine.TightLoop.ToColor(255, Mark.Color);

                ellipse.Stroke = new SolidColorBrush(theColor);
                SetDashPattern(ellipse.StrokeDashArray, Mark.Style);

                Canvas.SetLeft(ellipse, meta.PolyPoints[0].X - deviceDiameter / 2);
                Canvas.SetTop(ellipse, meta.PolyPoints[0].Y - deviceDiameter / 2);

                return ellipse;
            }
            else return null;
        }
    }

    /// <summary>
    /// Tests one point against one line mark, with both in the mark's logical coordinate space.
    /// </summary>
    internal class ImGearARTLinePresentationMetaImpl
    {
        private Core.ImGearDoublePoint _point;
        private ART.ImGearARTLine _mark;
        private DrawGearContext _drawContext;
        private DrawARTContext _context;

        public ImGearARTLinePresentationMetaImpl
        (
            Core.ImGearDoublePoint point, ART.ImGearARTLine mark,
            DrawARTContext context, DrawGearContext paint
        )
        {
            _point = point;
            _mark = mark;
            _context = context;
            _drawContext = paint;
        }

        /// <summary>
        /// Tests the line body, then the start head, then the end head. The first match returns
        /// Hit, and the order only changes how much work is done.
        /// </summary>
        public ART.ImGearARTMarkHitTest OnHitTest()
        {
            Point testPoint = Routine.TightLoop.ToPoint(this._point);

            // Endpoints and width are taken in logical units, the same space as the test point.
            Point p1 = Routine.TightLoop.ToPoint(_mark.StartPoint);
            Point p2 = Routine.TightLoop.ToPoint(_mark.EndPoint);

            // The segment test uses the mark's Width as its tolerance, in the same logical units
            // as the points.
            Routine.TightLoop.ImGearTightLoopCurvesClusteringLineSegmentTightLoop tightLoop =
                new Routine.TightLoop.ImGearTightLoopCurvesClusteringLineSegmentTightLoop
                (
                    testPoint, new Point[] { p1, p2 }, _mark.Width
                );

            if (tightLoop.IsInSegmentRange())
            {
                return ART.ImGearARTMarkHitTest.Hit;
            }

            if (_mark.StartHeadType != ART.ImGearARTLineHeadType.None)
            {
                if (ProcessHead(testPoint, _mark.StartPoint, _mark.EndPoint,
                    _mark.StartHeadAngle, _mark.StartHeadLength,
                    _mark.StartHeadType, ImGearARTLineImpl.EndPointType.Start))
                {
                    return ART.ImGearARTMarkHitTest.Hit;
                }
            }

            if (_mark.EndHeadType != ART.ImGearARTLineHeadType.None)
            {
                if (ProcessHead(testPoint, _mark.StartPoint, _mark.EndPoint,
                    _mark.EndHeadAngle, _mark.EndHeadLength,
                    _mark.EndHeadType, ImGearARTLineImpl.EndPointType.End))
                {
                    return ART.ImGearARTMarkHitTest.Hit;
                }
            }

            return ART.ImGearARTMarkHitTest.Miss;
        }

        /// <summary>
        /// Rebuilds the head geometry through the same GetHeadDrawInfo call the renderer uses, so
        /// the drawn head and the hit-tested head share one shape definition. It then applies the
        /// region test that matches the primitive type.
        /// </summary>
        private bool ProcessHead(Point testPoint, Core.ImGearPoint start_point, Core.ImGearPoint end_point, 
                                int head_angle, int head_length, 
                                ART.ImGearARTLineHeadType head_type, 
                                ImGearARTLineImpl.EndPointType ep_type)
        {
            ImGearARTLineImpl lineImpl =
                new ImGearARTLineImpl(start_point, end_point); 
                
            ImGearARTLineImpl.HeadInfo meta =
                lineImpl.GetHeadDrawInfo(ep_type, head_angle, head_length, head_type);

            // Double points are rounded to the nearest integer so that both kinds of HeadInfo feed
            // the same Point conversion. For example, (3.5, 2.4) becomes (4, 2).
            Core.ImGearPoint[] polyPoints = meta.PolyPoints;
            if (polyPoints == null)
            {
                polyPoints = new Core.ImGearPoint[meta.DoublePoints.Length];
                for (int i = 0; i < meta.DoublePoints.Length; i++)
                {
                    polyPoints[i] = new Core.ImGearPoint((int)Math.Round(meta.DoublePoints[i].X), (int)Math.Round(meta.DoublePoints[i].Y));
                }
            }

            // Filled Polygon heads hit anywhere inside their outline. Polyline and OpenPolygon
            // heads hit only near their stroke, within the mark width.
            if (meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Polygon)
            {
                Routine.TightLoop.ImGearTightLoopCurvesClusteringFillPolygonTightLoop tightLoop =
                    new Routine.TightLoop.ImGearTightLoopCurvesClusteringFillPolygonTightLoop(testPoint, Routine.TightLoop.ToPoint(polyPoints));

                if (tightLoop.IsInPolygonRange())
                {
                    return true;
                }
            }
            else if (
                        meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Polyline ||
                        meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.OpenPolygon
                    )
            {
                Routine.TightLoop.ImGearTightLoopCurvesClusteringPolylineTightLoop tightLoop =
                    new Routine.TightLoop.ImGearTightLoopCurvesClusteringPolylineTightLoop
                    (
                        testPoint, Routine.TightLoop.ToPoint(polyPoints), _mark.Width
                    )
                    {
                        IsClosed = meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.OpenPolygon
                    };

                if (tightLoop.IsInSegmentRange())
                {
                    return true;
                }
            }
            else if (meta.PrimitiveType == ImGearARTLineImpl.HeadInfo.PrimitiveTypes.Ellipse)
            {
                // X = (Ri + Ro) / 2;
                // RIn = (Ri - Ro) / 2;

                double x = (head_length + _mark.Width) / 2.0;
                double rIn = (head_length - _mark.Width) / 2.0;

                // The ring is tested as outside a circle of radius rIn and inside a circle of
                // radius x, both centred on the first head point. Example: head_length 20 and
                // width 4 give x=12 and rIn=8, so points about 8 to 12 units from the centre hit.
                Routine.TightLoop.ImGearTightLoopCurvesClusteringEllipseTightLoop tlin =
                    new Routine.TightLoop.ImGearTightLoopCurvesClusteringEllipseTightLoop(
                        Routine.TightLoop.ToPoint(polyPoints[0]), rIn
                        );

                // A point inside the inner circle lies in the ring's hollow and counts as a miss.
                if (tlin.IsPointIn(testPoint)==false)
                {
                    Routine.TightLoop.ImGearTightLoopCurvesClusteringEllipseTightLoop tlout =
                        new Routine.TightLoop.ImGearTightLoopCurvesClusteringEllipseTightLoop(
                            Routine.TightLoop.ToPoint(polyPoints[0]), x
                            );

                    if (tlout.IsPointIn(testPoint))
                    {
                        return true;
                    }
                }

            }

            return false;
        }
    }
}

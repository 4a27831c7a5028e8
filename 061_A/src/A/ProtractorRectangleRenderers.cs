/*
 * Builds WPF visuals for protractor and rectangle annotation marks and decides whether a point
 * falls on such a mark. For a protractor, the renderer's E puts both arms into one Polyline and,
 * when the curve radius is large enough, an ArcSegment path between the arms into a Canvas whose
 * opacity carries the mark opacity, while the angle label is handed separately to a
 * TextMarkRenderer. The static ProtractorArtText and GetCurveRadius are shared with
 * ProtractorHitTester, so hit testing checks the same arms, arc ring and label box that were
 * drawn, in that order. RectangleRenderer's E adds nothing; its static GetUIRectangle turns a
 * rectangle with a fill and an optional pen into a positioned Rectangle shape, and
 * RectangleHitTester tests a point against the mark bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;
using System.Windows.Media.Animation;

namespace A {
    // -------------------------------------------------------------------
    // methods for relating ImGearARTProtractor to SIL rendering 

    class ProtractorRenderer : MarkShapeRenderer<ImGearARTProtractor, object> {
        public ProtractorRenderer(ImGearARTProtractor mark, ReferenceLayerContext parameters,
            G converter) : base(mark, parameters, converter) {
        }
        /// <summary>
        /// Fills the caller's list rather than returning a visual: the label goes in first through
        /// DrawLabel, then the canvas holding arms and arc, and the return value is always null.
        /// The canvas opacity maps the 0–255 mark opacity to WPF's 0–1 range, e.g. 128 gives about
        /// 0.502, while the arm and arc brushes are built fully opaque, so the mark opacity is
        /// applied once, at the canvas.
        /// </summary>
        protected override object E(
            System.Collections.Generic.IList<UIElement> uiElements) {
            Canvas canvas = new Canvas();
            canvas.Tag = typeof(ImGearARTProtractor).Name;
            canvas.Opacity =
                (double)(this.Mark.Opacity / (float)Byte.MaxValue);

            // draw the lines of the protractor mark
            DrawLines(canvas);

            // draw the arc of the protractor mark
            DrawArc(canvas);

            // draw the label of the protractor mark
            DrawLabel(uiElements);

            uiElements.Add(canvas);
            return null;
        }
        /// <summary>
        /// Builds the label as a direct-text mark with the protractor's colour, opacity and font,
        /// anchored at the head point. Its size comes from measuring the text with
        /// TextMarkRenderer.TB and passing each dimension through converter.L; both are truncated
        /// and then increased by one, so 37.6 becomes 38 and 37.0 also becomes 38, and the box is
        /// never smaller than a positive measured size. The hit tester rebuilds the label through
        /// this same method, so any change to the sizing also moves the clickable label area.
        /// </summary>
        public static ImGearARTText ProtractorArtText(ImGearARTProtractor mark,
            G converter) {
            string angle = GetProtractorAngleText(mark);
            ImGearARTText uiText = new ImGearARTText(new ImGearRectangle(),
                angle,
                mark.Color,
                ImGearARTTextType.DIRECT_TEXT,
                mark.Opacity,
                null,
                null,
                false,
                0,
                mark.FontName,
                mark.FontSize,
                mark.FontStyleART,
                null,
                null) { FontDisablePPM = mark.FontDisablePPM };

            // calculate size of SIL text in device space -
            // for hit testing purposes later
            System.Windows.Size textSize =
                TextMarkRenderer.TB(uiText, converter);
            double textWidth = converter.L(textSize.Width);
            double textHeight = converter.L(textSize.Height);

            ImGearOrientationModes orientation =
                converter.Q;
            // Only these four orientations exchange width and height; any other orientation keeps
            // the measured values.
            if (orientation == ImGearOrientationModes.LEFT_BOTTOM ||
                orientation == ImGearOrientationModes.LEFT_TOP ||
                orientation == ImGearOrientationModes.RIGHT_BOTTOM ||
                orientation == ImGearOrientationModes.RIGHT_TOP) {
                // rotation of 90 degrees, so switch height with width
                double temp = textWidth;
                textWidth = textHeight;
                textHeight = temp;
            }
            uiText.X = mark.HeadPoint.X;
            uiText.Y = mark.HeadPoint.Y;
            uiText.Width = (int)textWidth + 1;
            uiText.Height = (int)textHeight + 1;

            return uiText;
        }

        /// <summary>
        /// Draws both arms as one three-point Polyline, start to head to end, so the head point is
        /// a joint and the join style applies there. All three points and the stroke width go
        /// through Converter.K first. Cap styles other than Square and Round, and join styles other
        /// than Mitered and Round, leave the Polyline's own defaults in place.
        /// </summary>
        void DrawLines(Canvas canvas) {
            IImGearPoint newStartPoint =
                Converter.K(this.Mark.StartPoint);
            IImGearPoint newHeadPoint =
                Converter.K(this.Mark.HeadPoint);
            IImGearPoint newEndPoint =
                Converter.K(this.Mark.EndPoint);

            // draw the protractor as a polyline
            Polyline polyline = new Polyline();
            polyline.Points.Add(
                new System.Windows.Point(newStartPoint.X,
                                  newStartPoint.Y));
            polyline.Points.Add(
                new System.Windows.Point(newHeadPoint.X,
                                  newHeadPoint.Y));
            polyline.Points.Add(
                new System.Windows.Point(newEndPoint.X,
                                  newEndPoint.Y));
            polyline.StrokeThickness =
                Converter.K(this.Mark.Width);
            // For some reason, the color should be opaqued
            polyline.Stroke =
                new SolidColorBrush(GeometryHelper.ToColor((int)byte.MaxValue, this.Mark.Color));

            // Line cap style effects end caps and start caps
            switch (this.Mark.CapStyle) {
                case ImGearARTCapStyle.Square:
                    polyline.StrokeStartLineCap = PenLineCap.Flat;
                    polyline.StrokeEndLineCap = PenLineCap.Flat;
                    polyline.StrokeDashCap = PenLineCap.Flat;
                    break;
                case ImGearARTCapStyle.Round:
                    polyline.StrokeStartLineCap = PenLineCap.Round;
                    polyline.StrokeEndLineCap = PenLineCap.Round;
                    polyline.StrokeDashCap = PenLineCap.Round;
                    break;
            }
            // Join style affects line joints
            switch (this.Mark.JoinStyle) {
                case ImGearARTJoinStyle.Mitered:
                    polyline.StrokeLineJoin = PenLineJoin.Miter;
                    break;
                case ImGearARTJoinStyle.Round:
                    polyline.StrokeLineJoin = PenLineJoin.Round;
                    break;
            }

            // line style effects pattern of dash and dashes
            SetDashPattern(polyline.StrokeDashArray,
                this.Mark.Style);

            canvas.Children.Add(polyline);
        }

        /// <summary>
        /// Returns the arc radius actually used: the smallest of ArcRadius and the two arm lengths,
        /// all in the mark's own coordinates, so the arc never reaches past the shorter arm.
        /// Example: arms of length 30 and 50 with ArcRadius 40 give 30. An ArcRadius of 0 gives 0;
        /// a negative ArcRadius passes through the minimum unchanged, and both fall below the
        /// drawing threshold in DrawArc.
        /// </summary>
        public static double GetCurveRadius(ImGearARTProtractor mark) {
            if (mark.ArcRadius != 0) {
                double shift1 = Math.Sqrt(
                    Math.Pow(mark.StartPoint.X -
                             mark.HeadPoint.X, 2) +
                    Math.Pow(mark.StartPoint.Y -
                             mark.HeadPoint.Y, 2));
                double shift2 = Math.Sqrt(
                    Math.Pow(mark.EndPoint.X -
                             mark.HeadPoint.X, 2) +
                    Math.Pow(mark.EndPoint.Y -
                             mark.HeadPoint.Y, 2));
                return Math.Min(Math.Min(shift1,
                                         shift2),
                                mark.ArcRadius);
            }
            return 0.0;
        }

        /// <summary>
        /// Draws the arc only when the curve radius exceeds 0.5, so a zero or negative ArcRadius,
        /// or an arm that short, draws nothing. The two endpoints lie on the arms at that radius
        /// from the head; GetOrderedArcPoints orders them so a clockwise sweep runs between the
        /// arms, and the ArcSegment keeps its default small-arc setting. The segment size uses the
        /// same Converter.K conversion of the radius that GetArcEndpoints applies, so the circle
        /// passes through both endpoints.
        /// </summary>
        void DrawArc(Canvas canvas) {
            double curveRadius = GetCurveRadius(this.Mark);
            if (curveRadius > 0.5) {

                // compute the arc endpoints in device units
                ImGearDoublePoint[] sPoints =
                    GetArcEndpoints(curveRadius);

                double arcRadiusIG = Converter.K(curveRadius);
                ImGearDoublePoint headPointIG = new ImGearDoublePoint(Converter.K(
                    new ImGearDoublePoint(this.Mark.HeadPoint.X,
                    this.Mark.HeadPoint.Y)));

                // startEnd[0] becomes the figure's start and startEnd[1] the arc's end, which is
                // the order the clockwise sweep below relies on.
                System.Windows.Point[] startEnd = GetOrderedArcPoints(sPoints, headPointIG);

                ArcSegment arcSeg = new ArcSegment();
                arcSeg.Size = new System.Windows.Size(arcRadiusIG, arcRadiusIG);
                arcSeg.Point = startEnd[1];
                arcSeg.SweepDirection = SweepDirection.Clockwise;

                PathFigure figureDipDown = new PathFigure();
                figureDipDown.StartPoint = startEnd[0];
                figureDipDown.Segments.Add(arcSeg);

                // 2. create a path
                Path b = new System.Windows.Shapes.Path();
                // The arc gets the same fully opaque brush, converted width, caps, joins and dash
                // pattern as the arms, so arc and arms are stroked alike.
                b.Stroke = new SolidColorBrush(GeometryHelper.ToColor((int)byte.MaxValue, Mark.Color));
                b.StrokeThickness = Converter.K((double)Mark.Width);

                PathGeometry p = new PathGeometry();
                p.Figures.Add(figureDipDown);
                b.Data = p;

                // Line cap style effects end caps and start caps
                switch (this.Mark.CapStyle) {
                    case ImGearARTCapStyle.Square:
                        b.StrokeStartLineCap = PenLineCap.Flat;
                        b.StrokeEndLineCap = PenLineCap.Flat;
                        b.StrokeDashCap = PenLineCap.Flat;
                        break;
                    case ImGearARTCapStyle.Round:
                        b.StrokeStartLineCap = PenLineCap.Round;
                        b.StrokeEndLineCap = PenLineCap.Round;
                        b.StrokeDashCap = PenLineCap.Round;
                        break;
                }
                // Join style affects line joints
                switch (this.Mark.JoinStyle) {
                    case ImGearARTJoinStyle.Mitered:
                        b.StrokeLineJoin = PenLineJoin.Miter;
                        break;
                    case ImGearARTJoinStyle.Round:
                        b.StrokeLineJoin = PenLineJoin.Round;
                        break;
                }
                // line style effects pattern of dash and dashes 
                SetDashPattern(b.StrokeDashArray,
                    this.Mark.Style);
                canvas.Children.Add(b);
            }
        }

        /// <summary>
        /// When the label is visible, the text mark from ProtractorArtText goes to a
        /// TextMarkRenderer that shares this renderer's parameters and converter and receives the
        /// same uiElements list; it is never added to the canvas, so the canvas opacity does not
        /// apply to it.
        /// </summary>
        void DrawLabel(IList<UIElement> uiElements) {
            if (Mark.IsLabelVisible) {

                TextMarkRenderer label = new TextMarkRenderer(ProtractorRenderer.ProtractorArtText(Mark, this.Converter), Parameters, Converter);

                label.FB(uiElements);
            }
        }

        /// <summary>
        /// Finds where the arc meets each arm: each arm becomes a vector from the head, scaled to
        /// the converted radius and added back to the head, all after Converter.K. Example: head
        /// (100,100), start (160,100) and a radius of 20 give (120,100). Element 0 lies on the
        /// start arm and element 1 on the end arm. Each arm must have nonzero length, since its
        /// vector is divided by its length; DrawArc calls this only when the curve radius, at most
        /// the shorter arm's length in mark coordinates, exceeds 0.5.
        /// </summary>
        ImGearDoublePoint[] GetArcEndpoints(double protractorRadius) {
            IImGearPoint headPoint = Converter.K(
                this.Mark.HeadPoint);
            IImGearPoint startPoint = Converter.K(
                this.Mark.StartPoint);
            IImGearPoint endPoint = Converter.K(
                this.Mark.EndPoint);

            double scaledCenterRadius = Converter.K(protractorRadius);

            double[] scaledHeadPoint = GeometryHelper.VectorMath.ToVector(headPoint);
            double[] scaledStartPoint = GeometryHelper.VectorMath.ToVector(startPoint);
            double[] scaledEndPoint = GeometryHelper.VectorMath.ToVector(endPoint);

            // make start relative to the head point
            double[] temp;
            temp = GeometryHelper.VectorMath.Subtract(scaledStartPoint,
                scaledHeadPoint);

            // The differences are copied back into the arrays, so from here on scaledStartPoint
            // and scaledEndPoint hold directions from the head, not positions.
            scaledStartPoint[0] = temp[0];
            scaledStartPoint[1] = temp[1];

            // make end relative to the head point
            temp = GeometryHelper.VectorMath.Subtract(scaledEndPoint,
                             scaledHeadPoint);
            scaledEndPoint[0] = temp[0];
            scaledEndPoint[1] = temp[1];

            // scale both directions to the arc radius

            double[] startDirection =
                GeometryHelper.VectorMath.Multiply(scaledStartPoint,
                          scaledCenterRadius / GeometryHelper.VectorMath.Length(scaledStartPoint));

            double[] endDirection =
                GeometryHelper.VectorMath.Multiply(scaledEndPoint,
                          scaledCenterRadius / GeometryHelper.VectorMath.Length(scaledEndPoint));

            // calculate endpoints
            double[] evidarDippingStart =
                GeometryHelper.VectorMath.Add(scaledHeadPoint, startDirection);

            double[] evidarDippingEnd =
                GeometryHelper.VectorMath.Add(scaledHeadPoint, endDirection);

            return new ImGearDoublePoint[] {
                GeometryHelper.VectorMath.ToGearDoublePoint(evidarDippingStart),
                GeometryHelper.VectorMath.ToGearDoublePoint(evidarDippingEnd) };
        }

        /// <summary>
        /// Orders the two arc endpoints so that sweeping clockwise from the first reaches the
        /// second the short way round. Both head-relative vectors get a zero z so the 3D cross
        /// product can be used; its z component is v1.x·v2.y − v1.y·v2.x. With y growing downward,
        /// as in WPF, v1 = (1,0) and v2 = (0,1) give +1 and the order stays; swapping them gives −1
        /// and the points come back reversed. A z of exactly zero, with collinear arms, keeps the
        /// original order.
        /// </summary>
        static System.Windows.Point[] GetOrderedArcPoints(ImGearDoublePoint[] sOPoints,
            ImGearDoublePoint headPoint) {

            Func<double[], double[], double[]> crossProd =
                ((double[] a, double[] b) => new double[] {
                            a[1] * b[2] - a[2] * b[1],
                            a[2] * b[0] - a[0] * b[2],
                            a[0] * b[1] - a[1] * b[0]
                        });

            Func<double[], double[], double> dotProd =
                (double[] a, double[] b) => {
            return a[0] * b[0] +
                   a[1] * b[1] +
                   a[2] * b[2];
            };

            // 3d representation of 2d vector; adding dummy z-value of zero
            Func<double[], double[]> triple = (double[] a) => new double[] {
                                a[0],a[1],0
                            };

            Func<ImGearDoublePoint, System.Windows.Point> convertIG2 =
                (ImGearDoublePoint p) => new System.Windows.Point(p.X, p.Y);

            // vectors from the head point to the arc endpoints
            double[] vector1 = GeometryHelper.VectorMath.Subtract(GeometryHelper.VectorMath.ToVector(sOPoints[0]),
                                 GeometryHelper.VectorMath.ToVector(headPoint));
            double[] vector2 = GeometryHelper.VectorMath.Subtract(GeometryHelper.VectorMath.ToVector(sOPoints[1]),
                                 GeometryHelper.VectorMath.ToVector(headPoint));

            vector1 = triple(vector1);
            vector2 = triple(vector2);

            // cross product of the two vectors
            double[] vector3 = crossProd(vector1,
                                         vector2);

            // find direction of arc segment (clockwise or counter clockwise)
            double[] zAxis = new double[] { 0, 0, 1 };
            // The defaults keep the order GetArcEndpoints produced, start arm first.
            int startPointLoc = 0;
            int endPointLoc = 1;
            if (dotProd(vector3, zAxis) < 0) {
                startPointLoc = 1;
                endPointLoc = 0;
            }

            return new System.Windows.Point[] {
                convertIG2(sOPoints[startPointLoc]),
                convertIG2(sOPoints[endPointLoc])
            };
        }

        /// <summary>
        /// Measures the angle between the arms in the mark's own coordinates:
        /// ImGearARTProtractor.CalculateSingleAngle gets each arm as a head-to-point pair, and the
        /// difference of the two results, treated as degrees, is wrapped into 0–360 and then folded
        /// into 0–180. Examples: 30 − 300 = −270 becomes 90; 350 − 10 = 340 becomes 20.
        /// </summary>
        static double GetProtractorAngle(ImGearARTProtractor mark) {
            ImGearPoint[] vector1 = new ImGearPoint[2];
            vector1[0].X = mark.HeadPoint.X;
            vector1[0].Y = mark.HeadPoint.Y;
            vector1[1].X = mark.StartPoint.X;
            vector1[1].Y = mark.StartPoint.Y;
            double vector1Angle =
                ImGearARTProtractor.CalculateSingleAngle(mark, vector1);

            ImGearPoint[] vector2 = new ImGearPoint[2];
            vector2[0].X = mark.HeadPoint.X;
            vector2[0].Y = mark.HeadPoint.Y;
            vector2[1].X = mark.EndPoint.X;
            vector2[1].Y = mark.EndPoint.Y;
            double vector2Angle =
                ImGearARTProtractor.CalculateSingleAngle(mark, vector2);

            double angleBetweenVectors = vector1Angle - vector2Angle;
            if (angleBetweenVectors < 0) {
                angleBetweenVectors += 360;
            }
            if (angleBetweenVectors > 180) {
                angleBetweenVectors = 360 - angleBetweenVectors;
            }

            return angleBetweenVectors;
        }
        /// <summary>
        /// Formats the angle with a custom format of Mark.Precision zero placeholders, capped at
        /// 10, followed by a degree sign. A Precision of 0 or below leaves the format empty, which
        /// gives the default numeric formatting. ToString is called without a culture, so the
        /// current culture applies.
        /// </summary>
        static string GetProtractorAngleText(ImGearARTProtractor mark) {
            double angleBetweenVectors = GetProtractorAngle(mark);

            string tempFormat = "";
            int precision = Math.Min(mark.Precision, 10);
            while (precision-- > 0) {
                tempFormat += "0";
            }

            return string.Format("{0}°",
                    angleBetweenVectors.ToString(tempFormat));
        }
    }
    // -------------------------------------------------------------------

    internal class RectangleRenderer : MarkShapeRenderer<ImGearARTRectangle, object> {
        public RectangleRenderer(ImGearARTRectangle mark, ReferenceLayerContext parameters,
            G converter) : base(mark, parameters, converter) {
        }
        /// <summary>
        /// Adds no elements to the list and always returns null.
        /// </summary>
        protected override object E(
            IList<UIElement> uiElements) {
            return null;
        }

        /// <summary>
        /// Builds a Rectangle positioned on its parent Canvas at the rectangle's left and top and
        /// filled with color at the given opacity. Each pen argument is optional: a null penColor
        /// leaves the stroke transparent, a null penWidth keeps the shape's default thickness, and
        /// a null penStyle skips SetDashPattern. The same opacity is applied to fill and pen colour
        /// through GeometryHelper.ToColor.
        /// </summary>
        public static Rectangle GetUIRectangle(IImGearRectangle rectangle, int opacity,
            IImGearRGBQuad color, int? penWidth, IImGearRGBQuad penColor, ImGearARTPenStyle? penStyle) {
            Rectangle rect = new System.Windows.Shapes.Rectangle();
            Canvas.SetLeft(rect, rectangle.Left);
            Canvas.SetTop(rect, rectangle.Top);
            rect.Width = rectangle.Width;
            rect.Height = rectangle.Height;

            // assign brush
            Color mediaColor = GeometryHelper.ToColor(opacity, color);
            rect.Fill = new SolidColorBrush(mediaColor);

            Color strokeColor = Colors.Transparent;
            if (penColor != null) {
                strokeColor = GeometryHelper.ToColor(opacity, penColor);
            }
            if (penWidth.HasValue) {
                rect.StrokeThickness = penWidth.Value;
            }
            if (penStyle.HasValue) {
                SetDashPattern(rect.StrokeDashArray, penStyle.Value);
            }

            rect.Stroke = new SolidColorBrush(strokeColor);

            return rect;
        }

        /// <summary>
        /// Fill-only overload: passes null for every pen argument, so the result has a transparent
        /// stroke.
        /// </summary>
        public static Rectangle GetUIRectangle(IImGearRectangle rectangle, int opacity,
            IImGearRGBQuad color) {
            return GetUIRectangle(rectangle, opacity, color, null, null, null);
        }
    }

    // -------------------------------------------------------------------------
    // THE STUFF BELOW ARE HIT TEST METHODS

    internal class ProtractorHitTester {
        /// <summary>
        /// The point under test, stored as given; E passes it through converter.L for the arm and
        /// label tests, while ArkWasClicked and GetStartHeadEndPointAngle compare it unconverted
        /// with mark points passed through converter.K.
        /// </summary>
        ImGearDoublePoint originalPoint;
        ImGearARTProtractor mark;
        K parameters;
        G converter;
        public ProtractorHitTester(ImGearDoublePoint point, ImGearARTProtractor mark,
            K parameters, G converter) {
            this.originalPoint = point;
            this.mark = mark;
            this.parameters = parameters;
            this.converter = converter;
        }
        /// <summary>
        /// Tests the mark's parts in a fixed order, first arm, second arm, arc, then label, and
        /// returns HitTestInside at the first part that contains the point, or HitTestOutside if
        /// none does. The arm tests use the mark's own StartPoint, HeadPoint and EndPoint and pass
        /// mark.Width to SegmentHitTester.
        /// </summary>
        public ImGearARTMarkHitTest E() {
            System.Windows.Point location =
                GeometryHelper.VectorMath.ToPoint(converter.L(this.originalPoint));

            // I
            // check string 1
            GeometryHelper.SegmentHitTester groove_String_a = new GeometryHelper.SegmentHitTester(location,
                new System.Windows.Point[] {
                GeometryHelper.VectorMath.ToPoint(mark.StartPoint),
                GeometryHelper.VectorMath.ToPoint(mark.HeadPoint)
                }, mark.Width);
            if (groove_String_a.Contains()) {
                return ImGearARTMarkHitTest.HitTestInside;
            }

            // II
            // check string 2            
            GeometryHelper.SegmentHitTester groove_String_b = new GeometryHelper.SegmentHitTester(location,
                new System.Windows.Point[] {
                GeometryHelper.VectorMath.ToPoint(mark.HeadPoint),
                GeometryHelper.VectorMath.ToPoint(mark.EndPoint)
                }, mark.Width);
            if (groove_String_b.Contains()) {
                return ImGearARTMarkHitTest.HitTestInside;
            }


            // III
            // check arc
            if (ArkWasClicked()) {
                return ImGearARTMarkHitTest.HitTestInside;
            }

            // The label box is rebuilt the same way it was for drawing, so the clickable area
            // matches what was drawn; a hidden label is not hit.
            ImGearARTText uiText =
                    ProtractorRenderer.ProtractorArtText(mark, converter);

            // use polygon hit testing on the label rectangle
            GeometryHelper.PolygonHitTester t = new GeometryHelper.PolygonHitTester(location,
                    new System.Windows.Point[] {
                            new System.Windows.Point(uiText.X, uiText.Y),
                            new System.Windows.Point(uiText.X + uiText.Width, uiText.Y),
                            new System.Windows.Point(uiText.X + uiText.Width,
                                              uiText.Y + uiText.Height),
                            new System.Windows.Point(uiText.X, uiText.Y + uiText.Height)
                    });
            // IsLabelVisible is checked first, so t.Contains does not run for a hidden label; the
            // corners were listed top-left, top-right, bottom-right, bottom-left.
            if (mark.IsLabelVisible && t.Contains()) {
                return ImGearARTMarkHitTest.HitTestInside;
            }


            return ImGearARTMarkHitTest.HitTestOutside;
        }

        /// <summary>
        /// Treats the arc as a ring around the head point, then checks that the point's direction
        /// lies between the two arms. The ring spans the curve radius, passed through converter.K,
        /// plus or minus half the converted width plus 2; curveWidth is an int, so the half is
        /// rounded down. Example: a converted radius of 40 and width of 5 accept squared distances
        /// from 36² to 44². Both bounds compare squared distances, which avoids square roots.
        /// </summary>
        bool ArkWasClicked() {
            if (this.mark.ArcRadius > 0) {

                int curveWidth =
                    this.converter.K(this.mark.Width);
                double radiusForHitTest =
                    this.converter.K(
                    ProtractorRenderer.GetCurveRadius(this.mark));


                IImGearPoint headPoint =
                    this.converter.K(this.mark.HeadPoint);

                if (Math.Pow(this.originalPoint.X - headPoint.X, 2) +
                    Math.Pow(this.originalPoint.Y - headPoint.Y, 2) <=
                    Math.Pow(radiusForHitTest + (curveWidth / 2) + 2, 2)) {
                    if (Math.Pow(this.originalPoint.X - headPoint.X, 2) +
                        Math.Pow(this.originalPoint.Y - headPoint.Y, 2) >=
                        Math.Pow(radiusForHitTest - (curveWidth / 2) - 2, 2)) {

                        // calculate the angle of start, end and click point
                        // around the head point
                        double[] angles = GetStartHeadEndPointAngle();

                        // if |start - end| > 180 degree, shift the angles
                        // so that the arc does not wrap around zero
                        double start;
                        double end;
                        double test;

                        // Angles run from 0 to 360, so an arc that crosses 0° has arm angles more
                        // than 180 apart. All angles are then shifted by the amount that moves the
                        // larger arm angle to 360, so the arc becomes the range from 0 to the
                        // smaller angle plus the shift. Example: arms at 350 and 20 give diff 10
                        // and the range 0–30; a click at 5 tests as 15 and one at 355 as 365,
                        // wrapped to 5, both inside, while a click at 180 tests as 190 and is
                        // outside.
                        if (Math.Abs(angles[0] - angles[1]) > 180) {
                            double diff = 360 - Math.Max(angles[0], angles[1]);
                            start = 0;
                            end = Math.Min(angles[0], angles[1]) + diff;
                            test = angles[2] + diff;
                            if (test > 360) {
                                test -= 360;
                            }
                        }
                        else {
                            // Otherwise the arc is simply the range between the smaller and the
                            // larger arm angle.
                            start = Math.Min(angles[0], angles[1]);
                            end = Math.Max(angles[0], angles[1]);
                            test = angles[2];
                        }
                        if (angles != null && start <= test &&
                            test <= end) {
                            return true;
                        }
                    }

                }
            }
            return false;

        }

        /// <summary>
        /// Returns the angles, in degrees from 0 to 360, of the start point, end point and point
        /// under test as seen from the head, in that order, or null when ArcRadius is not positive.
        /// Each angle is acos of the x component over the length of the head-relative vector,
        /// giving 0–180, mirrored to 360 minus that when the relative y is negative. Example: a
        /// relative vector (0,−1) gives acos(0) = 90°, mirrored to 270°; (0,1) stays at 90°.
        /// </summary>
        double[] GetStartHeadEndPointAngle() {
            // The lambda named crossProd returns the component-wise difference a − b; here it
            // turns a point into its offset from the head point.
            Func<double[], double[], double[]> crossProd =
                ((double[] a, double[] b) => new double[] {
                            a[0] - b[0],
                            a[1] - b[1] });
            Func<double[], double> crossProdMag =
                (double[] a) => {
                    return Math.Sqrt(
                           Math.Pow(a[0], 2) +
                           Math.Pow(a[1], 2));
                };
            Func<double[], double[], double> dotProd =
               (double[] a, double[] b) => {
                   return a[0] * b[0] +
                          a[1] * b[1];
               };

            // vectorScreen classifies the head-relative offset by sign: 1 for x ≥ 0 and y ≥ 0, 2
            // for x ≥ 0 and y < 0, 3 for x < 0 and y ≤ 0, and 4 otherwise; only 2 and 3 trigger
            // the mirroring below.
            Func<double[], double[], int> vectorScreen =
                (double[] a, double[] b) => {
                    double[] tempC = crossProd(a, b);
                    if (tempC[0] >= 0 && tempC[1] >= 0) {
                        return 1;
                    }
                    if (tempC[0] >= 0 && tempC[1] <= 0) {
                        return 2;
                    }
                    if (tempC[0] <= 0 && tempC[1] <= 0) {
                        return 3;
                    }
                    return 4;
                };
            Func<IImGearPoint, double[]> pointToDouble =
                (IImGearPoint p) => {
                    return new double[] { p.X, p.Y };
                };

            if (this.mark.ArcRadius <= 0) {
                return null;
            }
            // compute angle between start, head, end
            // a) convert to device space and
            // b) make all coordinates relative to head (making head the temp orign)
            double[] startPoint = pointToDouble(this.converter.K(this.mark.StartPoint));
            double[] headPoint = pointToDouble(this.converter.K(this.mark.HeadPoint));
            double[] endPoint = pointToDouble(this.converter.K(this.mark.EndPoint));
            // The point under test is used as stored, while the start, head and end points are
            // each passed through converter.K.
            double[] currClick = new double[] { this.originalPoint.X,
                                                this.originalPoint.Y };

            // c) compute each point relative to the head point
            double[] startPointAng = crossProd(startPoint, headPoint);
            double[] endPointAng = crossProd(endPoint, headPoint);
            double[] currClickAng = crossProd(currClick, headPoint);

            // d) compute angle between each relative point and x-axis
            double[] xAxis = new double[] { 1, 0 };
            double angStartPointX =
                Math.Acos(
                    dotProd(xAxis, startPointAng) /
                    crossProdMag(startPointAng));
            double angEndPointX =
                    Math.Acos(
                    dotProd(xAxis, endPointAng) /
                    crossProdMag(endPointAng));
            double angCurrClickX =
                    Math.Acos(
                    dotProd(xAxis, currClickAng) /
                    crossProdMag(currClickAng));

            // e) convert from radians to angle
            angStartPointX *= 180 / Math.PI;
            angEndPointX *= 180 / Math.PI;
            angCurrClickX *= 180 / Math.PI;

            int quadrantStart = vectorScreen(startPoint, headPoint);
            int quadrantEnd = vectorScreen(endPoint, headPoint);
            int quadrantClick = vectorScreen(currClick, headPoint);

            if (quadrantStart == 2 || quadrantStart == 3) {
                angStartPointX = 360 - angStartPointX;
            }
            if (quadrantEnd == 2 || quadrantEnd == 3) {
                angEndPointX = 360 - angEndPointX;
            }
            if (quadrantClick == 2 || quadrantClick == 3) {
                angCurrClickX = 360 - angCurrClickX;
            }

            return new double[] {
                angStartPointX,
                angEndPointX,
                angCurrClickX
            };
        }
    }

    /// <summary>
    /// A point counts as inside a rectangle mark when, after converter.L and truncation to
    /// integers, it lies within mark.Bounds.
    /// </summary>
    internal class RectangleHitTester {

        ImGearDoublePoint originalPoint;

        ImGearARTRectangle mark;

        K markParameters;

        G converter;
        public RectangleHitTester(ImGearDoublePoint point, ImGearARTRectangle mark,
            K parameters, G converter) {
            this.originalPoint = point;
            this.mark = mark;
            this.markParameters = parameters;
            this.converter = converter;
        }

        /// <summary>
        /// The int casts truncate toward zero, so 10.9 becomes 10 and −0.5 becomes 0; whether the
        /// right and bottom edges count as inside is decided by Bounds.Contains.
        /// </summary>
        public ImGearARTMarkHitTest E() {
            IImGearDoublePoint OWpoint =
                this.converter.L(this.originalPoint);

            ImGearPoint testPoint = new ImGearPoint {
                X = (int)OWpoint.X,
                Y = (int)OWpoint.Y
            };
            if (mark.Bounds.Contains(testPoint)) {
                return ImGearARTMarkHitTest.HitTestInside;
            }

            return ImGearARTMarkHitTest.HitTestOutside;
        }
    }

}

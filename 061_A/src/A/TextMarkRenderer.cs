/*
 * Builds the WPF elements that draw a text annotation mark and appends them to a caller-supplied
 * list. E may first resize the mark to fit its text. It then adds a background shape (a rectangle,
 * or a triangle or line for callouts) with its border, and a StackPanel holding the styled
 * TextBlock. It can also add a recoloured pin image and a shadow. SB places the text: it combines
 * the view orientation (Converter.P) with the mark's own orientation, measures the text through
 * GetTextOffset, turns that offset by quarter turns and anchors it at a corner of the converted
 * bounds. E returns a TextBlockBounds built from the text block's canvas position and size, passed
 * through cv.L and capped by the mark's Bounds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;

namespace A
{
    /// <summary>
    /// Renderer for ImGearARTText marks. Every fill, stroke, font and placement setting is read
    /// from the Mark property, and mark coordinates are passed through Converter before elements
    /// are placed.
    /// </summary>
    internal class TextMarkRenderer : MarkShapeRenderer<ImGearARTText, object>
    {
        public TextMarkRenderer(ImGearARTText m, ReferenceLayerContext f, G cv)
            : base(m, f, cv) { }

        /// <summary>
        /// Fills items and returns a TextBlockBounds, or returns null when Parameters.K is null, in
        /// which case nothing is added and the mark is untouched. With AutoSize on, QC is called on
        /// the mark before anything is drawn, so this method can change the mark as well as render
        /// it.
        /// </summary>
        protected override object E(IList<UIElement> items)
        {
            if (Parameters.K == null) return null;

            // bounds starts as Converter.K of the mark's Bounds. The auto-size branch may replace
            // it, and every later step (helper shape, pin, shadow) uses the final value.
            var bounds = Converter.K(((ImGearARTMark)Mark).Bounds);

            // Calculate rotated bounds
            var orientation = ImGearOrientation.CombineModes(Converter.P, Mark.Orientation);

            // Auto size when required
            if (Mark.AutoSize)
            {
                // TB measures with no width limit, so the text breaks only at explicit line breaks
                // and the auto-sized box fits the whole string.
                var size = TB(Mark, Converter);

                // The measured size is truncated and then two is added to each side, e.g. a 40.7
                // by 15.2 measurement gives 42 by 17.
                int width = (int)size.Width + 2;
                int height = (int)size.Height + 2;
                // When RB is false for the combined orientation (the Left and Right modes), width
                // and height are swapped, so the 42 by 17 example becomes 17 wide and 42 high.
                if (RB(orientation.Value))
                    bounds = new ImGearRectangle(bounds.Left, bounds.Top, width, height);
                else
                    bounds = new ImGearRectangle(bounds.Left, bounds.Top, height, width);

                // rect is Converter.L applied to the new bounds. Its width and height are what
                // padding is added to and what QC receives.
                var rect = new ImGearRectangle(Converter.L(bounds));

                var padding = Mark.Padding;
                // With padding, the box is re-anchored at the mark's own stored Left/Top, grown by
                // the padding, and bounds is recomputed from it; e.g. 17 by 42 with padding 3 on
                // every side becomes 23 by 48. With zero padding, bounds keeps the left/top of the
                // first conversion.
                if (padding != new ImGearARTThickness(0))
                {
                    rect = new ImGearRectangle(((ImGearARTMark)Mark).Bounds.Left, ((ImGearARTMark)Mark).Bounds.Top,
                        rect.Width + padding.Left + padding.Right, rect.Height + padding.Top + padding.Bottom);

                    bounds = Converter.K(rect);
                }

                // QC is given the mark's current Left/Top and the new size, so the top-left corner
                // stays where it was while the size follows the text.
                Mark.QC(((ImGearARTMark)Mark).Bounds.Left, ((ImGearARTMark)Mark).Bounds.Top, rect.Width, rect.Height);
            }

            // The helper shape is appended before the text panel, so it comes earlier in items. It
            // carries the fill, and for non-triangle marks it also carries the border stroke.
            var helperObject = CreateHelperObject(items, bounds);
            if (helperObject == null) ImGearException.ThrowError(
                ImGearErrorCodes.TypeNotImplemented, RXD.B(845));

            // Add a border.
            AddBorders(items, helperObject);

            // Create text that will form the new artwork.
            var text = new TextBlock();
            // The TextBlock sits inside a StackPanel. SB positions the panel on the canvas, while
            // rotation and clipping are applied to the TextBlock itself.
            var stackPanel = new StackPanel();
            stackPanel.Children.Add(text);
            items.Add(stackPanel);
            text.Text = Mark.ActualText;
            text.Foreground = new SolidColorBrush(GeometryHelper.ToColor(Mark.TextOpacity, Mark.TextColor));
            // WordEllipsis keeps the text on one line and cuts it with an ellipsis. Every other
            // trimming value wraps at the available width with no trimming, which matches the
            // Trimming that GetTextOffset sets on its measuring FormattedText.
            if (Mark.TextTrimming == ImGearARTTextTrimming.WordEllipsis)
            {
                text.TextWrapping = TextWrapping.NoWrap;
                text.TextTrimming = TextTrimming.WordEllipsis;
            }
            else
            {
                text.TextWrapping = TextWrapping.Wrap;
                text.TextTrimming = TextTrimming.None;
            }
            // SB must run after Text is assigned because it measures textBlock.Text to size and
            // place it. It may also collapse the TextBlock when padding leaves no room.
            SB(stackPanel, text, Mark, Converter);
            // The pin is placed against the same final bounds as the helper shape, i.e. the
            // auto-sized and padded box.
            if (Mark.Pin != null) AddPin(items, bounds);
            // AddShadow reads Border.Width and Border.Color, so the null check has to stay ahead
            // of the call. A zero-width border also gets no shadow.
            if (Mark.BorderShading)
            {
                if (Mark.Border != null)
                {
                    if (Mark.Border.Width != 0)
                    {
                        AddShadow(items, bounds);
                    }
                }
            }

            // The returned width and height are capped by the width and height of the mark's
            // Bounds rectangle.
            return new TextBlockBounds(text, Converter, ((ImGearARTMark)Mark).Bounds);
        }

        #region Private members {CA7F01FA-310B-4f7a-9F7E-B6C6E59CE847}
        /// <summary>
        /// Returns the shape that receives the border: a triangle polygon for TRIANGLE callouts,
        /// otherwise a filled rectangle over bounds. A Line callout adds its line to items first
        /// and still gets the rectangle, so both are drawn.
        /// </summary>
        private Shape CreateHelperObject(IList<UIElement> items, IImGearRectangle bounds)
        {
            Shape helperObject = null;

            bool addRectangle = true;

            // Create helper.
            if (Mark.Callout != null)
            {
                // The callout end is stored relative to the mark's top-left corner, so
                // Bounds.Left/Top are added before conversion; e.g. callout (-30, 60) on a mark at
                // (100, 200) gives (70, 260).
                IImGearPoint point = new ImGearPoint()
                {
                    X = Mark.Callout.X + ((ImGearARTMark)Mark).Bounds.Left,
                    Y = Mark.Callout.Y + ((ImGearARTMark)Mark).Bounds.Top
                };

                point = Converter.K(point);
                Point endingPoint = new System.Windows.Point(point.X, point.Y);
                // Only entries 1 and 2 (triangle sides) and entry 0 (line start) of the returned
                // array are read below.
                System.Windows.Point[] startingPoints = GeometryHelper.GetArrowPoints(endingPoint, bounds);

                if (Mark.Callout.Type == ImGearARTCalloutType.TRIANGLE)
                {
                    // The triangle is built from the two side points given by GetArrowPoints, and the
                    // callout end is added last. AddBorders depends on the tip being the final
                    // point.
                    var trianglePoints = GeometryHelper.GetOutlinePoints(startingPoints[1], startingPoints[2], bounds);
                    // The polygon gets a fill only. The null stroke arguments leave the outline to
                    // AddBorders, which draws it as separate polylines.
                    var triangle = PolygonRenderer.K(Mark.Opacity, Mark.FillColor, null, null, trianglePoints);
                    triangle.Points.Add(endingPoint);
                    items.Add(triangle);
                    helperObject = triangle;
                    // Clearing addRectangle means the triangle replaces the rectangle instead of
                    // being drawn alongside one.
                    addRectangle = false;
                }
                else if (Mark.Callout.Type == ImGearARTCalloutType.Line)
                {
                    var line = new Line();
                    line.X1 = startingPoints[0].X;
                    line.Y1 = startingPoints[0].Y;
                    line.X2 = endingPoint.X;
                    line.Y2 = endingPoint.Y;
                    if (Mark.Callout.Line != null)
                    {
                        // The border colour is used only when the callout line has no colour and a
                        // border exists. Width and dash style still come from the callout line.
                        if (Mark.Callout.Line.Color == null && Mark.Border != null)
                            line.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Border.Color));
                        else
                            line.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Callout.Line.Color));
                        line.StrokeThickness = ToStrokeThickness(Mark.Callout.Line.Width);
                        SetDashPattern(line.StrokeDashArray, Mark.Callout.Line.Style);
                    }
                    else if (Mark.Border != null)
                    {
                        line.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Border.Color));
                        line.StrokeThickness = ToStrokeThickness(Mark.Border.Width);
                        SetDashPattern(line.StrokeDashArray, Mark.Border.Style);
                    }
                    items.Add(line);
                }
            }
            // Reached for marks without a callout, for Line callouts and for any other callout
            // type.
            if (addRectangle)
            {
                // Create rectangle.
                var rect = RectangleRenderer.GetUIRectangle(bounds, this.Mark.Opacity, this.Mark.FillColor);
                items.Add(rect);
                helperObject = rect;
            }

            return helperObject;
        }
        /// <summary>
        /// Strokes the helper shape directly. A mark with no Border keeps an unstroked shape.
        /// </summary>
        private void AddBorder(Shape helperObject)
        {
            if (Mark.Border != null)
            {
                helperObject.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Border.Color));
                helperObject.StrokeThickness = ToStrokeThickness(Mark.Border.Width);
                SetDashPattern(helperObject.StrokeDashArray, Mark.Border.Style);
            }
        }
        /// <summary>
        /// The border for the triangle case is an open polyline through the given points, so its
        /// first and last points are not joined here.
        /// </summary>
        private void AddBorder(IList<UIElement> items, Point[] points)
        {
            if (Mark.Border != null)
            {
                var polyLine = new Polyline();
                polyLine.StrokeThickness = ToStrokeThickness(Mark.Border.Width);
                polyLine.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Border.Color));
                SetDashPattern(polyLine.StrokeDashArray, Mark.Border.Style);
                foreach (var p in points) polyLine.Points.Add(p);
                items.Add(polyLine);
            }
        }

        /// <summary>
        /// Draws the two callout sides. Callout line settings win over border settings, and when
        /// both are missing the polyline is still added with no stroke set.
        /// </summary>
        private void AddCalloutArrow(IList<UIElement> items, Point[] points)
        {
            var arrow = new Polyline();
            if (Mark.Callout.Line != null)
            {
                arrow.StrokeThickness = ToStrokeThickness(Mark.Callout.Line.Width);
                arrow.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Callout.Line.Color));
                arrow.Stretch = Stretch.None;
                SetDashPattern(arrow.StrokeDashArray, Mark.Callout.Line.Style);
            }
            else if (Mark.Border != null)
            {
                arrow.StrokeThickness = ToStrokeThickness(Mark.Border.Width);
                arrow.Stroke = new SolidColorBrush(GeometryHelper.ToColor(Mark.Opacity, Mark.Border.Color));
                arrow.Stretch = Stretch.None;
                SetDashPattern(arrow.StrokeDashArray, Mark.Border.Style);
            }

            foreach (var p in points) arrow.Points.Add(p);
            items.Add(arrow);
        }
        /// <summary>
        /// For a polygon, the last point is the callout tip appended in CreateHelperObject. The
        /// border runs through every other point, and the arrow runs first point, tip, last outline
        /// point, so both open ends meet at the tip; e.g. points P0..P5 with tip P5 give border
        /// P0..P4 and arrow P0, P5, P4.
        /// </summary>
        private void AddBorders(IList<UIElement> items, Shape helperObject)
        {
            if (helperObject is Polygon)
            {
                var polygon = (Polygon)helperObject;
                // Count - 1 sizes an array and Count - 2 is indexed below, so the polygon must
                // hold at least two points.
                var arrow = new Point[polygon.Points.Count - 1];
                for (int i = 0; i < polygon.Points.Count - 1; i++)
                    arrow[i] = polygon.Points[i];

                AddBorder(items, arrow);
                AddCalloutArrow(items, new Point[] { polygon.Points[0], polygon.Points[polygon.Points.Count - 1],
                    polygon.Points[polygon.Points.Count - 2] });
            }
            else AddBorder(helperObject);
        }

        /// <summary>
        /// Walks delta corners from startingPoint, forward for a positive delta and backward for a
        /// negative one, wrapping at both ends and taking one step per recursive call. A delta of 0
        /// returns the point unchanged. Null is returned when a point is not in the list by exact
        /// coordinates. With four corners, starting at index 3 with delta 2 visits index 0 and then
        /// returns index 1.
        /// </summary>
        private static Point? MoveAlongCorners(IList<Point> points, Point startingPoint, int delta)
        {
            if (delta == 0) return startingPoint;

            Point ptDestination;
            if (delta > 0)
            {
                int index = points.IndexOf(startingPoint);
                if (index < 0) return null;

                ptDestination = points[index + 1 >= points.Count ? 0 : index + 1];
                --delta;
            }
            else
            {
                int index = points.IndexOf(startingPoint);
                if (index < 0) return null;

                ptDestination = points[index - 1 >= 0 ? index - 1 : points.Count - 1];
                ++delta;
            }

            return MoveAlongCorners(points, ptDestination, delta);
        }

        /// <summary>
        /// Chooses the pin's anchor. The starting corner comes from the view orientation
        /// Converter.P, and the pin alignment sets how many corners to walk and in which direction.
        /// Any other alignment, or a failed walk, yields null, and AddPin then falls back to the
        /// top-left.
        /// </summary>
        private Point? GetPinLocation(IImGearRectangle rc)
        {
            // Calculate display rectangle and starting point.
            ImGearOrientationModes om = Converter.P;
            ImGearARTPinAlignment pa = Mark.Pin.Alignment;

            int shiftX = 0;
            int shiftY = 0;
            bool counterClockWise = false;

            // TopLeft, and any mode not listed, keeps both shifts at 0 and walks clockwise,
            // starting at (Left, Top).
            switch (om)
            {
                case ImGearOrientationModes.TopRight:
                    shiftX = 1;
                    counterClockWise = true;
                    break;

                case ImGearOrientationModes.BottomLeft:
                    shiftY = 1;
                    counterClockWise = true;
                    break;

                case ImGearOrientationModes.BottomRight:
                    shiftX = 1;
                    shiftY = 1;
                    break;

                case ImGearOrientationModes.LeftBottom:
                    shiftY = 1;
                    break;

                case ImGearOrientationModes.LeftTop:
                    counterClockWise = true;
                    break;

                case ImGearOrientationModes.RightBottom:
                    shiftX = 1;
                    shiftY = 1;
                    counterClockWise = true;
                    break;

                case ImGearOrientationModes.RightTop:
                    shiftX = 1;
                    break;
            }

            // Corners in the order top-left, top-right, bottom-right, bottom-left; a positive
            // delta moves forward through this order.
            var points = new List<Point>() {new Point((double) rc.Left, (double) rc.Top),
                                           new Point(rc.Right, (double) rc.Top),
                                           new Point((double) rc.Right, (double) rc.Bottom),
                                           new Point(rc.Left, (double) rc.Bottom) };
            // A shift of 1 moves the start by Width - 1 or Height - 1. MoveAlongCorners accepts it
            // only if it equals one of the listed corners exactly; otherwise the walk returns
            // null.
            var startingPoint = new Point(rc.Left + (shiftX * (rc.Width - 1)),
                                           rc.Top + (shiftY * (rc.Height - 1)));

            // Calculate display point and starting point.
            switch (pa)
            {
                // Center of the first line of text at the baseline of the artwork
                case ImGearARTPinAlignment.BaselineCenter:
                    // BaselineCenter uses the starting corner itself, with no walk.
                    return startingPoint;

                // Lower-left corner of the artwork
                case ImGearARTPinAlignment.LEFT_BOTTOM:
                    // The walks are 1, 2 or 3 corners, negated for counterclockwise views; e.g. a
                    // LeftTop view with RIGHT_BOTTOM walks -2 from index 0 to index 3 and then
                    // index 2, the (Right, Bottom) corner.
                    return MoveAlongCorners(points, startingPoint, counterClockWise ? -1 : 1);

                // Lower-right corner of the artwork
                case ImGearARTPinAlignment.RIGHT_BOTTOM:
                    return MoveAlongCorners(points, startingPoint, counterClockWise ? -2 : 2);

                // Upper-left corner of the artwork
                case ImGearARTPinAlignment.LEFT_TOP:
                    return MoveAlongCorners(points, startingPoint, counterClockWise ? -3 : 3);
            }

            // Alignment values not handled above produce no location.
            return null;
        }
        private void AddPin(IList<UIElement> items, IImGearRectangle rc)
        {
            // Marks narrower or shorter than 7 in their stored size get no pin.
            if (Mark.Width < 7 || Mark.Height < 7) return;

            // Create PinArrow.
            var pin = WpfMarkRenderer.J(RXD.B(940));
            // A null stream from WpfMarkRenderer.J means the pin is skipped and nothing is added.
            if (pin == null) return;
            var bitmapimage = new BitmapImage();
            bitmapimage.BeginInit();
            bitmapimage.StreamSource = pin;
            bitmapimage.EndInit();

            // Converting to Bgra32 fixes four bytes per pixel in blue, green, red, alpha order,
            // which the +0, +1, +2 and +3 offsets below rely on.
            var bitmap = new FormatConvertedBitmap(bitmapimage, PixelFormats.Bgra32, null, 0);

            var bytesPerPixel = (byte)(bitmap.Format.BitsPerPixel / 8);
            var bytesPerLine = bitmap.PixelWidth * bytesPerPixel;
            // A single buffer holds the whole image with rows packed at PixelWidth * 4 bytes, so
            // pixel (i, j) starts at (i * width + j) * 4; e.g. row 1, column 2 of a 10-wide image
            // starts at byte 48.
            var pixels = new byte[bitmap.PixelWidth * bitmap.PixelHeight * bytesPerPixel];

            bitmap.CopyPixels(pixels, bytesPerLine, 0);

            // Retrieve required settings.
            var width = bitmapimage.PixelWidth;
            var height = bitmapimage.PixelHeight;

            // Replace color
            var transparentColor = Colors.Red;
            var backColor = new ImGearRGBQuad(0xFF, 0, 0);
            // The pin colour wins over the fill colour, which wins over the default quad built
            // from 0xFF (red, the colour replaced: no change); the later assignment overrides the earlier one.
            if (Mark.FillColor != null) backColor = new ImGearRGBQuad(Mark.FillColor);
            if (Mark.Pin != null && Mark.Pin.Color != null) backColor = new ImGearRGBQuad(Mark.Pin.Color);

            // Pure red pixels become fully transparent, pure white pixels take backColor and keep
            // their alpha, and all other pixels stay as loaded.
            for (int i = 0; i < height; i++) // Line Offset
            {
                for (int j = 0; j < width; j++)
                {
                    if (pixels[(i * width + j) * bytesPerPixel + 2] == transparentColor.R &&
                            pixels[(i * width + j) * bytesPerPixel + 1] == transparentColor.G &&
                            pixels[(i * width + j) * bytesPerPixel + 0] == transparentColor.B)
                    {
                        pixels[(i * width + j) * bytesPerPixel + 3] = 0; // Alpha = 0.
                    }
                    else if (pixels[(i * width + j) * bytesPerPixel + 2] == 0xFF
                           && pixels[(i * width + j) * bytesPerPixel + 1] == 0xFF
                           && pixels[(i * width + j) * bytesPerPixel + 0] == 0xFF)
                    {
                        pixels[(i * width + j) * bytesPerPixel + 2] = backColor.Red;
                        pixels[(i * width + j) * bytesPerPixel + 1] = backColor.Green;
                        pixels[(i * width + j) * bytesPerPixel + 0] = backColor.Blue;
                    }
                }
            }

            // Create Image and add in on the view.
            var resultImage = new Image();
            // The image is rebuilt from the edited buffer with the loaded image's DPI and the same
            // row stride.
            resultImage.Source = BitmapSource.Create(width, height, bitmapimage.DpiX, bitmapimage.DpiY,
                PixelFormats.Bgra32, null, pixels, bytesPerPixel * width);
            // The Tag holds the ImGearARTPin type name, which marks this element as the pin.
            resultImage.Tag = typeof(ImGearARTPin).Name;

            // A pin within one unit of the right or bottom edge is moved back by 13 on that axis,
            // so it starts inside the box instead of on the edge.
            var startingPoint = GetPinLocation(rc) ?? new Point(rc.Left, rc.Top);
            if (startingPoint.X + 1 >= rc.Right) startingPoint.X -= 13;
            if (startingPoint.Y + 1 >= rc.Bottom) startingPoint.Y -= 13;

            Canvas.SetLeft(resultImage, startingPoint.X);
            Canvas.SetTop(resultImage, startingPoint.Y);
            items.Add(resultImage);
        }
        /// <summary>
        /// Adds an L-shaped polygon along the bottom and right edges, pushed outward by the stroke
        /// thickness and starting two thicknesses in from the left and top, filled with the border
        /// colour. For left 0, top 0, right 100, bottom 50 and thickness 2 the points are (4,52),
        /// (102,52), (102,4), (100,4), (100,50), (4,50).
        /// </summary>
        private void AddShadow(IList<UIElement> items, IImGearRectangle rc)
        {
            double borderWidth = ToStrokeThickness(this.Mark.Border.Width);
            var points = new Point[] { new Point(rc.Left + 2 * borderWidth, rc.Bottom + borderWidth),
                                      new Point(rc.Right + borderWidth, rc.Bottom + borderWidth),
                                      new Point(rc.Right + borderWidth, rc.Top + 2 * borderWidth),
                                      new Point(rc.Right, rc.Top + 2 * borderWidth),
                                      new Point(rc.Right, rc.Bottom),
                                      new Point(rc.Left + 2 * borderWidth, rc.Bottom),
                                     };
            var shadow = PolygonRenderer.K(Mark.Opacity, Mark.Border.Color, null, null, points);
            items.Add(shadow);
        }

        // Set TextBlock's font properties.
        private static void ApplyFont(TextBlock textBlock, ImGearARTText mark, G cv)
        {
            // When FontDisablePPM is false the size goes through cv.M with G.A. Otherwise the raw
            // font size is scaled by G.A / G.B.
            textBlock.FontSize = !mark.FontDisablePPM ?
                  (float)cv.M(mark.FontSize, global::A.G.A) :
                  (float)mark.FontSize * (global::A.G.A / global::A.G.B);
            textBlock.FontFamily = new FontFamily(mark.FontName);

            // Each style flag is tested on its own, so flags combine; e.g. Bold with Underline
            // gives a bold weight plus an underline decoration.
            if ((mark.FontStyleART & ImGearARTFontStyles.Bold) == ImGearARTFontStyles.Bold)
                textBlock.FontWeight = FontWeights.Bold;
            if ((mark.FontStyleART & ImGearARTFontStyles.Italic) == ImGearARTFontStyles.Italic)
                textBlock.FontStyle = FontStyles.Italic;

            if ((mark.FontStyleART & ImGearARTFontStyles.Strikeout) == ImGearARTFontStyles.Strikeout)
                textBlock.TextDecorations.Add(TextDecorations.Strikethrough);
            if ((mark.FontStyleART & ImGearARTFontStyles.Underline) == ImGearARTFontStyles.Underline)
                textBlock.TextDecorations.Add(TextDecorations.Underline);
        }

        // Calculate start point for the text.
        private static ImGearPoint GetTextOffset(ImGearARTText mark, TextBlock textBlock, IImGearRectangle rc)
        {
            var delta = new XYPair<int, int>(0, 0);

            // Measures with the TextBlock's own typeface, size and brush, so ApplyFont must run
            // before this is called.
            var ft = new FormattedText(textBlock.Text, System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight, new Typeface(textBlock.FontFamily, textBlock.FontStyle,
                textBlock.FontWeight, textBlock.FontStretch), textBlock.FontSize, textBlock.Foreground);

            // MaxTextWidth makes the measurement wrap at the box width, consistent with the wrap
            // or ellipsis mode set in E.
            ft.MaxTextWidth = rc.Width;

            ft.Trimming = mark.TextTrimming == ImGearARTTextTrimming.WordEllipsis ?
                TextTrimming.WordEllipsis : TextTrimming.None;

            // The measured size is capped at the box, otherwise truncated plus one; e.g. 63.4 in a
            // 100-wide box gives 64, and 130 gives 100. Height is set on the TextBlock only when
            // it is smaller than the box.
            var width = ft.Width > rc.Width ? rc.Width : (int)ft.Width + 1;
            var height = ft.Height > rc.Height ? rc.Height : (int)ft.Height + 1;

            textBlock.Width = width;
            if (height < rc.Height) textBlock.Height = height;

            // Horizontal alignment.
            switch (mark.AlignmentH)
            {
                // Left alignment leaves X at 0. Center halves the spare width with integer
                // division, e.g. box 100 and text 64 give 18, and Right gives 36.
                case ImGearAlignmentHModes.CENTER:
                    textBlock.TextAlignment = TextAlignment.Center;
                    delta = new XYPair<int, int>((rc.Width - width) / 2, delta.Y);
                    break;

                case ImGearAlignmentHModes.RIGHT:
                    textBlock.TextAlignment = TextAlignment.Right;
                    delta = new XYPair<int, int>(rc.Width - width, delta.Y);
                    break;
            }

            // Vertical alignment.
            switch (mark.AlignmentV)
            {
                // Top alignment leaves Y at 0; Center and Bottom use the spare height the same way
                // as the horizontal case.
                case ImGearAlignmentVModes.CENTER:
                    delta = new XYPair<int, int>(delta.X, (rc.Height - height) / 2);
                    break;

                case ImGearAlignmentVModes.BOTTOM:
                    delta = new XYPair<int, int>(delta.X, rc.Height - height);
                    break;
            }

            // This uses the mark's own orientation, not the combined one, and subtracts the full
            // box width and/or height; e.g. BottomRight in a 100 by 40 box with delta (18, 0)
            // gives (-82, -40). TopLeft and LeftTop are left unchanged.
            switch (mark.Orientation)
            {
                case ImGearOrientationModes.LeftBottom:
                    delta = new XYPair<int, int>(-rc.Width + delta.X, delta.Y);
                    break;

                case ImGearOrientationModes.BottomLeft:
                    delta = new XYPair<int, int>(delta.X, -rc.Height + delta.Y);
                    break;

                case ImGearOrientationModes.BottomRight:
                    delta = new XYPair<int, int>(-rc.Width + delta.X, -rc.Height + delta.Y);
                    break;

                case ImGearOrientationModes.RightTop:
                    delta = new XYPair<int, int>(delta.X, -rc.Height + delta.Y);
                    break;

                case ImGearOrientationModes.RightBottom:
                    // These two statements give the same result as BottomRight: both coordinates
                    // are reduced by the box size.
                    delta = new XYPair<int, int>(-(rc.Width - delta.X), delta.Y);
                    delta = new XYPair<int, int>(delta.X, delta.Y - rc.Height);
                    break;

                case ImGearOrientationModes.TopRight:
                    delta = new XYPair<int, int>(-rc.Width + delta.X, delta.Y);
                    break;
            }

            return new ImGearPoint(delta.X, delta.Y);
        }

        // Apply the orientation transform to the text.
        private static void ApplyOrientation(TextBlock textBlock, ImGearOrientationModes orientation)
        {
            // A TransformGroup applies its children in order, so the flipped modes mirror first
            // and then rotate. TopLeft matches no case and leaves RenderTransform as it was.
            var tg = new TransformGroup();
            var transform = new RotateTransform();
            var flipTransform = new ScaleTransform();
            flipTransform.ScaleX = -1;
            flipTransform.ScaleY = 1;

            switch (orientation)
            {
                case ImGearOrientationModes.BottomLeft:
                    transform.Angle = 180;
                    tg.Children.Add(flipTransform);
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.BottomRight:
                    transform.Angle = 180;
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.LeftBottom:
                    transform.Angle = 270;
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.LeftTop:
                    transform.Angle = 270;
                    tg.Children.Add(flipTransform);
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.RightBottom:
                    transform.Angle = 90;
                    tg.Children.Add(flipTransform);
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.RightTop:
                    transform.Angle = 90;
                    tg.Children.Add(transform);
                    textBlock.RenderTransform = tg;
                    break;

                case ImGearOrientationModes.TopRight:
                    tg.Children.Add(flipTransform);
                    textBlock.RenderTransform = tg;
                    break;
            }
        }
        #endregion Private members {CA7F01FA-310B-4f7a-9F7E-B6C6E59CE847}

        #region Internal members {F2281066-3959-41b6-88BD-87634B1C836C}
        /// <summary>
        /// Holds the text's rectangle after conversion through cv.L, exposed through B. Width and
        /// height are capped by the hit area passed in.
        /// </summary>
        public class TextBlockBounds
        {
            public TextBlockBounds(TextBlock textBlock, G cv, ImGearRectangle rcHitArea)
            {
                // The canvas position is truncated to integers before conversion.
                IImGearPoint point = new ImGearPoint((int)Canvas.GetLeft(textBlock),
                                                          (int)Canvas.GetTop(textBlock));

                point = cv.L(point);

                // One is added after truncating the actual size, e.g. an ActualWidth of 63.4 gives
                // 64 before cv.L.
                int width = cv.L((int)textBlock.ActualWidth + 1);
                int height = cv.L((int)textBlock.ActualHeight + 1);

                width = Math.Min(width, rcHitArea.Width);
                height = Math.Min(height, rcHitArea.Height);

                _Bounds = new ImGearRectangle(point.X, point.Y, width, height);
            }

            public ImGearRectangle B { get { return _Bounds; } }
            private ImGearRectangle _Bounds;
        }
        #endregion Internal members {F2281066-3959-41b6-88BD-87634B1C836C}

        #region Static helpers {CEEB07B3-3B6E-4b63-8F4F-3C7096CDEBA8}
        /// <summary>
        /// Measures the text with no MaxTextWidth, so only explicit line breaks wrap and trailing
        /// spaces count toward the width. The TextBlock only carries ApplyFont's settings and is
        /// never shown.
        /// </summary>
        public static System.Windows.Size TB(ImGearARTText mark, G cv)
        {
            System.Windows.Size size = new Size();

            var textBlock = new TextBlock();
            textBlock.Text = mark.ActualText;
            ApplyFont(textBlock, mark, cv);

            var formatText = new FormattedText(textBlock.Text, System.Globalization.CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight, new Typeface(textBlock.FontFamily, textBlock.FontStyle,
                textBlock.FontWeight, textBlock.FontStretch), textBlock.FontSize, textBlock.Foreground);
            size.Width = formatText.WidthIncludingTrailingWhitespace;
            size.Height = formatText.Height;

            return size;
        }

        /// <summary>
        /// True for the four Top and Bottom modes. E swaps width and height when this is false, and
        /// SB swaps them when the view and mark results differ.
        /// </summary>
        public static bool RB(ImGearOrientationModes m)
        {
            return m == ImGearOrientationModes.TopLeft ||
                m == ImGearOrientationModes.TopRight ||
                m == ImGearOrientationModes.BottomRight ||
                m == ImGearOrientationModes.BottomLeft;
        }

        /// <summary>
        /// Positions fe and sets up textBlock in this order: padding check, conversion, font,
        /// offset, rotation of the offset, anchor corner, transform, clip and placement. If padding
        /// leaves no room, it collapses the text and returns with fe not positioned.
        /// </summary>
        public static void SB(FrameworkElement fe, TextBlock textBlock, ImGearARTText mark, G cv)
        {
            // Calculate orientation for text object.
            var newOrientation = ImGearOrientation.CombineModes(cv.P, mark.Orientation);

            // If these two are equal then width and height transposition is not done
            var noTranspose = RB(cv.P) == RB(mark.Orientation);

            // This is to decide whether we need to flip the newly calculated left position or not
            bool left = newOrientation.Value == ImGearOrientationModes.TopRight ||
                newOrientation.Value == ImGearOrientationModes.BottomLeft ||
                newOrientation.Value == ImGearOrientationModes.LeftTop ||
                newOrientation.Value == ImGearOrientationModes.RightBottom;

            // Apply padding if there is any.
            var padding = mark.Padding;
            IImGearRectangle rect = ((ImGearARTMark)mark).Bounds;

            // Padding moves each side inward, e.g. a box from (10,10) to (110,60) with padding 5
            // becomes (15,15) to (105,55). A box that is no longer well formed hides the text.
            // Zero padding skips the check.
            if (padding != new ImGearARTThickness(0))
            {
                rect.Left += padding.Left;
                rect.Top += padding.Top;
                rect.Right -= padding.Right;
                rect.Bottom -= padding.Bottom;

                // If space is not enough for text object then hide it and return.
                if (!rect.IsWellFormed())
                {
                    textBlock.Visibility = Visibility.Collapsed;
                    return;
                }
            }

            // All later positioning uses the converted rectangle.
            rect = cv.K(rect);

            // Set the rect for text.
            ImGearRectangle rc;
            // rc sits at the origin and drives the text layout and clip. It is transposed when the
            // view and mark disagree on RB.
            if (noTranspose) rc = new ImGearRectangle(0, 0, rect.Width, rect.Height);
            else rc = new ImGearRectangle(0, 0, rect.Height, rect.Width);

            // Set the TextBlock's Font properties.
            ApplyFont(textBlock, mark, cv);

            // Calculate position of point in the non-rotated view.
            var pointLocation = GetTextOffset(mark, textBlock, rc);
            // Modes reached by a mirror negate X so the offset follows the flipped text.
            if (left) pointLocation = new ImGearPoint(-pointLocation.X, pointLocation.Y);

            // Adjust location in case of rotated orientation.
            int quarterTurns = 0;
            switch (newOrientation.Value)
            {
                case ImGearOrientationModes.LeftTop:
                case ImGearOrientationModes.LeftBottom:
                    quarterTurns = 3;
                    break;

                case ImGearOrientationModes.BottomRight:
                case ImGearOrientationModes.BottomLeft:
                    quarterTurns = 2;
                    break;

                case ImGearOrientationModes.RightTop:
                case ImGearOrientationModes.RightBottom:
                    quarterTurns = 1;
                    break;
            }
            // Each quarter turn maps (x, y) to (-y, x); e.g. (18, 5) becomes (-5, 18) after one
            // turn, (-18, -5) after two and (5, -18) after three.
            for (int turn = 0; turn < quarterTurns; turn++)
                pointLocation = new ImGearPoint(-pointLocation.Y, pointLocation.X);

            // Set up the TextBox's properties.

            IImGearPoint startPoint = null;
            // The anchor corner depends only on the view orientation. Each pair of modes shares a
            // corner, and the turned offset is added to that corner.
            switch (cv.P)
            {
                case ImGearOrientationModes.TopLeft:
                case ImGearOrientationModes.LeftTop:
                    startPoint = new ImGearPoint(rect.Left, rect.Top);
                    break;

                case ImGearOrientationModes.TopRight:
                case ImGearOrientationModes.RightTop:
                    startPoint = new ImGearPoint(rect.Left + rect.Width, rect.Top);
                    break;

                case ImGearOrientationModes.BottomRight:
                case ImGearOrientationModes.RightBottom:
                    startPoint = new ImGearPoint(rect.Left + rect.Width, rect.Top + rect.Height);
                    break;

                case ImGearOrientationModes.BottomLeft:
                case ImGearOrientationModes.LeftBottom:
                    startPoint = new ImGearPoint(rect.Left, rect.Top + rect.Height);
                    break;
            }

            startPoint = new ImGearPoint(pointLocation.X + startPoint.X, pointLocation.Y + startPoint.Y);

            // Change the textbox's properties.
            ApplyOrientation(textBlock, newOrientation.Value);
            // The clip is in the TextBlock's own coordinates and keeps only the rc area visible.
            textBlock.Clip = new System.Windows.Media.RectangleGeometry()
            {
                Rect = new System.Windows.Rect(0, 0, rc.Width, rc.Height),
            };
            // The position is set on fe (the StackPanel from E), not on the TextBlock itself.
            Canvas.SetLeft(fe, startPoint.X);
            Canvas.SetTop(fe, startPoint.Y);
        }

        /// <summary>
        /// Passes the value through Converter.K. A result of exactly 1 becomes 0.5, and every other
        /// result is returned as is; e.g. 2 stays 2 and 0 stays 0.
        /// </summary>
        private double ToStrokeThickness(int value)
        {
            double intValue = Converter.K(value);
            if (intValue == 1) intValue = 0.5;

            return intValue;
        }
        #endregion Static helpers {CEEB07B3-3B6E-4b63-8F4F-3C7096CDEBA8}
    }
}

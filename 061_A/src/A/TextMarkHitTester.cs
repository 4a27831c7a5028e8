/*
 * Decides whether a point falls inside a text mark, on its border, or outside it. F maps the point
 * through the display's L method to a device point, then branches on the mark's opacity. For a
 * fully transparent mark it lays out the shared TextBlock with TextMarkRenderer.SB and tests the
 * point against a rectangle anchored at the block's canvas position. Otherwise it tests the mark's
 * bounds, then its line or triangle callout, or, when there is no callout, the outline of the
 * bounds. Because F rewrites the TextBlock's text, wrapping and size, calling it changes that
 * control.
 */
namespace A
{
    using ImageGear.ART;
    using ImageGear.Core;
    using System.Windows.Controls;

    internal class TextMarkHitTester
    {
        private ImGearDoublePoint point;
        private ImGearARTText textMark;
        /// <summary>
        /// On the transparent path F changes this block, and then reads its Canvas position and
        /// laid-out size to build the hit rectangle.
        /// </summary>
        private TextBlock textBlock;
        private ReferenceLayerContext context;
        private G display;

        public TextMarkHitTester(
            ImGearDoublePoint point,
            ImGearARTText textMark,
            TextBlock textBlock,
            K context,
            G display)
        {
            this.point = point;
            this.textMark = textMark;
            this.textBlock = textBlock;
            // The cast throws InvalidCastException unless the K passed in is a
            // ReferenceLayerContext.
            this.context = (ReferenceLayerContext)context;
            this.display = display;
        }

        public ImGearARTMarkHitTest F()
        {
            IImGearDoublePoint imGearDoublePoint = this.display.L(this.point);
            // Truncation toward zero: a mapped point of (12.9, 7.2) becomes (12, 7).
            IImGearPoint devicePoint = new ImGearPoint((int)imGearDoublePoint.X, (int)imGearDoublePoint.Y);
            ImGearRectangle markRectangle;
            if (this.textMark.Opacity == 0)
            {
                this.textBlock.Text = this.textMark.ActualText;
                this.textBlock.TextWrapping = System.Windows.TextWrapping.Wrap;
                // NaN clears any fixed size so the block sizes to its content before SB runs.
                this.textBlock.Width = double.NaN;
                this.textBlock.Height = double.NaN;
                TextMarkRenderer.SB(this.textBlock, this.textBlock, this.textMark, this.display);
                ImGearOrientation imGearOrientation = ImGearOrientation.CombineModes(this.display.P, this.textMark.Orientation);
                IImGearRectangle textRectangle = null;
                // One pixel is added after truncation, so a width of 40.6 gives 41.
                int width = (int)this.textBlock.Width + 1;
                int height = (int)this.textBlock.Height + 1;
                IImGearRectangle transformedBounds = this.display.K(this.textMark.Bounds);
                // If the block still has no height after SB, the height of the mark bounds as
                // mapped by display.K is used instead.
                if (double.IsNaN(this.textBlock.Height))
                {
                    height = transformedBounds.Height;
                }
                // Width and height swap when exactly one of display.P and the mark's orientation
                // satisfies RB. They stay as they are when both or neither do.
                if (TextMarkRenderer.RB(this.display.P) && TextMarkRenderer.RB(this.textMark.Orientation) ? false : (TextMarkRenderer.RB(this.display.P) || TextMarkRenderer.RB(this.textMark.Orientation)))
                {
                    int swap = height;
                    height = width;
                    width = swap;
                }
                // The block's Canvas left/top is taken as one corner, and the rectangle extends
                // from it according to the combined orientation. With BOTTOM_RIGHT, left 100, top
                // 50, width 41 and height 20, the rectangle starts at (59, 30) and is 41 by 20.
                switch (imGearOrientation.Value)
                {
                    case ImGearOrientationModes.TOP_LEFT:
                    case ImGearOrientationModes.LEFT_TOP:
                        textRectangle = new ImGearRectangle((int)System.Windows.Controls.Canvas.GetLeft(this.textBlock), (int)System.Windows.Controls.Canvas.GetTop(this.textBlock), width, height);
                        break;
                    case ImGearOrientationModes.TOP_RIGHT:
                    case ImGearOrientationModes.RIGHT_TOP:
                        textRectangle = new ImGearRectangle((int)System.Windows.Controls.Canvas.GetLeft(this.textBlock) - width, (int)System.Windows.Controls.Canvas.GetTop(this.textBlock), width, height);
                        break;
                    case ImGearOrientationModes.BOTTOM_RIGHT:
                    case ImGearOrientationModes.RIGHT_BOTTOM:
                        textRectangle = new ImGearRectangle((int)System.Windows.Controls.Canvas.GetLeft(this.textBlock) - width, (int)System.Windows.Controls.Canvas.GetTop(this.textBlock) - height, width, height);
                        break;
                    case ImGearOrientationModes.BOTTOM_LEFT:
                    case ImGearOrientationModes.LEFT_BOTTOM:
                        textRectangle = new ImGearRectangle((int)System.Windows.Controls.Canvas.GetLeft(this.textBlock), (int)System.Windows.Controls.Canvas.GetTop(this.textBlock) - height, width, height);
                        break;
                }
                // An orientation outside the eight listed cases leaves no rectangle, which counts
                // as a miss.
                if (textRectangle == null)
                {
                    return ImGearARTMarkHitTest.Outside;
                }
                // This test uses the original point truncated to int, not the display-mapped
                // devicePoint.
                return !textRectangle.Contains(new ImGearPoint((int)this.point.X, (int)this.point.Y)) ? ImGearARTMarkHitTest.Outside : ImGearARTMarkHitTest.Inside;
            }
            // The opaque path compares the device point against the mark bounds; a hit anywhere
            // inside them counts as Inside before the callout is checked.
            markRectangle = new ImGearRectangle(new ImGearPoint(this.textMark.Bounds.Left, this.textMark.Bounds.Top), new ImGearPoint(this.textMark.Bounds.Right, this.textMark.Bounds.Bottom));
            if (markRectangle.Contains(devicePoint))
            {
                return ImGearARTMarkHitTest.Inside;
            }
            if (this.textMark.Callout != null)
            {
                // The callout X/Y is an offset from the bounds' top-left corner. With Left 10, Top
                // 20 and a callout of (30, -15), the tip lands at (40, 5).
                IImGearPoint calloutOffset = global::A.F.CreatePoint(this.textMark.Callout.X, this.textMark.Callout.Y);
                System.Windows.Point calloutTip = default(System.Windows.Point);
                calloutTip.X = calloutOffset.X + markRectangle.Left;
                calloutTip.Y = calloutOffset.Y + markRectangle.Top;
                // GetArrowPoints supplies the base points: index 0 is used for a line callout, and
                // indices 1 and 2 for a triangle.
                System.Windows.Point[] calloutPoints = GeometryHelper.GetArrowPoints(calloutTip, markRectangle);
                if (this.textMark.Callout.Type == ImGearARTCalloutType.Line)
                {
                    // The stroke width comes from the callout line, then the border, then 0. A
                    // width of 0 skips the line test, so only the bounds can produce a hit.
                    int lineWidth = (this.textMark.Callout.Line != null) ? this.textMark.Callout.Line.Width : ((this.textMark.Border != null) ? this.textMark.Border.Width : 0);
                    if (lineWidth > 0)
                    {
                        GeometryHelper.SegmentHitTester lineHit = new GeometryHelper.SegmentHitTester(new System.Windows.Point((double)devicePoint.X, (double)devicePoint.Y), new System.Windows.Point[]
                        {
                            calloutPoints[0],
                            calloutTip
                        }, lineWidth);
                        if (lineHit.Contains())
                        {
                            return ImGearARTMarkHitTest.Inside;
                        }
                    }
                }
                else if (this.textMark.Callout.Type == ImGearARTCalloutType.TRIANGLE)
                {
                    // A point inside the triangle formed by the two base points and the tip counts
                    // as part of the mark.
                    GeometryHelper.PolygonHitTester quadHit = new GeometryHelper.PolygonHitTester(new System.Windows.Point((double)devicePoint.X, (double)devicePoint.Y), new System.Windows.Point[]
                    {
                        calloutPoints[1],
                        calloutTip,
                        calloutPoints[2]
                    });
                    if (quadHit.Contains())
                    {
                        return ImGearARTMarkHitTest.Inside;
                    }
                    // The same width fallback decides whether the triangle's edges are tested at
                    // all.
                    if (((this.textMark.Callout.Line != null) ? this.textMark.Callout.Line.Width : ((this.textMark.Border != null) ? this.textMark.Border.Width : 0)) > 0)
                    {
                        // The edge tolerance passed here is the callout line width, or the mark's
                        // Width when there is no callout line.
                        GeometryHelper.PolylineHitTester quadBorderHit = new GeometryHelper.PolylineHitTester(new System.Windows.Point((double)devicePoint.X, (double)devicePoint.Y), new System.Windows.Point[]
                        {
                            calloutPoints[1],
                            calloutTip,
                            calloutPoints[2]
                        }, (this.textMark.Callout.Line == null) ? this.textMark.Width : this.textMark.Callout.Line.Width);
                        if (quadBorderHit.Contains())
                        {
                            return ImGearARTMarkHitTest.Border;
                        }
                    }
                }
            }
            else
            {
                // The first corner is repeated at the end, so the polyline closes and all four
                // edges are tested.
                System.Windows.Point[] points = new System.Windows.Point[]
                {
                    new System.Windows.Point((double)this.textMark.Bounds.Left, (double)this.textMark.Bounds.Top),
                    new System.Windows.Point((double)this.textMark.Bounds.Right, (double)this.textMark.Bounds.Top),
                    new System.Windows.Point((double)this.textMark.Bounds.Right, (double)this.textMark.Bounds.Bottom),
                    new System.Windows.Point((double)this.textMark.Bounds.Left, (double)this.textMark.Bounds.Bottom),
                    new System.Windows.Point((double)this.textMark.Bounds.Left, (double)this.textMark.Bounds.Top)
                };
                GeometryHelper.PolylineHitTester borderHit = new GeometryHelper.PolylineHitTester(new System.Windows.Point((double)devicePoint.X, (double)devicePoint.Y), points, this.textMark.Width);
                if (borderHit.Contains())
                {
                    return ImGearARTMarkHitTest.Border;
                }
            }
            // Reached when no bounds, callout or outline test matched.
            return ImGearARTMarkHitTest.Outside;
        }
    }
}

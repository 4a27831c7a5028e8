/*
 * Renders each WFB mark as a colored line with a dot at both ends, and decides whether a pointer
 * position in device space falls on it. Draw converts the mark's selection points to device
 * coordinates and adds WPF shapes to the presentation canvas through DrawPoints and DrawLine.
 * HitTest works from the mark's start and end points and sorts them by x. It then checks a band of
 * fixed tolerance around the segment, with separate branches for near-horizontal and near-vertical
 * lines.
 */
using System;
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.Core;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace A
{
    /// <summary>
    /// Draws and hit-tests the reference lines of the MPR views, which are WFB marks, on the
    /// annotation canvas.
    /// </summary>
    internal class MprLinePresentationController : ImageGear.ART.ImGearARTCustomPresentationController
    {
        /// <summary>
        /// Half-width, in device pixels, of the band around the line that counts as a hit. It is
        /// also the threshold below which a line is treated as horizontal or vertical.
        /// </summary>
        private const double tolerance = 3;

        public MprLinePresentationController() { }

        public override void Draw(ImGearARTCustomMark mark, ImGearARTPresentationState presentationState)
        {
            WFB bke = mark as WFB;
            if (bke == null)
                return;

            // Every selection point is projected, but only the first two are used below, so the
            // mark must have at least two.
            ImGearDoublePoint[] pointsProj = new ImGearDoublePoint[bke.SelectionPoints.Count];
            for (int i = 0; i < pointsProj.Length; i++)
            {
                pointsProj[i] = presentationState.ConvertMarkToDevicePoint(
                    new ImGearDoublePoint(bke.SelectionPoints[i].X, bke.SelectionPoints[i].Y));
            }

            // We will show them
            ImGearPoint[] pointsToShow = new ImGearPoint[2];
            // Both ends get the same 2-pixel offset, and the double coordinates are truncated to
            // int.
            pointsToShow[0] = new ImGearPoint((int)pointsProj[0].X + 2, (int)pointsProj[0].Y + 2);
            pointsToShow[1] = new ImGearPoint((int)pointsProj[1].X + 2, (int)pointsProj[1].Y + 2);

            // Dots are added before the line, so the line is drawn over them on the canvas.
            DrawPoints(pointsToShow, presentationState, bke);
            DrawLine(pointsToShow, presentationState, bke);
        }

        public override ImageGear.ART.ImGearARTMarkHitTest HitTest(
          ImageGear.ART.ImGearARTCustomMark mark,
          ImageGear.ART.ImGearARTPresentationState presentationState,
          ImageGear.Core.ImGearDoublePoint devicePoint)
        {
            WFB markLine = mark as WFB;

            if (markLine == null)
                return ImGearARTMarkHitTest.None;

            ImGearDoublePoint firstPointDevice = presentationState.ConvertMarkToDevicePoint(
                    new ImGearDoublePoint(markLine.StartPoint.X, markLine.StartPoint.Y));
            ImGearDoublePoint secondPointDevice = presentationState.ConvertMarkToDevicePoint(
                    new ImGearDoublePoint(markLine.EndPoint.X, markLine.EndPoint.Y));

            double firstPtX = firstPointDevice.X;
            double firstPtY = firstPointDevice.Y;
            double secondPtX = secondPointDevice.X;
            double secondPtY = secondPointDevice.Y;

            // After this, firstPtX is the smaller x. In the general case below, k then runs from 1
            // at the left end to 0 at the right end.
            if (firstPtX > secondPtX)
            {
                Swap<double>(ref firstPtX, ref secondPtX);
                Swap<double>(ref firstPtY, ref secondPtY);
            }

            double ptX = devicePoint.X;
            double ptY = devicePoint.Y;

            // For a near-horizontal line, a hit needs the pointer within tolerance of the first
            // end's y and inside the x span.
            if (Math.Abs(firstPtY - secondPtY) < tolerance)
            {
                if (Math.Abs(ptY - firstPtY) < tolerance &&
                    ptX >= Math.Min(firstPtX, secondPtX) && ptX <= Math.Max(firstPtX, secondPtX))
                {
                    return ImGearARTMarkHitTest.Mark;
                }
                else
                {
                    return ImGearARTMarkHitTest.None;
                }
            }

            // Near-vertical lines are handled here, before the general case. This also keeps the
            // division below away from a zero or tiny x difference.
            if (Math.Abs(firstPtX - secondPtX) < tolerance)
            {
                if (Math.Abs(ptX - firstPtX) < tolerance &&
                    ptY >= Math.Min(firstPtY, secondPtY) && ptY <= Math.Max(firstPtY, secondPtY))
                {
                    return ImGearARTMarkHitTest.Mark;
                }
                else
                {
                    return ImGearARTMarkHitTest.None;
                }
            }

            // k is the pointer's position along x between the ends, and ptXproject is the line's y
            // at that x, so distance is measured vertically rather than perpendicular to the line.
            // For ends (0,0) and (10,10) and a pointer at (4,5): k = 0.6, line y = 4, and |5 - 4|
            // = 1 < 3, so the result is Mark.
            double k = (secondPtX - ptX) / (secondPtX - firstPtX);
            double ptXproject = k * firstPtY + (1 - k) * secondPtY;

            if (k >= 0 && k <= 1 && Math.Abs(ptY - ptXproject) < tolerance)
            {
                return ImGearARTMarkHitTest.Mark;
            }
            else
            {
                return ImGearARTMarkHitTest.None;
            }
        }

        /// <summary>
        /// Exchanges two values in place; HitTest uses it to reorder both coordinates of the ends
        /// together.
        /// </summary>
        private static void Swap<T>(ref T first, ref T second)
        {
            T temp = first;
            first = second;
            second = temp;
        }

        private static void DrawPoints(IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, WFB markLine)
        {
            // Dot diameter in pixels. Integer r / 2 is 4, so each dot is centered on its point.
            int r = 8;
            foreach (ImGearPoint p in points)
            {
                Ellipse el = new Ellipse();
                Canvas.SetLeft(el, p.X - r / 2);
                Canvas.SetTop(el, p.Y - r / 2);
                el.Width = r;
                el.Height = r;
                // The mark's RGB is used at full opacity, and each dot gets its own brush.
                el.Fill = new SolidColorBrush(Color.FromArgb(255, markLine.Color.Red, markLine.Color.Green, markLine.Color.Blue));
                presentationState.Canvas.Children.Add(el);
            }
        }

        private void DrawLine(ImGearPoint[] points, ImGearARTPresentationState presentationState, WFB markLine)
        {
            // Only a two-point array produces a line; any other length draws nothing.
            if (points.Length == 2)
            {
                Line l = new Line();
                // With WPF hit testing turned off, the line shape does not receive mouse hits.
                l.IsHitTestVisible = false;
                l.X1 = points[0].X;
                l.Y1 = points[0].Y;
                l.X2 = points[1].X;
                l.Y2 = points[1].Y;
                l.Stroke = new SolidColorBrush(Color.FromArgb(255, markLine.Color.Red, markLine.Color.Green, markLine.Color.Blue));
                presentationState.Canvas.Children.Add(l);
            }
        }
    }
}

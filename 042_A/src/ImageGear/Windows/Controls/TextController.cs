/*
 * Controller for text marks. The text box is resized through the shared rectangle logic, and an
 * optional callout tip can be dragged separately. ManageCursor first lets the base class pick a
 * bounds handle with PointId -1, then sets PointId 0 when the mouse is on the callout tip. Resize
 * uses that id either to resize the box or to move the tip. Box edits go through UpdateBounds,
 * which writes X, Y, Width and Height and then turns any negative size back into a positive one.
 */
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.Core;
using A;

namespace ImageGear.Windows.Controls
{
    internal class TextController : ImGearAnnotatorRectangleController
    {
        public TextController()
            : base()
        {
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
        {
            ImGearARTText ellipse = mark as ImGearARTText;

            ellipse.X = rect.Left;
            ellipse.Y = rect.Top;
            ellipse.Width = rect.Width;
            ellipse.Height = rect.Height;
            // ReverseMark re-reads the bounds just written, so a negative width or height produced
            // above is corrected before UpdateBounds returns.
            ReverseMark(ellipse);
        }

        /// <summary>
        /// Swaps Left and Right when Width is negative, and Top and Bottom when Height is negative,
        /// then writes the ordered box back. For example, Left 50 and Right 20 become Left 20 and
        /// Right 50.
        /// </summary>
        private void ReverseMark(ImGearARTMark mark)
        {
            ImGearRectangle bounds = mark.Bounds;
            if (bounds.Width < 0)
            {
                int tmpVal = bounds.Right;
                bounds.Right = bounds.Left;
                bounds.Left = tmpVal;
            }

            if (bounds.Height < 0)
            {
                int tmpVal = bounds.Top;
                bounds.Top = bounds.Bottom;
                bounds.Bottom = tmpVal;
            }

            ImGearARTText ellipse = (ImGearARTText)mark;
            ellipse.X = bounds.Left;
            ellipse.Y = bounds.Top;
            ellipse.Width = bounds.Width;
            ellipse.Height = bounds.Height;
        }

        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            ImGearARTText ellipse = mark as ImGearARTText;

            // -1 comes from the base ManageCursor and means a bounds handle; any other id means
            // the callout tip.
            if (markControllerData.PointId == -1)
            {
                ImGearRectangle rect = mark.Bounds;
                ImGearRectangle imGearRectangle = ResizeRectangle(point, rect, markControllerData);
                UpdateBounds(mark, imGearRectangle);
            }
            else
            {
                // The callout tip is stored relative to the mark's X and Y, so the cursor point is
                // converted to an offset. For example, a mark at (100,50) and a cursor at (180,90)
                // give an offset of (80,40).
                if (ellipse.Callout != null)
                {
                    ellipse.Callout.X = point.X - ellipse.X;
                    ellipse.Callout.Y = point.Y - ellipse.Y;
                }
            }
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override void ManageCursor(ImGearARTMark mark, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // The base handle test runs first, so the callout check below can override the PointId
            // it leaves.
            base.ManageCursor(mark, mousePoint, markControllerData);

            ImGearARTText ellipse = mark as ImGearARTText;

            if (ellipse.Callout != null)
            {
                // The tip's position on the page is the mark origin plus the callout offset.
                if (UpdateCursor(new ImGearPoint(ellipse.X + ellipse.Callout.X, ellipse.Y + ellipse.Callout.Y), mousePoint, markControllerData))
                {
                    markControllerData.PointId = 0;
                }
            }
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return F.PG();
        }

        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            // The box spans the first two unique points inclusively, hence the +1. Points at X 10
            // and 19 give Width 10.
            ImGearPoint[] ptPoints = GetUniqPoints(points);

            ((ImGearARTText)mark).X = System.Math.Min(ptPoints[0].X, ptPoints[1].X);
            ((ImGearARTText)mark).Y = System.Math.Min(ptPoints[0].Y, ptPoints[1].Y);
            ((ImGearARTText)mark).Width = System.Math.Abs(ptPoints[1].X - ptPoints[0].X) + 1;
            ((ImGearARTText)mark).Height = System.Math.Abs(ptPoints[1].Y - ptPoints[0].Y) + 1;

            return mark;
        }
    }
}

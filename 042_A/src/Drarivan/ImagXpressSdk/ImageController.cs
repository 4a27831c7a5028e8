/*
 * Controller for image marks: it starts each mark from the annotator and sizes it from the two
 * points of a drag. When the bounds are updated, it copies the rectangle's position and size and
 * then makes a negative width or height positive.
 */
using System;
using System.Collections.Generic;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace A
{
    //Class for the Annotator Image.
    internal class ImageController : ImGearAnnotatorRectangleController
    {
        public ImageController()
        {
        }

        public override void UpdateBounds(ImGearARTMark mark, IImGearRectangle rect)
        {
            ImGearARTImage oImage = mark as ImGearARTImage;
            oImage.X = rect.Left;
            oImage.Y = rect.Top;
            oImage.Width = rect.Width;
            oImage.Height = rect.Height;
            // Normalize reads the bounds back from the mark, so it works on the values that were
            // just set.
            Normalize(oImage);
        }

        // Makes sure the image has a positive width and height.
        private void Normalize(ImGearARTMark mark)
        {
            ImGearRectangle bounds = mark.Bounds;
            // Swapping the edges turns, for example, Left 50 and Right 20 into Left 20 and Right
            // 50.
            if (bounds.Width < 0)
            {
                int right = bounds.Right;
                bounds.Right = bounds.Left;
                bounds.Left = right;
            }
            if (bounds.Height < 0)
            {
                int top = bounds.Top;
                bounds.Top = bounds.Bottom;
                bounds.Bottom = top;
            }

            ImGearARTImage oImage = (ImGearARTImage)mark;
            oImage.X = bounds.Left;
            oImage.Y = bounds.Top;
            oImage.Width = bounds.Width;
            oImage.Height = bounds.Height;
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE(this.Annotator);
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return this.Annotator.ZG();
        }

        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            ImGearPoint[] tPoints = ImGearAnnotatorMarkController.CopyPoints(points);
            ImGearARTImage oImage = (ImGearARTImage)mark;

            // Dragging from (40,30) to (10,50) gives X 10, Y 30, Width 31 and Height 21. The +1
            // counts both end pixels, so a click without movement gives a 1 by 1 image. At least
            // two points are needed.
            oImage.X = Math.Min(tPoints[0].X, tPoints[1].X);
            oImage.Y = Math.Min(tPoints[0].Y, tPoints[1].Y);
            oImage.Width = Math.Abs(tPoints[1].X - tPoints[0].X) + 1;
            oImage.Height = Math.Abs(tPoints[1].Y - tPoints[0].Y) + 1;

            return mark;
        }
    }
}

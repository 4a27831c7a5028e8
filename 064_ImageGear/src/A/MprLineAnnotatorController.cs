/*
 * Moves one end of a reference line mark during a resize drag, letting only the axes allowed by
 * the mark's resize mode follow the pointer.
 */
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;
using IGMprLineResizeMode = ImageGear.Dicom.Forms.IGMprLineResizeMode;

namespace A
{
    internal class MprLineAnnotatorController : ImageGear.Windows.Controls.ImGearAnnotatorPolyController
    {
        public MprLineAnnotatorController() { }

        /// <summary>
        /// PointId 0 picks the start point and any other id the end point. An axis not set in
        /// ResizeMode keeps its old value, so with Horizontal only, a start at (10,20) dragged to
        /// (50,80) becomes (50,20). Marks that are not WFB, or whose mode is None, are left as they
        /// are.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point,
          ImGearAnnotatorMarkControllerData markControllerData)
        {
            WFB line = mark as WFB;

            if (line == null || line.ResizeMode == IGMprLineResizeMode.None)
            {
                return;
            }

            int x;
            int y;

            if (markControllerData.PointId == 0)
            {
                x = line.StartPoint.X;
                y = line.StartPoint.Y;
            }
            else
            {
                x = line.EndPoint.X;
                y = line.EndPoint.Y;
            }

            if ((line.ResizeMode & IGMprLineResizeMode.Horizontal) != 0)
            {
                x = point.X;
            }

            if ((line.ResizeMode & IGMprLineResizeMode.Vertical) != 0)
            {
                y = point.Y;
            }

            if (markControllerData.PointId == 0)
            {
                line.StartPoint = new ImGearPoint(x, y);
            }
            else
            {
                line.EndPoint = new ImGearPoint(x, y);
            }
        }
    }
}

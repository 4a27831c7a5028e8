using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;

using ImageGear.ART;
using ImageGear.Core;

namespace ImageGear.Windows.Controls
{
    // Base controller for marks that are defined by a list of points.
    public abstract class ImGearAnnotatorPolyController : ImGearAnnotatorMarkController
    {
        protected ImGearAnnotatorPolyController()
        {
        }

        public override void ManageCursor(ImGearARTMark mark, ImGearDoublePoint mousePoint, ImGearAnnotatorMarkControllerData markControllerData)
        {
            // Starts from the move cursor and no handle, so the result only changes when a handle
            // is hit.
            markControllerData.Cursor = Cursors.SizeAll;
            markControllerData.PointId = -1;

            ReadOnlyCollection<ImGearPoint> selectionPoints = ((ImGearARTSelection)mark).SelectionPoints;
            // The loop does not stop at the first hit; when handles overlap, the one with the
            // highest index wins.
            for (int i = 0; i < selectionPoints.Count; i++)
            {
                if (ImGearAnnotatorMarkController.UpdateCursor(selectionPoints[i], mousePoint, markControllerData))
                {
                    markControllerData.PointId = i;
                }
            }
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            // A poly mark keeps taking points until a double click, and it may only finish
            // once at least two points are given.
            return ImGearAnnotatorMarkController.CopyPoints(points).Length >= 2 && createMarkData.IsDoubleClick;
        }
    }
}

/*
 * Controller for polyline marks: it starts each mark from the annotator, reshapes it while the
 * user draws, moves one point when a handle is dragged, and closes the shape when the last point
 * comes back near the first. DrawInProgressMark compares how many points the mark already has with
 * how many points were drawn, to tell a new click from a moving pointer. CanCreateMark is
 * replaced, so the poly base's rule of at least two points and a double click does not apply here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Windows.Controls;

namespace A
{
    //Class for the Annotator Polyline.
    internal class GIE : ImGearAnnotatorPolyController
    {
        public GIE()
        {
        }

        /// <summary>
        /// The index comes from PointId, which the poly base's ManageCursor sets to the handle
        /// under the mouse or to -1, and it is passed to SetPoint as it stands.
        /// </summary>
        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            (mark as ImGearARTPolyline).SetPoint(markControllerData.PointId, point);
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return this.Annotator.YG();
        }

        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            ImGearPoint[] tPoints = ImGearAnnotatorMarkController.CopyPoints(points);
            ImGearARTPolyline oPolyline = (ImGearARTPolyline)mark;
            ReadOnlyCollection<ImGearPoint> selectionPoints = ((ImGearARTSelection)oPolyline).SelectionPoints;

            // With 3 mark points and 4 drawn points, the fourth point is added. When the counts
            // are equal, the last two mark points follow the last two drawn points, which needs at
            // least two drawn points.
            if (selectionPoints.Count < tPoints.Length)
            {
                // A new point was clicked, add it to the polyline.
                oPolyline.AddPoint(new ImGearPoint(tPoints[tPoints.Length - 1].X, tPoints[tPoints.Length - 1].Y));
            }
            else
            {
                oPolyline.SetPoint(selectionPoints.Count - 2, new ImGearPoint(tPoints[tPoints.Length - 2].X, tPoints[tPoints.Length - 2].Y));
                oPolyline.SetPoint(selectionPoints.Count - 1, new ImGearPoint(tPoints[tPoints.Length - 1].X, tPoints[tPoints.Length - 1].Y));
            }

            // Each call first takes IsClosed from the mark YG() returns, so a closure set on an
            // earlier call is undone once the last point moves away again.
            oPolyline.IsClosed = this.Annotator.YG().IsClosed;

            // Close the polyline when the last point comes near the first one.
            if (this.Annotator.HG())
            {
                // At least four drawn points are needed before the shape can close. For example, a
                // first point at (10,10) and a last point at (13,14) give dx 3, dy 4 and a
                // distance of 5, so the shape closes when JG() returns 5 or more.
                if (tPoints.Length > 3)
                {
                    double dx = tPoints[tPoints.Length - 1].X - tPoints[0].X;
                    double dy = tPoints[tPoints.Length - 1].Y - tPoints[0].Y;
                    if (Math.Sqrt(dx * dx + dy * dy) <= this.Annotator.JG())
                    {
                        oPolyline.IsClosed = true;
                    }
                }
            }

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            // Returns true for any points, so creation is never refused on this path.
            return true;
        }
    }
}

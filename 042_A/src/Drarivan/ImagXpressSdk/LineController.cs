/*
 * Controller for line marks, which turn into a protractor once a third point is drawn. With two
 * points, DrawInProgressMark sets the start and end points. With more, it builds a new protractor,
 * removes all marks from the object FH() returns, adds the protractor there, and returns the mark
 * read back by its id. Resize moves the start or end point according to PointId.
 */
using System.Collections.Generic;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using System.Collections;
using ImageGear.Windows.Controls;

namespace A
{
    //Class for the Annotator Line.
    internal class LineController : ImGearAnnotatorPolyController
    {
        public LineController()
        {
        }

        public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
        {
            ImGearARTLine oLine = (mark as ImGearARTLine);

            // Only PointId 0 and 1 have an effect; any other value, including the -1 that
            // ManageCursor sets when no handle is hit, leaves the line unchanged.
            if (markControllerData.PointId == 0)
            {
                oLine.StartPoint = point;
            }
            if (markControllerData.PointId == 1)
            {
                oLine.EndPoint = point;
            }
        }

        public override IImGearMarkEditorWindow GetPropertiesWindow()
        {
            return new YIE();
        }

        public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
        {
            return this.Annotator.SG();
        }

        public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
        {
            ImGearPoint[] tPoints = ImGearAnnotatorMarkController.CopyPoints(points);

            if (tPoints.Length > 2)
            {
                // While the mark is still a line, the third protractor point is set to the second
                // drawn point and the line's color is kept. On later calls the last drawn point
                // and the protractor's own color are used.
                ImGearARTProtractor oProtractor = mark as ImGearARTProtractor;
                mark = new ImGearARTProtractor(new ImGearPoint(tPoints[0].X, tPoints[0].Y), new ImGearPoint(tPoints[1].X, tPoints[1].Y),
                    oProtractor == null ? new ImGearPoint(tPoints[1].X, tPoints[1].Y) : new ImGearPoint(tPoints[tPoints.Length - 1].X, tPoints[tPoints.Length - 1].Y),
                    oProtractor == null ? (mark as ImGearARTLine).Color : oProtractor.Color);
                // Removing the marks before adding means only the new protractor is left there,
                // and MarkGet returns the mark that is stored under the new id.
                this.Annotator.FH().RemoveMarks();
                int MarkId = this.Annotator.FH().AddMark(mark, ImGearARTCoordinatesType.IMAGE_COORD);
                mark = this.Annotator.FH().MarkGet(MarkId);
            }
            else
            {
                (mark as ImGearARTLine).StartPoint = new ImGearPoint(tPoints[0].X, tPoints[0].Y);
                (mark as ImGearARTLine).EndPoint = new ImGearPoint(tPoints[1].X, tPoints[1].Y);
            }

            return mark;
        }

        public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
        {
            // Returns true for any points, so the poly base's rule of two points and a double
            // click does not apply.
            return true;
        }
    }
}

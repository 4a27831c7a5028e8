/*
 * Builds and edits a three-point protractor mark through the annotator's creation callbacks. While
 * points are collected, the in-progress mark starts as a line whose ends and look come from the
 * protractor F.BH() returns. Once more than two points exist, that line is replaced by a
 * protractor, and later calls move only its end point to the newest point. Resize moves one of the
 * three points by PointId, and creation is allowed only after more than three points.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.ART;

using ImageGear.Windows.Controls;

namespace A
{
  // Defines the custom annotator controller for the protractor mark type
  class ProtractorController : ImGearAnnotatorPolyController
  {
    // Mark types handled by this controller
    private const ImGearARTMarkType LineMarkType = ImGearARTMarkType.LINE;
    private const ImGearARTMarkType ProtractorMarkType = ImGearARTMarkType.PROTRACTOR;
    private const ImGearARTCoordinatesType AddMarkCoordinatesType = ImGearARTCoordinatesType.IMAGE_COORD;

    public ProtractorController()
    {
    }

    public override void Resize(ImGearARTMark mark, ImGearPoint point, ImGearAnnotatorMarkControllerData markControllerData)
    {
      ImGearARTProtractor protractor = mark as ImGearARTProtractor;
      // PointId 0, 1 and 2 select the start, head and end points; any other id leaves the mark as
      // it was.
      if (markControllerData.PointId == 0)
      {
        protractor.StartPoint = point;
      }
      if (markControllerData.PointId == 1)
      {
        protractor.HeadPoint = point;
      }
      if (markControllerData.PointId == 2)
      {
        protractor.EndPoint = point;
      }
    }

    public override IImGearMarkEditorWindow GetPropertiesWindow()
    {
      IImGearMarkEditorWindow window = new YIE();
      return window;
    }

    public override ImGearARTMark CreateInProgressMark(ImGearAnnotatorCreateMarkData createMarkData)
    {
      ImGearARTProtractor prtm = this.F.BH();
      ImGearARTLine mark = new ImGearARTLine(prtm.StartPoint, prtm.HeadPoint, prtm.Color);
      mark.UserData = prtm.UserData;
      mark.Visible = prtm.Visible;
      mark.Opacity = prtm.Opacity;
      mark.Style = prtm.Style;
      mark.Width = prtm.Width;
      return mark;
    }

    public override ImGearARTMark DrawInProgressMark(ImGearARTMark mark, IEnumerable<ImGearPoint> points, ImGearARTPresentationState presentationState, ImGearAnnotatorCreateMarkData createMarkData)
    {
      ImGearPoint[] pointsArray = ImGearAnnotatorMarkController.CopyPoints(points);
      // With exactly two points the line follows them, e.g. (10,10) and (50,10) give a line from
      // (10,10) to (50,10).
      if (pointsArray.Length == 2)
      {
        ((ImGearARTLine)mark).StartPoint = new ImGearPoint(pointsArray[0].X, pointsArray[0].Y);
        ((ImGearARTLine)mark).EndPoint = new ImGearPoint(pointsArray[1].X, pointsArray[1].Y);
      }
      else if(pointsArray.Length > 2 && mark.Type == LineMarkType)
      {
        // The end point is set to the head here, not to the newest point, so the new protractor
        // first appears with a zero-length second arm until the next call moves it.
        ImGearARTProtractor protractor = this.F.BH();
        protractor.StartPoint = new ImGearPoint(pointsArray[0].X, pointsArray[0].Y);
        protractor.HeadPoint = new ImGearPoint(pointsArray[1].X, pointsArray[1].Y);
        protractor.EndPoint = new ImGearPoint(pointsArray[1].X, pointsArray[1].Y);
        protractor.Color = ((ImGearARTLine)mark).Color;
        protractor.UserData = ((ImGearARTLine)mark).UserData;
        protractor.Visible = ((ImGearARTLine)mark).Visible;
        protractor.Opacity = ((ImGearARTLine)mark).Opacity;
        protractor.Style = ((ImGearARTLine)mark).Style;
        protractor.Width = ((ImGearARTLine)mark).Width;
        // Clearing all marks first leaves the protractor as the only mark there, and returning the
        // stored mark by its index lets the next call see type PROTRACTOR and update that mark.
        this.F.FH().RemoveMarks();
        int markIndex = this.F.FH().AddMark(protractor, AddMarkCoordinatesType);
        return this.F.FH().MarkGet(markIndex);
      }
      else if(pointsArray.Length > 2 && mark.Type == ProtractorMarkType)
      {
        ((ImGearARTProtractor)mark).EndPoint = new ImGearPoint(pointsArray[pointsArray.Length - 1].X, pointsArray[pointsArray.Length - 1].Y);
      }

      return mark;
    }

    public override bool CanCreateMark(IEnumerable<ImGearPoint> points, ImGearAnnotatorCreateMarkData createMarkData)
    {
      return ImGearAnnotatorMarkController.CopyPoints(points).Length > 3;
    }
  }
}

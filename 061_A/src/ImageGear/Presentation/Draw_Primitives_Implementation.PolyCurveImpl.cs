/*
 * Renders curve marks as a Bezier path and hit-tests points against the same curve. Both the
 * renderer and the hit tester first drop consecutive repeated selection points with ConvertPoints.
 * The renderer passes the points and the mark's Tension to a poly-curve helper and reads the
 * result as a start point followed by triples of Bezier control points. The hit tester gives each
 * pair of neighbouring points a four-point window and runs a curve-segment distance test in device
 * units.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections;
using System.Windows.Shapes;
using ART = ImageGear.ART;
using Core = ImageGear.Core;

namespace ImageGear.Presentation
{
  internal class ImGearARTPolyCurvePresentationImpl :
      MarkShapeRenderer<ART.ImGearARTCurve, object>
  {
    public ImGearARTPolyCurvePresentationImpl(ART.ImGearARTCurve mark, DisplayDrawARTContext context, DrawGearContext drawContext)
        : base(mark, context, drawContext) { }

    protected override object OnDrawDisplay(IList<UIElement> elements)
    {
        //
        // Converting mark points to ImGearDoublePoint to keep double coordinates as it is
        //
        Core.ImGearDoublePoint[] dpoints = ConvertPoints(((ART.ImGearARTSelection)Mark).SelectionPoints);
        // Fewer than two distinct points draw nothing.
        if (dpoints.Length < 2) return null;

        Routine.TightLoop.ImGearTightLoopCurvesPolyCurveTightLoop pcTightLoop = 
            new Routine.TightLoop.ImGearTightLoopCurvesPolyCurveTightLoop(dpoints);
        pcTightLoop.Tension = Mark.Tension;
        pcTightLoop.IsClosed = false;

        Core.ImGearDoublePoint[] processedpoints = pcTightLoop.GetResult();

        Core.ImGearDoublePoint[] upoints = processedpoints;

        Converter.LogicalToDevice((System.Array)upoints);

        Path path = new Path();
        PathGeometry pathGeometry = new PathGeometry();
        PathFigure figure = new PathFigure();

        // Each triple becomes one BezierSegment that starts where the previous one ended. Example:
        // 7 points give start point 0 and segments built from points 1–3 and 4–6. The array must
        // hold 1 + 3k points, or the last triple would read past its end.
        for (int i = 1; i < upoints.Length; i += 3)
        {
            BezierSegment bs = new BezierSegment();
            bs.Point1 = Routine.TightLoop.PointConverter.ToPoint(upoints[i]);
            bs.Point2 = Routine.TightLoop.PointConverter.ToPoint(upoints[i + 1]);
            bs.Point3 = Routine.TightLoop.PointConverter.ToPoint(upoints[i + 2]);
            figure.Segments.Add(bs);
        }

        figure.IsClosed = false;
        figure.IsFilled = false;
        figure.StartPoint = Routine.TightLoop.PointConverter.ToPoint(upoints[0]);
        pathGeometry.Figures.Add(figure);

        path.Data = pathGeometry;
        // Here opacity goes on the stroke color itself, with no enclosing canvas to apply it.
        path.Stroke = new SolidColorBrush(Routine.TightLoop.ToColor(Mark.Opacity, Mark.Color));
        int deviceWidth = Converter.ToDeviceInt32(Mark.Width);
        // A device width of 1 becomes a 0.5 stroke, the same rule CreateLine applies to lines.
        path.StrokeThickness = deviceWidth == 1 ? 0.5f : deviceWidth;
        SetDashPattern(path.StrokeDashArray, Mark.Style);
        elements.Add(path);

        switch (Mark.CapStyle)
        {
            case ART.ImGearARTCapStyle.Flat:
                path.StrokeStartLineCap = PenLineCap.Flat;
                path.StrokeEndLineCap = PenLineCap.Flat;
                path.StrokeDashCap = PenLineCap.Flat;
                break;
            case ART.ImGearARTCapStyle.Round:
                path.StrokeStartLineCap = PenLineCap.Round;
                path.StrokeEndLineCap = PenLineCap.Round;
                path.StrokeDashCap = PenLineCap.Round;
                break;
        }

        return null;
    }

    #region Original PolyCurve Code
    /// <summary>
    /// Copies points into double points and drops any point equal to its successor, so only the
    /// last point of a run of repeats remains. Example: (1,1),(1,1),(2,3) counts one repeat and
    /// yields (1,1),(2,3). When there are no repeats, every point is copied in order, and an empty
    /// list yields an empty array.
    /// </summary>
    public static Core.ImGearDoublePoint[] ConvertPoints(IList<Core.ImGearPoint> points)
    {
      int count = 0;
      for (int i = 1; i < points.Count; i++)
      {
        if (points[i].X == points[i - 1].X)
        {
          if (points[i].Y == points[i - 1].Y)
          {
            count++;
          }
        }
      }

      Core.ImGearDoublePoint[] ret = null;
      if (count > 0)
      {
        ret = new Core.ImGearDoublePoint[points.Count - count];
        int j = 1;
        int l = 0;
        while (j < points.Count)
        {
          if ((points[j].X != points[j - 1].X) || (points[j].Y != points[j - 1].Y))
          {
            ret[l++] = new Core.ImGearDoublePoint(points[j - 1].X, points[j - 1].Y);
          }

          j++;
        }

        // The final point has no successor to compare with, so it is always appended.
        ret[l++] = new Core.ImGearDoublePoint(points[j - 1].X, points[j - 1].Y);
      }
      else
      {
        ret = new Core.ImGearDoublePoint[points.Count];
        int j = 0;
        while (j < points.Count)
        {
          ret[j] = new Core.ImGearDoublePoint(points[j].X, points[j].Y);
          j++;
        }
      }

      return ret;
    }
    #endregion
  }

  internal class ImGearARTPolyCurveImpl
  {
    private Core.ImGearDoublePoint _point;
    private ART.ImGearARTCurve _mark;
    private DrawARTContext _context;
    private DrawGearContext _drawContext;

    public ImGearARTPolyCurveImpl
    (
        Core.ImGearDoublePoint point, ART.ImGearARTCurve mark,
        DrawARTContext context, DrawGearContext paint
    )
    {
      _point = point;
      _mark = mark;
      _context = context;
      _drawContext = paint;
    }

    /// <summary>
    /// Converts the curve points to device units through the draw context, while the test point is
    /// used as given. Tolerance is half the device width, with a minimum of 2: width 10 gives 5,
    /// and width 2 gives 1, which is raised to 2. Fewer than two points make the loop run zero
    /// times, and the result is Miss.
    /// </summary>
    public ART.ImGearARTMarkHitTest OnHitTest()
    {
      Core.ImGearDoublePoint testPoint = this._point;
      Core.ImGearDoublePoint[] points =
        ImGearARTPolyCurvePresentationImpl.ConvertPoints(((ART.ImGearARTSelection)_mark).SelectionPoints);

      _drawContext.LogicalToDevice((System.Array)points);

      double tolerance = _drawContext.ToDeviceInt32(_mark.Width);
      tolerance /= 2.0;
      if (tolerance < 2.0)
      {
        tolerance = 2.0;
      }

      Routine.TightLoop.PointConverter.Adjust(testPoint);

      for (int i = 0; i < points.Length - 1; i++)
      {
        Core.ImGearDoublePoint[] segment = new Core.ImGearDoublePoint[4];

        // Span i→i+1 uses its neighbours on both sides, and a missing neighbour at either end is
        // filled by repeating the endpoint. Two points give (p0,p0,p1,p1). Four points give
        // (p0,p0,p1,p2), then (p0,p1,p2,p3), then (p1,p2,p3,p3).
        if (i == points.Length - 2)
        {
          segment[0] = points[i == 0 ? 0 : i - 1];
          segment[1] = points[i];
          segment[2] = points[i + 1];
          segment[3] = points[i + 1];
        }
        else if (i == 0)
        {
          segment[0] = points[0];
          segment[1] = points[0];
          segment[2] = points[1];
          segment[3] = points[2];
        }
        else
        {
          segment[0] = points[i - 1];
          segment[1] = points[i];
          segment[2] = points[i + 1];
          segment[3] = points[i + 2];
        }

        Routine.TightLoop.ImGearTightLoopCurvesClusteringCurveSegmentTightLoop tightLoop =
          new Routine.TightLoop.ImGearTightLoopCurvesClusteringCurveSegmentTightLoop(segment, testPoint, _mark.Tension, tolerance);

        // The first span within tolerance returns Hit; later spans are not tested.
        if (tightLoop.IsInCurveRange())
        {
          return ART.ImGearARTMarkHitTest.Hit;
        }
      }

      return ART.ImGearARTMarkHitTest.Miss;
    }
  }
}

/*
 * Builds the geometry for the decorations drawn at either end of a two-point line: arrowheads,
 * circles, squares and diamonds. The maker keeps the start and end points in a two-element array.
 * CreateHead treats the chosen end as the tip and the opposite end as the tail, and passes both to
 * BuildHead. It then stores the returned LineHead in Heads at that end's index. Because the tip is
 * passed by ref, BuildHead can move it, so Start or End may change after a head is created. Each
 * LineHead carries a style, a size, an angle and either integer or double points.
 */
using System;
using ImageGear.Core;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Windows;
using ImageGear.ART;

namespace A {
  // Linehead maker.
  internal class LineHeadMaker {
    /// <summary>
    /// Slot 0 belongs to the start and slot 1 to the end, matching the LineEnd values. A slot stays
    /// null until CreateHead runs for that end, and a later call for the same end replaces it.
    /// </summary>
    private LineHead[] heads = new LineHead[2];
    /// <summary>
    /// Holds the start and end points. BuildHead can overwrite either one through a ref, so after
    /// heads are made these may differ from the constructor arguments.
    /// </summary>
    private ImGearPoint[] points = new ImGearPoint[2];

    public LineHeadMaker(ImGearPoint start, ImGearPoint end) {
      this.Start = start;
      this.End = end;
    }

    #region LineHead class

    // Line head class.
    public class LineHead {
      public enum LineHeadStyle {
        Filled,
        Open,
        Closed,
        FilledSquare
      }

      /// <summary>
      /// Sets the integer point array and clears the double one, while the other constructor does
      /// the opposite. Readers therefore check which of Points and DoublePoints is non-null.
      /// </summary>
      public LineHead(LineHeadStyle style, ImGearPoint[] points, int size, int angle) {
        this.Style = style;
        this.points = points;
        this.doublePoints = null;
        this.size = size;
        this.angle = angle;
      }
      public LineHead(LineHeadStyle style, ImGearDoublePoint[] points, int size, int angle) {
        this.Style = style;
        this.points = null;
        this.doublePoints = points;
        this.size = size;
        this.angle = angle;
      }

      LineHeadStyle style;
      ImGearPoint[] points;
      ImGearDoublePoint[] doublePoints;
      int size;
      int angle;
      /// <summary>
      /// Set to true only for diamond heads built by BuildHead; every other head leaves it false.
      /// </summary>
      bool isRhombus;

      public LineHeadStyle Style {
        get {
          return style;
        }
        private set {
          style = value;
        }
      }
      public ImGearPoint[] Points {
        get {
          return points;
        }
        private set {
          points = value;
        }
      }
      public ImGearDoublePoint[] DoublePoints {
        get {
          return doublePoints;
        }
        private set {
          doublePoints = value;
        }
      }
      public int Size {
        get {
          return size;
        }
        private set {
          size = value;
        }
      }
      public int Angle {
        get {
          return angle;
        }
        private set {
          angle = value;
        }
      }
      public bool IsRhombus {
        get {
          return isRhombus;
        }
        set {
          isRhombus = value;
        }
      }
    }

    #endregion

    public LineHead[] Heads {
      get {
        return heads;
      }
    }
    public ImGearPoint Start {
      get {
        return points[0];
      }
      private set {
        points[0] = value;
      }
    }
    public ImGearPoint End {
      get {
        return points[1];
      }
      private set {
        points[1] = value;
      }
    }

    // To identify the ends of the line.
    public enum LineEnd {
      Start,
      End
    }

    public LineHead CreateHead(LineEnd end, int angle, int size, ImGearARTLineHeadType type) {
      // The LineEnd value doubles as the index into both arrays.
      int index = (int)end;
      // Flips 0 and 1: ~0 & 1 gives 1 and ~1 & 1 gives 0, so the tail is always the opposite end.
      int other = ~index & 1;

      // Passing the array element by ref lets BuildHead move this end of the line to where the
      // head geometry needs it.
      LineHead head = BuildHead(ref this.points[index], this.points[other], angle, size, type);

      this.heads[index] = head;

      return head;
    }

    // Returns the line head instance.
    private static LineHead BuildHead(ref ImGearPoint tip, ImGearPoint tail, int angle, int size, ImGearARTLineHeadType type) {
      // A head type not matched by the switch keeps this style and null points.
      LineHead.LineHeadStyle style = LineHead.LineHeadStyle.Open;
      ImGearPoint[] headPoints = null;
      // The tip comes first and the tail second; the perpendicular-segment helper receives the
      // line in this direction.
      ImGearPoint[] line = new ImGearPoint[2];
      line[0] = tip;
      line[1] = tail;
      switch (type) {
      case ImGearARTLineHeadType.SOLID:
        // Degrees become radians (30 becomes about 0.524). The positive and negative angles place
        // the two barbs mirrored about the line, and only the first point of each returned segment
        // is used.
        ImGearPoint[] arrowLeft = GeometryHelper.GetPerpendicularSegment(line, angle * Math.PI / 180, 0, size);
        ImGearPoint[] arrowRight = GeometryHelper.GetPerpendicularSegment(line, -angle * Math.PI / 180, 0, size);
        // The points run barb, apex, barb, so the filled polygon closes through the tip.
        headPoints = new ImGearPoint[ 3 ];
        headPoints[0] = arrowLeft[0];
        headPoints[1] = tip;
        headPoints[2] = arrowRight[0];
        style = LineHead.LineHeadStyle.Filled;
        break;
      case ImGearARTLineHeadType.POINTER:
        ImGearPoint[] openLeft = GeometryHelper.GetPerpendicularSegment(line, angle * Math.PI / 180, 0, size);
        ImGearPoint[] openRight = GeometryHelper.GetPerpendicularSegment(line, -angle * Math.PI / 180, 0, size);
        headPoints = new ImGearPoint[ 3 ];
        ImGearPoint[] openBase = GeometryHelper.GetPerpendicularSegment(line, 0, 0, size);
        headPoints[0] = openLeft[0];
        headPoints[1] = tip;
        headPoints[2] = openRight[0];
        // The line runs all the way to the open arrow's tip, so the unfilled head leaves no gap
        // between the line end and the apex.
        tip = headPoints[1];
        style = LineHead.LineHeadStyle.Open;
        break;
      case ImGearARTLineHeadType.OPEN:
        ImGearPoint[] doubleLeft = GeometryHelper.GetPerpendicularSegment(line, angle * Math.PI / 180, 0, size);
        ImGearPoint[] doubleRight = GeometryHelper.GetPerpendicularSegment(line, -angle * Math.PI / 180, 0, size);
        ImGearPoint[] doubleBase = GeometryHelper.GetPerpendicularSegment(line, 0, 0, size);

        // Unlike the other arrows, this one lists both barbs before the apex.
        headPoints = new ImGearPoint[ 3 ];
        headPoints[0] = doubleLeft[0];
        headPoints[1] = doubleRight[0];
        headPoints[2] = tip;
        // Below 90 degrees the line end moves to the base point so the line stops at the head. At
        // 90 degrees or more the tip stays where it was.
        if (angle < 90) {
          tip = doubleBase[0];
        }
        style = LineHead.LineHeadStyle.Closed;
        break;
      case ImGearARTLineHeadType.POINTER_SOLID:
        ImGearPoint[] doubleOpenLeft = GeometryHelper.GetPerpendicularSegment(line, angle * Math.PI / 180, 0, size);
        ImGearPoint[] doubleOpenRight = GeometryHelper.GetPerpendicularSegment(line, -angle * Math.PI / 180, 0, size);
        // The notch sits at half the size, using integer division, so a size of 15 gives 7.
        ImGearPoint[] doubleOpenMiddle = GeometryHelper.GetPerpendicularSegment(line, 0, 0, size / 2);

        // The four points trace barb, notch, barb and apex, and the line end is then moved back to
        // the notch.
        headPoints = new ImGearPoint[ 4 ];
        headPoints[0] = doubleOpenLeft[0];
        headPoints[1] = doubleOpenMiddle[0];
        headPoints[2] = doubleOpenRight[0];
        headPoints[3] = tip;
        tip = doubleOpenMiddle[0];
        style = LineHead.LineHeadStyle.Open;
        break;
      case ImGearARTLineHeadType.CIRCLE:
        // The circle is worked out in double precision so the halving below keeps fractions.
        ImGearDoublePoint[] doubleLine = new ImGearDoublePoint[2];
        doubleLine[0] = new ImGearDoublePoint(tip.X, tip.Y);
        doubleLine[1] = new ImGearDoublePoint(tail.X, tail.Y);
        ImGearDoublePoint[] circleFirst = GeometryHelper.GetPerpendicularSegment(doubleLine, angle * Math.PI / 180, 0, size);
        ImGearDoublePoint[] circleSecond = GeometryHelper.GetPerpendicularSegment(doubleLine, -angle * Math.PI / 180, 0, size);

        // The second point is computed first because both assignments read the original first
        // point. With tip (10,10) and first point (20,10), the second becomes (5,10) and the first
        // (15,10): two points symmetric about the tip.
        circleSecond[0].X = ( 3*tip.X - circleFirst[0].X ) / 2;
        circleSecond[0].Y = ( 3*tip.Y - circleFirst[0].Y ) / 2;
        circleFirst[0].X = ( circleFirst[0].X + tip.X ) / 2;
        circleFirst[0].Y = ( circleFirst[0].Y + tip.Y ) / 2;
        ImGearDoublePoint[] circlePoints = new ImGearDoublePoint[2];
        circlePoints[0] = circleFirst[0];
        circlePoints[1] = circleSecond[0];
        style = LineHead.LineHeadStyle.Filled;

        // Circles return early with double points and store the size in both Size and Angle.
        return new LineHead(style, circlePoints, size, size);
      case ImGearARTLineHeadType.SquareFilled:
        style = LineHead.LineHeadStyle.FilledSquare;
        // Only the tip is stored; the square's extent comes from Size.
        headPoints = new ImGearPoint[1];
        headPoints[0] = tip;
        break;
      case ImGearARTLineHeadType.SQUARE:
        style = LineHead.LineHeadStyle.Closed;

        // The half side uses integer division, so a size of 9 gives 4 and an 8-unit square around
        // the tip.
        int hs = size / 2;
        // The corners go (−,−), (−,+), (+,+), (+,−) relative to the tip, tracing the outline in
        // order.
        headPoints = new ImGearPoint[]{
          new ImGearPoint(tip.X - hs, tip.Y - hs),
          new ImGearPoint(tip.X - hs, tip.Y + hs),
          new ImGearPoint(tip.X + hs, tip.Y + hs),
          new ImGearPoint(tip.X + hs, tip.Y - hs)

        };

        break;
        case ImGearARTLineHeadType.DIAMOND:
          style = LineHead.LineHeadStyle.Closed;

          ImGearDoublePoint P = new ImGearDoublePoint(tip.X, tip.Y);

          // Dividing by √2 makes each rhombus edge exactly size long. For size 10 the
          // half-diagonal is about 7.07, and the edge from (−7.07,0) to (0,7.07) measures 10.
          double hs_rhombus = (double)size / Math.Sqrt(2);

          ImGearDoublePoint[] d_rhombus = new ImGearDoublePoint[]{
            new ImGearDoublePoint(P.X - hs_rhombus, P.Y),
            new ImGearDoublePoint(P.X, P.Y + hs_rhombus ),
            new ImGearDoublePoint(P.X + hs_rhombus, P.Y),
            new ImGearDoublePoint(P.X, P.Y - hs_rhombus)
          };

          // Like the circle, the diamond returns early with double points and is flagged as a
          // rhombus.
          return new LineHead(style, d_rhombus, size, angle) {
            IsRhombus = true
          };

      default:
        break;
      }
      // The arrow, pointer and square cases end here, as do unmatched types, which carry null
      // points.
      return new LineHead(style, headPoints, size, angle);
    }
  }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using ImageGear.ART;
using ImageGear.Core;

namespace A
{

  /// <summary>
  /// ImGearARTDisplayRenderer for ImGearARTRuler mark.
  /// </summary>
  internal class RulerRenderer : MarkShapeRenderer<ImGearARTRuler, object>
  {

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="mark">Mark</param>
    /// <param name="parameters">Parameters</param>
    /// <param name="converter">Converter</param>
    public RulerRenderer(ImGearARTRuler mark, ReferenceLayerContext parameters, G converter)
      : base(mark, parameters, converter)
    {
    }

    /// <summary>
    /// Returns the list of points for the ruler.
    /// </summary>
    /// <param name="mark">The ruler.</param>
    /// <param name="pc">Pan and zoom convertor.</param>
    /// <returns>Point array for the lines.</returns>
    public static ImGearPoint[][] M(ImGearARTRuler mark, G pc)
    {
      // array to hold lines - main line, point 1 marker line, point 2 marker line
      ImGearPoint[][] points = new ImGearPoint[3][];

      // main line, point 1 and point 2 lines
      ImGearPoint startPoint = mark.StartPoint;
      ImGearPoint endPoint = mark.EndPoint;
      int penWidth = mark.Width;
      double startLineLength = pc.L(mark.StartLineLength);
      double endLineLength = pc.L(mark.EndLineLength);

      // main line
      points[0] = new ImGearPoint[2] { startPoint, endPoint };

      // ruler vector and unit (unit vector)
      double[] startVector = new double[2] { startPoint.X, startPoint.Y };
      double[] endVector = new double[2] { endPoint.X, endPoint.Y };
      // The start-to-end direction is turned into a unit vector so the marker half-lengths below
      // come out in the same units as the converted lengths; if both points coincide the result
      // depends on what A does with a zero vector.
      double[] rulerVector = GeometryHelper.VectorMath.Normal(GeometryHelper.VectorMath.Subtract(endVector, startVector));
      double[] rulerVectorNegative = GeometryHelper.VectorMath.Multiply(rulerVector, -1.0);

      // point 1 marker line
      double[] xLineVectorPlus = GeometryHelper.VectorMath.Multiply(rulerVector, startLineLength / 2);
      // The marker is centred on the start point, so each half reaches length/2 along and against
      // the ruler direction; for a length of 10 the ends sit 5 units either side.
      double[] xLineVectorMinus = GeometryHelper.VectorMath.Multiply(rulerVectorNegative, startLineLength / 2);

      points[1] = new ImGearPoint[2] {
        GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(startVector, xLineVectorPlus)),
        GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(startVector, xLineVectorMinus))
      };

      // point 2 marker line
      xLineVectorPlus = GeometryHelper.VectorMath.Multiply(rulerVector, endLineLength / 2);
      // Same construction at the end point, reusing the two vectors with the end line length.
      xLineVectorMinus = GeometryHelper.VectorMath.Multiply(rulerVectorNegative, endLineLength / 2);

      points[2] = new ImGearPoint[2] {
        GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(endVector, xLineVectorPlus)),
        GeometryHelper.VectorMath.ToGearPoint(GeometryHelper.VectorMath.Add(endVector, xLineVectorMinus))
      };

      // Always three lines, in the order main line, start marker, end marker; the renderer and the
      // hit tester both walk this array.
      return points;
    }

    /// <summary>
    /// Returns the ImGearARTText for the given ruler. 
    /// </summary>
    /// <param name="mark">The ruler.</param>
    /// <param name="pc">Pan and zoom convertor.</param>
    /// <param name="parameters">The display parameters.</param>
    /// <returns>ImGearARTText for the given mark.</returns>
    public static ImGearARTText N(ImGearARTRuler mark, G pc, K parameters)
    {
      string text = GetLabelText(mark, parameters);

      ImGearARTText markText = new ImGearARTText(default(ImGearRectangle), text, mark.Color,
        default(ImGearARTTextType), mark.Opacity, null, null, false, 0,
        mark.FontName, mark.FontSize, mark.FontStyleART, null, null);

      // The text is measured before it has a position, so only its size is taken from the measure.
      Size textSize = TextMarkRenderer.TB(markText, pc);

      double width = pc.L(textSize.Width);
      double height = pc.L(textSize.Height);

      IImGearPoint markTopLeftCorner = GetLabelPosition(mark, pc);

      ImGearOrientationModes screenOrientationMode = pc.Q;
      // In these four orientations the screen axes are swapped relative to the image, so the width
      // and height of the label swap as well.
      if (screenOrientationMode == ImGearOrientationModes.LeftBottom ||
        screenOrientationMode == ImGearOrientationModes.LeftTop ||
        screenOrientationMode == ImGearOrientationModes.RightBottom ||
        screenOrientationMode == ImGearOrientationModes.RightTop)
      {
        double temp = height;
        height = width;
        width = temp;
      }

      markText.X = markTopLeftCorner.X;
      markText.Y = markTopLeftCorner.Y;
      // Truncating and adding one keeps the box at least as large as the measured text; 12.3
      // becomes 13.
      markText.Width = (int)width + 1;
      markText.Height = (int)height + 1;
      return markText;
    }

    #region - Override Methods -

    /// <summary>
    /// Create and return the display list.
    /// </summary>
    /// <returns>The marks display list.</returns>
    protected override object E(IList<UIElement> list)
    {
      AddLines(list);

      // if label is visible then create the program elements for line1
      if (Mark.IsLabelVisible)
        AddLabel(list);

      // This renderer builds no object of type T1, so null is always returned.
      return null;
    }

    /// <summary>
    /// Create program elements for the dashes on the line.
    /// </summary>
    private void AddLines(IList<UIElement> list)
    {

      // get points that make up lines and define the dash patterns
      ImGearPoint[][] points = M(Mark, Converter);
      // The pen width is converted once and shared by all three lines.
      int penWidth = Converter.K(Mark.Width);

      Canvas parent = new Canvas
      {
        Tag = typeof(ImGearARTRuler).Name,
        Opacity = ((float)Mark.Opacity / 255)
      };

      // used to create line for each set of dash points
      for (int linecounter = 0; linecounter < points.Length; linecounter++)
      {
        // Points are converted in place before the line is built from them, so this call has to
        // come first.
        Converter.K(points[linecounter]);
        System.Windows.Shapes.Line line = LineShapeHelper.K(points[linecounter][0], points[linecounter][1], penWidth, 255, Mark.Color);

        switch (Mark.CapStyle)
        {
          case ImGearARTCapStyle.Flat:
            line.StrokeStartLineCap = System.Windows.Media.PenLineCap.Flat;
            line.StrokeEndLineCap = System.Windows.Media.PenLineCap.Flat;
            line.StrokeDashCap = System.Windows.Media.PenLineCap.Flat;
            break;
          case ImGearARTCapStyle.Round:
            line.StrokeStartLineCap = System.Windows.Media.PenLineCap.Round;
            line.StrokeEndLineCap = System.Windows.Media.PenLineCap.Round;
            line.StrokeDashCap = System.Windows.Media.PenLineCap.Round;
            break;
          // Any other cap style leaves the line's default caps.
          default:
            break;
        }

        SetDashPattern(line.StrokeDashArray, Mark.Style);

        parent.Children.Add(line);
      }

      list.Add(parent);
    }

    /// <summary>
    /// Create program elements for the ruler label.
    /// </summary>
    private void AddLabel(IList<UIElement> list)
    {
      // create the text mark for the text label
      // get XAML wrapper for it
      ImGearARTText textmark = N(Mark, Converter, Parameters);
      new TextMarkRenderer(textmark, Parameters, Converter).FB(list);
    }

    private static IImGearPoint GetLabelPosition(ImGearARTRuler mark, G pc)
    {
      ImGearPoint point = new ImGearPoint();

      // The label goes next to the larger X and larger Y of the two points, except in the two
      // branches below, where X takes the smaller value.
      point.X = Math.Max(mark.StartPoint.X, mark.EndPoint.X);
      if (mark.StartPoint.X > mark.EndPoint.X)
      {
        if (mark.StartPoint.Y > mark.EndPoint.Y)
        {
          point.Y = Math.Max(mark.StartPoint.Y, mark.EndPoint.Y);
        }
        else
        {
          point.Y = Math.Max(mark.StartPoint.Y, mark.EndPoint.Y);
          point.X = Math.Min(mark.StartPoint.X, mark.EndPoint.X);
        }
      }
      else
      {
        if (mark.StartPoint.Y > mark.EndPoint.Y)
        {
          point.Y = Math.Max(mark.StartPoint.Y, mark.EndPoint.Y);
          if (mark.StartPoint.X < mark.EndPoint.X)
          {
            point.X = Math.Min(mark.StartPoint.X, mark.EndPoint.X);
          }
        }
        else
        {
          point.Y = Math.Max(mark.StartPoint.Y, mark.EndPoint.Y);
        }
      }

      // A fixed 5-unit offset keeps the label clear of the ruler's end.
      point.Y += 5;
      point.X = point.X + 5;

      return point;
    }

    private static string GetLabelText(ImGearARTRuler mark, K parameters)
    {
      //get length in width and height
      double x;
      double y;
      // When all four aspect terms are zero the raw pixel distances are used; if only some are
      // zero, the division below can give infinity or NaN.
      if (mark.AspectNumeratorX == 0 && mark.AspectDenominatorX == 0 && mark.AspectNumeratorY == 0 && mark.AspectDenominatorY == 0)
      {
        x = Math.Abs(mark.StartPoint.X - mark.EndPoint.X);
        y = Math.Abs(mark.StartPoint.Y - mark.EndPoint.Y);
      }
      else
      {
        x = (double)Math.Abs(mark.StartPoint.X - mark.EndPoint.X) * (double)mark.AspectNumeratorX / mark.AspectDenominatorX;
        y = (double)Math.Abs(mark.StartPoint.Y - mark.EndPoint.Y) * (double)mark.AspectNumeratorY / mark.AspectDenominatorY;

        // Adjust by resolution (if any)
        if (null != parameters && default(ImGearARTAspectKind) == parameters.AspectKind && null != parameters.ImageResolution)
        {
          ImGearResolution resolution = ImGearARTRuler.KC(parameters.ImageResolution);

          // Each pixel distance is multiplied by the denominator over the numerator of the
          // resolution, then divided by 39.37, the number of inches in a metre.
          x *= (double)resolution.XDenominator / (double)resolution.XNumerator;
          y *= (double)resolution.YDenominator / (double)resolution.YNumerator;

          x /= 39.37;
          y /= 39.37;
        }
      }

      // get the whole number format of the length
      double wholeLength = Math.Sqrt(x * x + y * y);
      string format = RXD.B(775);
      // One format piece is appended per digit of precision, capped at 10, and none when precision
      // is zero or negative.
      for (int i = Math.Min(mark.Precision, 10); i-- > 0; format += RXD.B(780))
        ;

      string length = wholeLength.ToString(format);

      // return the whole number followed by the units
      string units = mark.Label;
      // The label is cleaned of these pieces before it is shown as the unit after the number.
      units = units.Replace(RXD.B(783), "");
      units = units.Replace(RXD.B(788), RXD.B(793));
      string str = string.Format(RXD.B(796), length, units);
      return str;
    }

    #endregion

  }

}

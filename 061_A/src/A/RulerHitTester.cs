using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
  /// <summary>
  /// ImGearRulerHitTester class is a helper class that is used to perform hit-test 
  /// on vector annotation ruler mark.
  /// </summary>
  internal class RulerHitTester
  {
    private ImGearDoublePoint m_point;
    private ImGearARTRuler m_mark;
    private K m_parameters;
    private G m_pc;

    /// <summary>
    /// Construct a mark hit tester.
    /// </summary>
    /// <param name="point">The point in screen's coordinates to hit-test the ruler mark.</param>
    /// <param name="mark">ImGearARTRuler mark.</param>
    /// <param name="parameters">The display parameters.</param>
    /// <param name="pc">ImGearARTLayerPointConverter.</param>
    public RulerHitTester(ImGearDoublePoint point, ImGearARTRuler mark, K parameters, G pc)
    {
      m_point = point;
      m_mark = mark;
      m_parameters = parameters;
      m_pc = pc;
    }

    /// <summary>
    /// Hit test the ImGearARTRuler mark object.
    /// </summary>
    /// <returns>ImGearARTMarkHitTest.</returns>
    public ImGearARTMarkHitTest E()
    {
      // get the point and convert to image coordinates
      Point hitPoint = GeometryHelper.VectorMath.ToPoint(m_pc.L(m_point));


      // Hit test the ruler lines
      ImGearPoint[][] points = RulerRenderer.M(m_mark, m_pc);

      // Each of the three ruler lines is tested using the mark's width, and the first hit returns
      // at once.
      for (int linecounter = 0; linecounter < points.Length; linecounter++)
      {
        // get line and use hit tester
        GeometryHelper.SegmentHitTester args = new GeometryHelper.SegmentHitTester(hitPoint, new Point[] {
          GeometryHelper.VectorMath.ToPoint(points[linecounter][0]), 
          GeometryHelper.VectorMath.ToPoint(points[linecounter][1]) }, m_mark.Width);

        if (args.Contains())
          return ImGearARTMarkHitTest.Mark;
      }

      // Hit test text mark, when it is drawn
      ImGearARTText mark = RulerRenderer.N(m_mark, m_pc, m_parameters);
      // The four corners are listed in order around the rectangle, starting top-left.
      GeometryHelper.PolygonHitTester argstext = new GeometryHelper.PolygonHitTester(hitPoint, new Point[] {
        new Point(mark.X, mark.Y),
        new Point(mark.X + mark.Width, mark.Y),
        new Point(mark.X + mark.Width, mark.Y + mark.Height),
        new Point(mark.X,mark.Y + mark.Height) });

      if (m_mark.IsLabelVisible && argstext.Contains())
        return ImGearARTMarkHitTest.Mark;

      return ImGearARTMarkHitTest.OUTSIDE;
    }
  }
}

/*
 * Holds an MBB together with its ImGearRectangle bounds and ImGearOrientationModes value. The
 * constructor stores all three without checks, and the read-only properties return them as stored,
 * with no setters.
 */
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
  internal class MarkPlacement
  {
    MBB m_mark;
    ImageGear.Core.ImGearRectangle m_bounds;
    ImageGear.Core.ImGearOrientationModes m_orientation;

    public MarkPlacement(MBB mark, ImageGear.Core.ImGearRectangle bounds, ImageGear.Core.ImGearOrientationModes orientation)
    {
      this.m_mark = mark;
      this.m_bounds = bounds;
      this.m_orientation = orientation;

    }

    public MBB Mark
    {
      get { return m_mark; }
    }

    public ImGearRectangle Bounds
    {
      get { return m_bounds; }
    }

    public ImGearOrientationModes Orientation
    {
      get { return m_orientation; }
    }
  }
}

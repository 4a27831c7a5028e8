/*
 * Bundles an MBB source with a bounding rectangle and an orientation mode; the constructor stores
 * all three and the properties D, E and F return them.
 */
using ImageGear.Core;

namespace A
{
	internal class DGB
	{
		public DGB(MBB source, ImGearRectangle bounds, ImGearOrientationModes orientation)
		{
			_source = source;
			_bounds = bounds;
			_orientation = orientation;
		} // DGB

		public MBB D
		{
			get
			{
				return _source;
			}
		} // D

		public ImGearRectangle E
		{
			get
			{
				return _bounds;
			}
		} // E

		public ImGearOrientationModes F
		{
			get
			{
				return _orientation;
			}
		} // F

		/// <summary>
		/// Assigned only in the constructor; no member of this class changes them afterward.
		/// </summary>
		private MBB _source;
		private ImGearRectangle _bounds;
		private ImGearOrientationModes _orientation;
	} // DGB
} // A

/*
 * Decides whether a point hits a poly ruler mark by testing it against the same geometry the
 * renderer draws. It walks every segment of the lines from PolyRulerRenderer.GetLines against the
 * mark width, then the rectangle of the label built by PolyRulerRenderer.CreateLabel. The first
 * hit returns Full; otherwise it returns None.
 */
using System.Windows;
using ImageGear.ART;
using ImageGear.Core;

namespace A
{
	internal class PolyRulerHitTester
	{
		public PolyRulerHitTester(ImGearDoublePoint point, ImGearARTPolyRuler mark, K parameters, G converter)
		{
			this.point = point;
			this.mark = mark;
			this.converter = converter;
			this.parameters = parameters;
		}

		/// <summary>
		/// Reports a hit on any ruler segment or tick within the mark width, or inside the label
		/// rectangle when the label is visible.
		/// </summary>
		public ImGearARTMarkHitTest HitTest()
		{
			System.Windows.Point P = GeometryHelper.VectorMath.ToPoint(this.converter.L(this.point));
			ImGearPoint[][] array = PolyRulerRenderer.GetLines(this.mark, this.converter);
			for (int i = 0; i < array.Length; i++)
			{
				// Stopping one short of the end pairs point j with point j + 1, so an entry with
				// fewer than two points yields no segment and cannot hit.
				for (int j = 0; j < array[i].Length - 1; j++)
				{
					System.Windows.Point[] array2 = new System.Windows.Point[]
					{
						GeometryHelper.VectorMath.ToPoint(array[i][j]),
						GeometryHelper.VectorMath.ToPoint(array[i][j + 1])
					};
					GeometryHelper.SegmentHitTester axd = new GeometryHelper.SegmentHitTester(P, array2, this.mark.Width);
					if (axd.Contains())
					{
						return ImGearARTMarkHitTest.Full;
					}
				}
			}
			// The label is tested only when it is drawn.
			ImGearARTText label = PolyRulerRenderer.CreateLabel(this.mark, this.converter, this.parameters);
			// Corners go around the label box, for example X 10, Y 20, Width 30, Height 8 gives
			// (10,20), (40,20), (40,28), (10,28).
			System.Windows.Point[] array3 = new System.Windows.Point[]
			{
				new System.Windows.Point(label.X, (double)label.Y),
				new System.Windows.Point((double)(label.X + label.Width), (double)label.Y),
				new System.Windows.Point((double)(label.X + label.Width), (double)(label.Y + label.Height)),
				new System.Windows.Point(label.X, (double)(label.Y + label.Height))
			};
			// IsLabelVisible is evaluated first, so a hidden label skips the polygon test even
			// though the rectangle was already built.
			if (this.mark.IsLabelVisible && new GeometryHelper.PolygonHitTester(P, array3).Contains())
			{
				return ImGearARTMarkHitTest.Full;
			}
			return ImGearARTMarkHitTest.None;
		}

		private ImGearDoublePoint point;

		private ImGearARTPolyRuler mark;

		private G converter;

		private K parameters;
	}
}

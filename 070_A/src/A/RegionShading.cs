/*
 * Abstract base whose subclasses implement Y and Z over two doubles.
 */
namespace A
{
	internal abstract class RegionShading
	{
		public abstract bool Y(double A, double B);

		public abstract double Z(double A, double B);

		protected RegionShading()
		{
		}
	}
}

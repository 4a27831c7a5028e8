/*
 * Holds double constants for the fixed-point transform classes nested in PBC; it is abstract, so
 * it serves only as a base whose subclasses read these values directly.
 */
namespace A
{
	internal partial class PBC
	{
		/// <summary>
		/// Every member is a protected constant, reachable only from derived classes such as DBC
		/// and EBC.
		/// </summary>
		public abstract class CBC
		{
			protected const double A = 0.9807852804032;

			protected const double B = 0.9238795325113;

			protected const double C = 0.8314696123026;

			protected const double D = 0.7071067811866;

			protected const double E = 0.5555702330196;

			protected const double F = 0.3826834323651;

			protected const double G = 0.1950903220161;

			protected const double H = 3.14159265359;

			protected const double I = 1.414213562373;

			protected const double J = 0.3535533905932975;

			protected const double K = 0.254897789552;

			protected const double L = 0.270598050073;

			protected const double M = 0.3006724434675;

			protected const double N = 0.35355339059325;

			protected const double O = 0.44998811156825;

			protected const double P = 0.65328148243825;

			protected const double Q = 1.28145772387075;
		}
	}
}

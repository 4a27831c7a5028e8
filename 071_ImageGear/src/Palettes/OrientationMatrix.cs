/*
 * Holds a 2×2 integer matrix used to compose orientations.
 */
namespace Palettes
{
	internal struct OrientationMatrix
	{
		public int M11, M12, M21, M22;

		public OrientationMatrix(int m11, int m12, int m21, int m22)
		{
			this.M11 = m11;
			this.M12 = m12;
			this.M21 = m21;
			this.M22 = m22;
		}

		/// <summary>
		/// Standard row-by-column product a×b; swapping the arguments can change the result.
		/// </summary>
		public static OrientationMatrix Multiply(OrientationMatrix a, OrientationMatrix b)
		{
			OrientationMatrix r;

			r.M11 = a.M11 * b.M11 + a.M12 * b.M21;
			r.M12 = a.M11 * b.M12 + a.M12 * b.M22;
			r.M21 = a.M21 * b.M11 + a.M22 * b.M21;
			r.M22 = a.M21 * b.M12 + a.M22 * b.M22;

			return r;
		}
	}
}

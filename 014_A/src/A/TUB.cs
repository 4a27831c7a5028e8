/*
 * Base for the RLE row encoders; W exposes O, which an encoder compares with its last argument to
 * choose between end-of-line and end-of-file codes.
 */
using ImageGear.Core;

namespace A
{
	internal class TUB : WZ
	{
		protected const byte G = 0;
		protected const byte H = 0;
		protected const byte I = 1;

		protected const short J = 0;
		protected const short K = 1;
		protected const short L = 2;

		public int M;
		public byte[] N;
		protected int O;

		public TUB() {}
		public TUB(bool A, int B, int C) 
		{ 
			O = A ? B : 0;
			M = C;
			N = new byte[C];
		}
		public int W
		{
			get { return O; }
		}

		/// <summary>
		/// Copies C bytes from offset B so encoders can repack the copy.
		/// </summary>
		protected byte[] X(byte[] A, int B, int C)
		{
			byte[] D = new byte[C];
            for (int x=0; x<C; x++)
				D[x] = A[B+x];
			return D;
		}

		public override void P(VDB A, byte[] B, int C, int D) {}
	};
}

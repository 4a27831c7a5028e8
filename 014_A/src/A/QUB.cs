/*
 * Shared base for the RLE row decoders: Z keeps the pending code pair and decoder state between DB
 * calls, and LB writes value C D times.
 */
namespace A
{
	internal class QUB : TZ
	{
		protected const byte U		= 0;
		protected const byte V		= 0;
		protected const byte W		= 1;

        protected const byte X      = 2;
		protected const byte Y      = 3;

		protected struct PUB
		{
			public byte[] A;
			public byte B;
		};

		protected PUB Z;

		public QUB() { }
		public override void DB(VDB A, byte[] B, int C, int D)
        {
        }
		protected void LB(byte[] A, ref int B, byte C, int D)
        {
			for (int x=0; x < D; x++)
				A[B++] = C;
		}
	};
}

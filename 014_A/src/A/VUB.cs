/*
 * Encodes one row of 8-bit pixels as RLE8 codes. Runs are a count and a value; literals are 0, the
 * count, then the bytes padded to even length. The row ends with 0,1 when E equals W and with 0,0
 * otherwise.
 */
namespace A
{
	internal class VUB : TUB
	{
		public VUB(int A)
		{
			O = A;
		}
		public override void P(VDB A, byte[] B, int C, int D) { }
		public void Y(VDB A, byte[] B, int C, int D, int E)
		{
			byte[] bi = X(B, C, D);
			int i, j;
			short state = 0;
			byte[] O = new byte[2];
			
			for (i=j=0; i < D; i=j)
			{
				switch(state)
				{
				case 0 :
					if (i < D-3)
					{
						if (bi[i] == bi[i+1])
							state = 1; // run
						else if (bi[i+1] == bi[i+2])
							state = 1; // run
						else
							state = 2; // literal
						break;
					}
					else
						state = 1; // run
					break;
				case 1 :
					// run
					j = i+1;
					for (; j<D && bi[j] == bi[i] && j-i<255; j++ ) {}
					// write out the pair
					O[1] = bi[i];
					O[0] = (byte)(j-i);
					A.IB(O);
					state = 0;
					break;
				case 2 :
					// literal
					j = i+1;
					for (bool more=true; more; )
					{
						// A literal is at least 3 bytes long, because counts 0 to 2 after a zero
						// byte are the end-of-line, end-of-file and delta escapes. It grows toward
						// 255 until two equal bytes begin a run, and positions past the row are
						// written as zero.
						while (j<D && bi[j] != bi[j-1] && j-i<255 || j-i<3)
							j++;

						if (j-i > 253)
						{
							if (j < D-1 && bi[j+1] != bi[j] && j-i == 254)
								j++;
							more = false;
						}
						else if (j == D ||j+1 == D)
							more = false;
						else if (bi[j] != bi[j+1])
							j++;
						else
							more = false;

						if (j == D-1 && j-i < 255)
						{
							j++;
							more = false;
						}
					}

					// write out the pair
					O[0] = 0;
					O[1] = (byte)(j-i);
					A.IB(O);
					for (int x=0; x < j-i+(j-i)%2; x++)
					{
						if (i+x < D)
							A.IB(bi[i+x]);
						else
							A.IB((byte)0);
					}

					state = 0;
					break;
				}	
			}
			O[0] = 0;
			if (E == W)
				O[1] = 1;
			else
				O[1] = 0;
			A.IB(O);
		}
	};
}

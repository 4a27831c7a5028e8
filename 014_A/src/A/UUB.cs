/*
 * Encodes one row of 4-bit pixels, one per input byte, as RLE4 codes. State 0 picks run or
 * literal, state 1 writes a count with an alternating colour pair, and state 2 writes an escaped
 * literal of packed nibbles. The row ends with 0,1 when E equals W and with 0,0 otherwise.
 */
namespace A
{
	internal class UUB : TUB
	{
		public UUB(int A)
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
					// Within the last three pixels a run is always chosen; before that, a repeat
					// two positions apart marks an alternating run.
					if (i < D-3)
					{
						if (bi[i] == bi[i+2])
							state = 1; // run
						else if (bi[i+1] == bi[i+3])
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
					for (; j<D && bi[j] == bi[i+(j-i)%2] && j-i<255; j++ ) {}
					// write out the pair
					if (j > i+1)
						O[1] = (byte)((bi[i]<<4)|bi[i+1]);
					else
						O[1] = (byte)(bi[i]<<4);
					O[0] = (byte)(j-i);
					A.IB(O);
					state = 0;
					break;
				case 2 :
					// literal
					j = i+2;
					for (bool more=true; more; )
					{
						while (j<D && bi[j] != bi[j-2] && j-i<255 || j-i<3)
							j++;

						if (j-i > 252)
						{
							if (j < D-1 && bi[j+1] != bi[j] && j-i == 254)
								j++;
							more = false;
						}
						else if (j == D)
							more = false;
						else if (D <= j+2)
							more = false;
						else if (bi[j] != bi[j+2])
							j++;
						else
							more = false;

						if (j == D-2 && j-i < 254)
						{
							j += 2;
							more = false;
						}
					}

					// write out the pair
					O[0] = 0;
					O[1] = (byte)(j-i);
					A.IB(O);

					// Packs the literal two pixels per byte in place over the copy, then writes it
					// padded to an even byte count: 5 pixels pack into 3 bytes and 4 are written.
					int jj = i;
					for (int x=i; x < j; x++)
					{
						if ((x-i)%2 > 0)
							bi[jj++] |= bi[x];
						else
							bi[jj] = (byte)(bi[x]<<4);
					}

					jj = (j-i+1)/2;
					for (int x=0; x < jj+jj%2; x++)
						A.IB(bi[i+x]);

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

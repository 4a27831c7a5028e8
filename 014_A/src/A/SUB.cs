/*
 * Decodes 4-bit RLE one row per DB call into packed bytes, high nibble first: i counts pixels, j
 * indexes bytes, and D is the width in pixels. State in Z carries delta moves, end of line and end
 * of file across calls, as in the 8-bit decoder. When i is odd, the byte at j is half filled, and
 * each branch finishes its low nibble before going on.
 */
using ImageGear.Core;

namespace A
{
	internal class SUB : QUB
	{
		public SUB()
		{
			Z.A = new byte[2];
			Z.B = QUB.Y;
		}

		public override void DB(VDB A, byte[] B, int C, int D)
		{
			int i=0, j=C;

			switch(Z.B)
			{
			// delta
			case X :
				if (--Z.A[1] == 0)
				{
					// Only null bytes left
					if ((i=Z.A[0]) <= (int) D)
					{
						RAB.O(B, j, (i+1)/2, 0);
						j += i/2;
						Z.B = QUB.Y;
						break;
					}
					else
						ImGearException.ThrowError(ImGearErrorCodes.errDecompressFailed, GFC.B(1672));
				}
				else
				{
					RAB.O(B, j, (((i=D)+1)/2), 0);
				}
				break;
			case W :
				RAB.O(B, j, (((i=D)+1)/2), 0);
				break;
			default :
				Z.B = QUB.Y;
				i = 0;
				break;
			}

			while (Z.B == QUB.Y)
			{
				Z.A = A.LC(2);
				if (Z.A[0] > 0)
				{
					// encoded
					if (i+Z.A[0] <= D)
					{
						// Starting on an odd pixel, the pair's nibbles are swapped so its first
						// colour lands in the low nibble and the alternation continues: pair 0x12
						// at pixel 1 writes 1 there, then bytes of 0x21.
						if (i % 2 != 0)
						{
							Z.A[1] = (byte)((Z.A[1] << 4) | (Z.A[1] >> 4));
							B[j] &= 0xf0;
							B[j++] |= (byte)(Z.A[1] & 0x0F);
							Z.A[0]--;
							i++;
						}
						RAB.O(B, j, (Z.A[0]+1)/2, Z.A[1]);
						j += Z.A[0]/2;
						i += Z.A[0];
					}
					else
						break;
					continue;
				}
				switch(Z.A[1])
				{
				case U: // eoln (end of line)
					if(i%2 > 0)
					{
						B[j++] &= 0xf0; i++;
					}
					RAB.O(B, j, (D-i+1)/2, 0);
					Z.B = QUB.U;
					return;
				case (byte)1: // eofile
					if (i%2 > 0)
					{
						B[j++] &= 0xf0; i++;
					}
					RAB.O(B, j, (D-i+1)/2, 0);
					Z.B = (byte)1;
					return;
				case (byte)2: // delta
					Z.A = A.LC(2);
					if (Z.A[1] == 0)
					{
						// delta with offset
						if (i+Z.A[0] <= D)
						{
							// Zeroes the skipped pixels, finishing a half-filled byte first.
							if (i%2 > 0 && Z.A[0] > 0)
							{
								B[j++] &= 0xf0; i++; Z.A[0]--;
							}
							RAB.O(B, j, (Z.A[0]+1)/2, 0);
							i += Z.A[0];
							j += Z.A[0]/2;
						}
						else
                        {
							ImGearException.ThrowError(ImGearErrorCodes.errDecompressFailed, GFC.B(1672));
                            Z.B = QUB.X;
                        }
					}
					else
					{
						// delta without offset
						if (i%2 > 0)
						{
							B[j++] &= 0xf0; i++;
						}

						RAB.O(B, j, (D-i+1)/2, 0);
						Z.B = QUB.X;
					}
					break;
				default:
					// literal
					if (i+Z.A[1] <= D)
					{
						// k bytes hold the literal's nibbles and are read padded to an even count:
						// 5 pixels give k = 3, and 4 bytes are read.
						int k = (Z.A[1]+1)/2;
						byte[] bo = A.LC(k + k%2);

						// On an odd start, each source byte is split: its high nibble ends the
						// current byte and its low nibble starts the next.
						if (i % 2 > 0)
						{
							B[j] &= 0xf0;
							for (int x=0; x < k; x++)
							{
								B[j++] |= (byte)(bo[x]>>4);
								B[j] = (byte)(bo[x]<<4);
							}
						}
						else
						{
							for (int x=0; x < k; x++)
								B[j+x] = bo[x];
							j += Z.A[1]/2;
						}
						i += Z.A[1];
					}
					else
                    {
						ImGearException.ThrowError(ImGearErrorCodes.errDecompressFailed, GFC.B(1672));
                        Z.B = QUB.X;
                    }
					break;
				}
			}
		}
	};
}

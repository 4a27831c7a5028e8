/*
 * Decodes 8-bit RLE one row per DB call: C is where the row starts in B and D is its width in
 * bytes. State in Z carries runs that overflow a row, pending delta moves, and end of line or end
 * of file over to the next call.
 */
using ImageGear.Core;

namespace A
{
	internal class RUB : QUB
	{
		public RUB()
		{
			Z.A = new byte[2];
			Z.B = QUB.Y;
		}

		public override void DB(VDB A, byte[] B, int C, int D)
		{
			int i=0, j=C;

			switch(Z.B)
			{
			// run
			case QUB.Y:
				if (Z.A[0] > 0)
				{
					if (Z.A[0] <= D)
					{
						LB(B, ref j, Z.A[1], Z.A[0]);
						i = Z.A[0];
					}
					else
					{
						LB(B, ref j, Z.A[1], D);
						i = D;
						Z.A[0] -= (byte) D;
					}
				}
				break;
			// delta
			case X :
				// In the delta state, Z.A holds the horizontal and vertical move, and each call
				// uses up one row. Example: delta (3,2) zeroes the rest of the current row, all of
				// the next row, and 3 bytes of the row after that, where decoding resumes.
				if (--Z.A[1] == 0)
				{
					// Only null bytes left
					if ((i=Z.A[0]) <= (int) D)
					{
						LB(B, ref j, 0, i);
						Z.B = QUB.Y;
						break;
					}
					else
						ImGearException.ThrowError(ImGearErrorCodes.errDecompressFailed, GFC.B(1672));
				}
				else
				{
					LB(B, ref j, 0, (i=D));
				}
				break;
			// After end of file, every remaining row is zero.
			case W :
				LB(B, ref j, 0, (i=D));
				break;
			// After end of line, the next row starts reading codes afresh.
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
						LB(B, ref j, Z.A[1], Z.A[0]);
						i += Z.A[0];
					}
					else
					{
						LB(B, ref j, Z.A[1], D-i);
						Z.A[0] -= (byte) (D-i);
						i = D;
						return;
					}
					continue;
				}
				switch(Z.A[1])
				{
				case 0: // eoln (end of line)
					LB(B, ref j, 0, D-i);
					Z.B = QUB.U;
					return;
				case 1: // eofile
					LB(B, ref j, 0, D-i);
					Z.B = (byte)1;
					return;
				case 2: // delta
					Z.A = A.LC(2);
					if (Z.A[1] == 0)
					{
						// delta with offset
						if (i+Z.A[0] <= D)
						{
							LB(B, ref j, 0, Z.A[0]);
							i += Z.A[0];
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
						LB(B, ref j, 0, D-i);
						Z.B = QUB.X;
					}
					break;
				default:
					// literal
					if (i+Z.A[1] <= D)
					{
						// Literal bytes are word aligned, so an odd count reads one pad byte: a
						// count of 5 reads 6 bytes.
						byte[] bo = A.LC(Z.A[1] + Z.A[1] % 2);
						for (int x=0; x < Z.A[1]; x++)
							B[j++] = bo[x];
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

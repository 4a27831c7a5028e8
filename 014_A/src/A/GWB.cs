/*
 * Decodes bilevel image rows from a byte stream into lists of run-change positions and stores one
 * list per output row in KBB.D. Bits are read most-significant first from the current byte E, with
 * F as the bit position, and every byte read goes through W; each public entry point calls V first
 * to reset that state and then decodes either each row on its own, each row relative to the row
 * before it, raw packed bytes, or a per-row mix. Z and AB decode single runs from TVB tables, T
 * and BB build whole rows, and Y closes each row list. Element 0 of every row list holds its used
 * length.
 */
using System;
using System.IO;
using ImageGear.Core;

namespace A
{
	internal class GWB : VZ
	{
		
		private enum FWB
		{
			A = 10, B = 12, C = 11, D = 6, E = 7, F = 8, G = 9, H = 5, I = 4, J = 3, K = 16, L = 14, M = 15, N = 17
		};

		
		/// <summary>
		/// When set, each byte read by W is mapped through IZ.A before it is decoded.
		/// </summary>
		private bool A;

		
		/// <summary>
		/// When set, each decoded row is passed through X before it is stored, which flips the
		/// color of the row's first run.
		/// </summary>
		private bool B;

		
		private VDB C;

		
		private int D;

		
		private byte E;

		
		private byte F;

		
		/// <summary>
		/// Stream position captured by V; U compares the current position with it.
		/// </summary>
		private long G;

		
		private const short H = -120;

		
		private const short I = -121;

		
		private const short J = 120;

		
		private const short K = 121;

		public GWB(bool A, bool B)
		{
			this.A = A;
			this.B = B;
		}


		/// <summary>
		/// Probes for a marker. Starting from A, it counts each bit up to and including the next 1
		/// bit, and keeps the consumed bits only when the count reaches 12, which needs at least
		/// eleven zeros and then a one when A is 0. Otherwise it restores the saved byte and bit
		/// position, and passes the number of bytes read, negated, to C.OB.
		/// </summary>
		private void Q(int A)
		{
			byte savedBit = F;
			byte savedByte = E;
			var modelcount = 0;
			if(0 == F)
				F = 8;
			for(;;)
			{
				while(F >= 8)
				{
					W();
					modelcount++;
					F = 0;
				}
				A++;
				F++;
				if(0 != (E & (1 << (7 -  (F - 1)))))
					break;
			}
			// F above 7 means the byte is used up; resetting it to 0 makes the next read fetch a
			// new byte.
			if(F > 7)
				F = 0;
			if(A < 12)
			{
				F = savedBit;
				E = savedByte;
				if(modelcount != 0)
					C.OB((long)( - modelcount), RDB.A);
			}
		}



		/// <summary>
		/// Skips bits until it reaches a 1 bit that ends a count of at least 12 bits; a 1 bit that
		/// comes earlier resets the count to zero. A credits bits already seen, so R(12) stops at
		/// the very next 1 bit and R(8) needs at least three zeros before the one (8 + 4 = 12).
		/// </summary>
		private void R(int A)
		{
			if(0 == F)
				F = 8;
			for(;;)
			{
				while(F >= 8)
				{
					W();
					F = 0;
				}
				A++;
				F++;
				if(0 != (E & (1 << (7 -  (F - 1)))))
				{
					if(A >= 12)
						break;
					A = 0;
				}
			}
			if(F > 7)
				F = 0;
		}



		private void S(bool A, bool B)
		{
			if(!A && B)
				R(0);
		}

		/// <summary>
		/// Decodes one row of alternating runs, starting with Z and switching to AB after each run,
		/// and writes the running position, clamped to width B, into A from index 1. C byte-aligns
		/// after the row (F = 0) instead of probing with Q; D marks the first row, where a sentinel
		/// on the first run triggers a resync and retry; E turns any sentinel into an error.
		/// </summary>
		private void T(int[] A, int B, bool C, bool D, bool E)
		{
			int a0 = 0;
            int modelcount;
            bool modelbool = true;
            int model1 = 1;
			do
			{
				if(modelbool)
					modelcount = Z();
				else
					modelcount = AB();
				// On a -121 sentinel at the start of the first row, if the stream has moved since
				// V, the code steps back one byte and resyncs with R(12) before retrying;
				// otherwise the row ends here with an extra terminator.
				if(modelcount == -121)
				{
					if(E)
					{
						ImGearException.ThrowError(ImGearErrorCodes.CORE_INVALID_BITMAP_FORMAT, GFC.B(3355));
						return;
					}
					if(0 == a0 && D && U())
					{
						this.C.OB(-1, RDB.A);
						F = 0;
						R(12);
						modelcount = Z();
					}
					else
					{
						Y(A, model1, B, true);
						if(C)
							F = 0;
						else
							Q(0);
						return;
					}
				}
				else if(modelcount == -120)
				{
					if(E)
					{
						ImGearException.ThrowError(ImGearErrorCodes.CORE_INVALID_BITMAP_FORMAT, GFC.B(3355));
						return;
					}
					if(0 == a0 && D)
					{
						R(8);
						modelcount = Z();
					}
					else if(!C)
					{
						R(8);
						Y(A, model1, B, true);
						return;
					}
					else
					{
						F = 0;
						Y(A, model1, B, true);
						return;
					}
				}
				a0 += modelcount;
				// Clamps to the width; for example, width 100 with a0 at 95 and a run of 10 stores
				// 100.
				if(a0 > B)
					a0 = B;
				A[model1++] = a0;
				modelbool = !modelbool;
			}
			while(a0 < B);
			Y(A, model1, B, false);
			if(E)
				return;
			if(C)
			{
				F = 0;
				return;
			}
			Q(0);
		}

		/// <summary>
		/// Decodes D rows into output rows E onward, each row by runs through T. On a stream or
		/// format error it issues a warning and steps num back by one, so a failure while decoding
		/// row 5 fills rows 4 onward from GDB.M.
		/// </summary>
		public void L(VDB A, int B, ImGearDIB C, int D, int E, bool F, bool G, bool H)
		{
			KBB kBB = (KBB)(object)C;
			int[] A2 = GDB.O(C.Width);
			int[] array = null;
			if(this.B)
				array = GDB.O(C.Width);
			V(A, B);
			S(F, G);
			int num = 0;
			try
			{
				num = 0;
				while(num < D)
				{
					T(A2, C.Width, F, 0 == num, H);
					if(this.B)
					{
						X(A2, array);
						kBB.D[num + E] = GDB.P(array);
					}
					else
					{
						kBB.D[num + E] = GDB.P(A2);
					}
					num++;
				}
			}
			catch(EndOfStreamException)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ImGearErrorCodes.CORE_BITMAP_DATA_CORRUPT, GFC.B(3398));
			}
			catch(ImGearException ex)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ex.ErrorCode, ex.Message);
			}
			while(num < D)
			{
				kBB.D[num + E] = GDB.M(C.Width);
				num++;
			}
		}


		private bool U()
		{
			return C.GB > G;
		}

		private void V(VDB A, int B)
		{
			C = A;
			D = B;
			G = A.GB;
			E = 0;
			F = 0;
		}

		private void W()
		{
			if(A)
				E = IZ.A[C.LB()];
			else
				E = C.LB();
		}

		/// <summary>
		/// Decodes every row relative to the previous one through BB. The reference row A3 is
		/// seeded with the width at indexes 1 to 3, so the first row is coded against a row with no
		/// changes before the width.
		/// </summary>
		public void M(VDB A, int B, ImGearDIB C, int D, int E)
		{
			KBB kBB = (KBB)(object)C;
			int[] A2 = GDB.O(C.Width);
			int[] A3 = GDB.O(C.Width);
			int[] array = null;
			if(this.B)
				array = GDB.O(C.Width);
			A3[0] = 8;
			A3[1] = C.Width;
			A3[2] = C.Width;
			A3[3] = C.Width;
			V(A, B);
			int num = 0;
			try
			{
				num = 0;
				while(num < D)
				{
					bool flag = false;
					BB(A2, A3, C.Width, ref flag);
					// The row just decoded becomes the reference row for the next one.
					Array.Copy(A2, 0, A3, 0, A2[0]);
					if(this.B)
					{
						X(A2, array);
						kBB.D[num + E] = GDB.P(array);
					}
					else
					{
						kBB.D[num + E] = GDB.P(A2);
					}
					num++;
				}
			}
			catch(EndOfStreamException)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ImGearErrorCodes.CORE_BITMAP_DATA_CORRUPT, GFC.B(3398));
			}
			catch(ImGearException ex)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ex.ErrorCode, ex.Message);
			}
			while(num < D)
			{
				kBB.D[num + E] = GDB.M(C.Width);
				num++;
			}
		}

		/// <summary>
		/// Reads each row as raw packed bits, ceil(width / 8) bytes per row, inverts each byte with
		/// XOR 255 and converts the result with GDB.R. The buffer is rounded up to a multiple of 32
		/// bits; for example, width 100 reads 13 bytes into a 16-byte buffer.
		/// </summary>
		public void N(VDB A, int B, ImGearDIB C, int D, int E)
		{
			KBB kBB = (KBB)(object)C;
			int[] A2 = GDB.O(C.Width);
			V(A, B);
			int num;
			byte[] array = new byte[(C.Width + 31L & -32L) / 8L];
			if(0 == (C.Width % 8))
				num = C.Width / 8;
			else
				num = C.Width / 8 + 1;
			if(num > 0)
			{
                for(var i = 0; i < D; i++)
				{
                    for(var j = 0; j < num; j++)
                    {
                        W();
                        array[j] = (byte)(255 ^ this.E);
                    }
					GDB.R(array, 0, A2, C.Width);
					kBB.D[i + E] = GDB.P(A2);
				}
			}
		}

		/// <summary>
		/// After R(0), skips one bit without testing it, decodes row 0 by runs through T and skips
		/// one more bit. Every later row is then decoded through BB against the row before it.
		/// </summary>
		public void O(VDB A, int B, ImGearDIB C, int D, int E)
		{
			KBB kBB = (KBB)(object)C;
			int[] A2 = GDB.O(C.Width);
			int[] A3 = GDB.O(C.Width);
			V(A, B);
			S(false, true);
			if(0 == F)
				W();
			F++;
			if(F == 8)
				F = 0;
			A2[0] = 8;
			A2[1] = C.Width;
			A2[2] = C.Width;
			A2[3] = C.Width;
			T(A2, C.Width, false, false, false);
			Array.Copy(A2, 0, A3, 0, A2[0]);
			kBB.D[E] = GDB.P(A2);
			if(F == 0)
				W();
			F++;
			if(F == 8)
				F = 0;
			int num = 0;
			try
			{
				num = 1;
				while(num < D)
				{
					bool flag = false;
					BB(A2, A3, C.Width, ref flag);
					Array.Copy(A2, 0, A3, 0, A2[0]);
					kBB.D[num + E] = GDB.P(A2);
					num++;
				}
			}
			catch(EndOfStreamException)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ImGearErrorCodes.CORE_BITMAP_DATA_CORRUPT, GFC.B(3398));
			}
			catch(ImGearException ex)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ex.ErrorCode, ex.Message);
			}
			while(num < D)
			{
				kBB.D[num + E] = GDB.M(C.Width);
				num++;
			}
		}

		/// <summary>
		/// Drops a leading zero-length run when A[1] is 0 and otherwise inserts one at index 1,
		/// adjusting the count by one; for example, [4,0,5,9] becomes [3,5,9].
		/// </summary>
		public static void X(int[] A, int[] B)
		{
			if(A[1] == 0)
			{
				B[0] = A[0] - 1;
                for(var i = 1; i < B[0]; i++)
					B[i] = A[i + 1];
			}
			else
			{
				B[0] = A[0] + 1;
				B[1] = 0;
                for(var i = 2; i < B[0]; i++)
					B[i] = A[i - 1];
			}
		}

		/// <summary>
		/// Closes a row by storing width C at B and B+1, and also at B+2 when D is set, then
		/// records the count in A[0]. Scans of a reference row then stop at the width, and
		/// lookahead reads past the last change land on the width.
		/// </summary>
		private void Y(int[] A, int B, int C, bool D)
		{
			A[B++] = C;
			A[B++] = C;
			if(D)
			{
				A[B++] = C;
			}
			A[0] = B;
		}

		/// <summary>
		/// Decodes one run of the first color using TVB.D for transitions, TVB.E for the next bit
		/// position and TVB.J for lengths; AB does the same with TVB.B, TVB.C and TVB.K for the
		/// other color.
		/// </summary>
		private int Z()
		{
			var a0 = 0;
			short num;
			for(;;)
			{
				if(0 == F)
					W();
				num = TVB.D[F, E];
				// A negative entry means the code continues into the next byte, and decoding
				// resumes from table row -num.
				while(num < 0)
				{
					W();
					num = TVB.D[-num, E];
				}
				if(num < 120)
				{
					F = TVB.E[num, F];
					// Values under 64 end the run. Values from 64 to 119 add TVB.J[num,2] and
					// continue, so a run coded in several parts is summed.
					if(num < 64)
						return a0 + num;
					a0 += TVB.J[num, 2];
				}
				else if(120 == num)
				{
					F = TVB.E[104, F];
					return -120;
				}
				else if(121 == num)
				{
					return -121;
				}
			}
		}

		private int AB()
		{
			var a0 = 0;
			short num;
			for(;;)
			{
				if(0 == F)
					W();
				num = TVB.B[F, E];
				while(num < 0)
				{
					W();
					num = TVB.B[-num, E];
				}
				if(num < 120)
				{
					F = TVB.C[num, F];
					if(num < 64)
						return a0 + num;
					a0 += TVB.K[num, 2];
				}
				else if(120 == num)
				{
					F = TVB.C[104, F];
					return -120;
				}
				else if(121 == num)
				{
					return -121;
				}
			}
		}

		/// <summary>
		/// Decodes one row against reference row B. num is the current position (-1 before the
		/// first code), flag is the current color (true for the color Z decodes), num2 indexes B
		/// and num3 is the next slot in A. Each TVB.A entry packs the new bit position into its
		/// high byte and the code into its low byte.
		/// </summary>
		private void BB(int[] A, int[] B, int C, ref bool D)
		{
			int num = -1;
			bool flag = true;
			int num2 = 1;
			int num3 = 1;
			int num4;
			do
			{
				if(0 == F || F > 7)
					W();
				num4 = TVB.A[F, E];
				F = (byte)(num4 >> 8);
				num4 &= 255;
				// Code 11 reads two explicit runs, ordered by the current color; a negative result
				// closes the row with an extra terminator.
				while(11 == num4)
				{
					int b;
					int num6;
					if(flag)
					{
						b = Z();
						num6 = AB();
					}
					else
					{
						b = AB();
						num6 = Z();
					}
					if(b >= 0 && num6 >= 0)
					{
						if(num < 0)
						{
							num = 0;
						}
						num += b;
						if(num <= C)
						{
							A[num3++] = num;
							num += num6;
							if(num > C)
							{
								num = C;
							}
						}
						else
						{
							num = C;
						}
						A[num3++] = num;
					}
					else
					{
						Y(A, num3, C, true);
						return;
					}
					if(num == C)
					{
						Y(A, num3, C, false);
						return;
					}
					do
					{
						if(0 == F || F > 7)
							W();
						num4 = TVB.A[F, E];
						F = (byte)(num4 >> 8);
						num4 &= 255;
					}
					while(num4 == 10);
					// After explicit runs, 10 codes are skipped, and unless another 11 follows,
					// num2 is moved past num.
					if(num4 != 11)
					{
						while(B[num2] <= num)
							num2++;
					}
				}
				switch(num4)
				{
					case 3:
					case 4:
					case 5:
					{
						int num5;
						if(-1 == num)
						{
							num5 = num2;
						}
						else
						{
							// Picks the reference change whose index parity matches the current
							// color; with flag true and num2 at 2, index 3 is used.
							num5 = ((!flag) ? ((0 == (num2 & 1)) ? num2 : num2 + 1) : ((0 == (num2 & 1)) ? num2 + 1 : num2));
						}
						num = B[num5];
						// Codes 3, 4 and 5 land 3, 2 or 1 positions left of that change; for
						// example, code 4 with B[num5] at 20 gives 18. A result before the
						// previous change, except for the first change of the row, ends the row.
						num -= 6 - num4;
						if(num < 0)
						{
							num = 0;
						}
						if(num - A[num3 - 1] < 0 && 1 != num3)
						{
							Y(A, num3, C, true);
							return;
						}
						flag = !flag;
						A[num3++] = num;
						if(num == C)
						{
							Y(A, num3, C, false);
							return;
						}
						while(B[num2] <= num)
							num2++;
						break;
					}
					case 6:
						if(-1 == num)
						{
							num = B[num2++];
						}
						else if(flag)
						{
							if(0 == (num2 & 1))
								num2++;
							num = B[num2++];
						}
						else
						{
							if(0 != (num2 & 1))
								num2++;
							num = B[num2++];
						}
						flag = !flag;
						A[num3++] = num;
						if(num != C)
						{
							while(B[num2] <= num)
								num2++;
						}
						break;
					case 7:
					case 8:
					case 9:
						if(-1 == num)
						{
							num = B[num2++];
						}
						else if(flag)
						{
							if(0 == (num2 & 1))
								num2++;
							num = B[num2++];
						}
						else
						{
							if(0 != (num2 & 1))
								num2++;
							num = B[num2++];
						}
						// Codes 7, 8 and 9 land 1, 2 or 3 positions right of the change, clamped
						// to the width C.
						num += num4 - 6;
						if(num > C)
						{
							num = C;
						}
						flag = !flag;
						A[num3++] = num;
						if(num == C)
						{
							Y(A, num3, C, false);
							return;
						}
						while(B[num2] <= num)
							num2++;
						break;
					case 10:
						break;
					// Code 12 skips two reference changes, keeps the current color and records
					// nothing.
					case 12:
						if(-1 == num)
						{
							num2++;
							num = B[num2++];
						}
						else if(flag)
						{
							num2 += (0 == (num2 & 1)) ? 2 : 1;
							num = B[num2++];
						}
						else
						{
							num2 += (0 == (num2 & 1)) ? 1 : 2;
							num = B[num2++];
						}
						if(num != C)
						{
							while(B[num2] <= num)
								num2++;
						}
						break;
					case 14:
					case 16:
					case 17:
						// Codes 14, 16 and 17 end the row. When D is set, R(6) consumes the rest
						// of the marker and D is cleared, so P does not resync again.
						if(D)
						{
							R(6);
							D = false;
						}
						Y(A, num3, C, true);
						return;
					case 15:
						ImGearException.ThrowError(ImGearErrorCodes.CORE_INVALID_BITMAP_FORMAT, GFC.B(3355));
						return;
					default:
						ImGearException.ThrowError(ImGearErrorCodes.CORE_INVALID_BITMAP_FORMAT, GFC.B(3355));
						return;
				}
			}
			while(num < C);
			// The extra terminator is added only when the last code was 12.
			Y(A, num3, C, 12 == num4);
		}

		/// <summary>
		/// Reads a tag bit before each row: a clear bit selects BB and a set bit selects T. R(0)
		/// runs before a row only while flag is still true from the previous row.
		/// </summary>
		public void P(VDB A, int B, ImGearDIB C, int D, int E)
		{
			KBB kBB = (KBB)(object)C;
			int[] A2 = GDB.O(C.Width);
			int[] A3 = GDB.O(C.Width);
			int[] array = null;
			if(this.B)
				array = GDB.O(C.Width);
			V(A, B);
			bool flag = true;
			int num = 0;
			try
			{
				num = 0;
				while(num < D)
				{
					if(flag)
						R(0);
					if(0 == F)
						W();
					// TVB.F[F] masks bit F of the current byte.
					flag = (0 == (this.E & TVB.F[F]));
					F++;
					if(F == 8)
						F = 0;
					if(flag)
					{
						BB(A2, A3, C.Width, ref flag);
					}
					else
					{
						T(A2, C.Width, false, false, false);
					}
					Array.Copy(A2, 0, A3, 0, A2[0]);
					if(this.B)
					{
						X(A2, array);
						kBB.D[num + E] = GDB.P(array);
					}
					else
					{
						kBB.D[num + E] = GDB.P(A2);
					}
					num++;
				}
			}
			catch(EndOfStreamException)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ImGearErrorCodes.CORE_BITMAP_DATA_CORRUPT, GFC.B(3398));
			}
			catch(ImGearException ex)
			{
				num = Math.Max(0, num - 1);
				ImGearWarning.D(ex.ErrorCode, ex.Message);
			}
			while(num < D)
			{
				kBB.D[num + E] = GDB.M(C.Width);
				num++;
			}
		}


	}
}

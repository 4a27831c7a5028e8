/*
 * Encodes rows of run-change positions into a bit stream, using rows in the same layout GWB
 * produces (element 0 holds the used length). HWB builds one of four IWB encoders: JWB codes every
 * row relative to the previous one, KWB codes the first row after Q as runs and the rest
 * relatively, LWB alternates the two, and MWB codes every row as runs with a selectable end-of-row
 * tail. IWB packs codes into the pending byte D and writes full bytes to C. Q resets state, S
 * encodes one row and R writes closing markers and flushes.
 */
using System;

namespace A
{
	internal class HWB : XZ
	{
		public YZ A(VDB A, bool B, bool C, int D)
		{
			return new JWB(A, B, C, D);
		}

		public YZ B(VDB A, bool B, bool C, int D)
		{
			return new KWB(A, B, C, D);
		}

		public YZ C(VDB A, ZZ B, bool C, bool D, int E, int F)
		{
			return new LWB(A, B, C, D, E, F);
		}

		public YZ D(VDB A, bool B, bool C, int D, ZZ E, bool F, bool G)
		{
			return new MWB(A, B, C, D, E, F, G);
		}
	}
	
	internal abstract class IWB : YZ
	{
		protected bool A;

		protected bool B;

		protected VDB C;

		/// <summary>
		/// Pending output byte, filled from bit 7 down.
		/// </summary>
		protected byte D;

		/// <summary>
		/// Free bits left in D; 8 means D is empty.
		/// </summary>
		protected byte E;

		/// <summary>
		/// Scratch row for inverted input, allocated only when B is set.
		/// </summary>
		protected int[] F;

		public abstract void Q();

		public abstract void R(bool A);

		public abstract void R();

		public abstract void S(VDB A, int[] B, int C, bool D);

		public IWB(VDB A, bool B, bool C, int D)
		{
			this.C = A;
			this.A = B;
			this.B = C;
			this.F = ((!this.B) ? null : GDB.O(D));
		}

		protected void T()
		{
			this.D = 0;
			this.E = 8;
		}

		/// <summary>
		/// Writes D, through IZ.A when A is set, and clears D; the callers set E.
		/// </summary>
		protected void U()
		{
			if(this.A)
			{
				C.IB(IZ.A[(int)D]);
			}
			else
			{
				C.IB(this.D);
			}
			this.D = 0;
		}

		/// <summary>
		/// Writes a partly filled byte but leaves E as it is.
		/// </summary>
		protected void V()
		{
			if(this.E < 8)
			{
				this.U();
			}
		}

		/// <summary>
		/// Codes row A against reference row B. num is the next change in A, and num2 and num3 are
		/// the next two reference changes. When num3 comes before num, a pass code moves a0 to
		/// num3. When num is within 3 of num2, one TVB.I code indexed by the difference + 3 is
		/// written. Otherwise a TVB.G prefix is followed by two runs.
		/// </summary>
		protected void W(int[] A, int[] B, int C)
		{
			int a0 = 0;
			int num = A[1];
			
			int num2 = B[1];
			int num3 = B[2];
			
			int num4 = 1;
			int num5 = 1;
			int num6 = 1;
			while(true)
			{
				if(num3 >= num)
				{
                    var diff = num2 - num;
					if(diff < -3 || diff > 3)
					{
						int num7 = A[num6 + 1];
						this.Y((byte)TVB.G[1], (byte)TVB.G[0]);
						// An odd num6 means the run ending at num uses TVB.J and the following run
						// uses TVB.K; an even num6 swaps the tables.
						if(num6 % 2 != 0)
						{
							this.X(num - a0, TVB.J);
							this.X(num7 - num, TVB.K);
						}
						else
						{
							this.X(num - a0, TVB.K);
							this.X(num7 - num, TVB.J);
						}
						a0 = num7;
						if(a0 == C)
						{
							break;
						}
						num6 += 2;
                        num = A[num6];
					}
					else
					{
						this.Y((byte)TVB.I[diff + 3,1], (byte)TVB.I[diff + 3,0]);
						a0 = num;
						if(a0 == C)
						{
							break;
						}
						num6++;
                        num = A[num6];
					}
					while(B[num4] <= a0)
					{
						num4++;
					}
					// num4 is the first reference change after a0, and it is stepped on by one
					// when its parity differs from num6.
					if((num4 - num6) % 2 != 0)
					{
						num5 = num4 + 1;
					}
					else
					{
						num5 = num4;
					}
				}
				else
				{
					this.Y((byte)TVB.H[1], (byte)TVB.H[0]);
					a0 = num3;
					if(a0 == C)
					{
						break;
					}
					num5 += 2;
					num4 = num5;
				}
                num2 = B[num5];
                num3 = B[num5 + 1];
			}
		}

		/// <summary>
		/// Runs of 2624 or more emit entry 103 repeatedly. A length of 64 or more then emits one
		/// entry at 63 + A / 64, which for A = 200 is entry 66, and that entry's column 2 is
		/// subtracted before the remainder is coded at its own index.
		/// </summary>
		protected void X(int A, short[,] B)
		{
			int num;
			while(A >= 2624)
			{
                num = 103;
				this.Y((byte)B[num, 1], (byte)B[num, 0]);
				A -= B[num, 2];
			}
			if(A >= 64)
			{
                num = 63 + (A >> 6);
				this.Y((byte)B[num, 1], (byte)B[num, 0]);
				A -= B[num, 2];
			}
            num = A;
			this.Y((byte)B[num, 1], (byte)B[num, 0]);
		}

		/// <summary>
		/// Writes the low B bits of A, highest first. A code longer than 8 bits is preceded by B -
		/// 8 zero bits, so Y(1, 12) writes eleven zeros and then a one.
		/// </summary>
		protected void Y(byte A, byte B)
		{
			byte b;
			if(B <= 8)
			{
				b = 0;
			}
			else
			{
				b = (byte)(B - 8);
				B = 8;
			}
			while(b > 0)
			{
				if(b < E)
				{
					E = (byte)(E - b);
					break;
				}
				b = (byte)(b - E);
				U();
				E = 8;
			}
			if(B < E)
			{
				D |= (byte)(A << (int)(E - B));
				E = (byte)(E - B);
			}
			else
			{
				D |= (byte)(A >> (int)(B - E));
				B = (byte)(B - E);
				U();
				E = (byte)(8 - B);
				D |= (byte)(A << (int)E);
			}
		}

		/// <summary>
		/// Flushes a partial byte and marks D empty, so the next code starts on a byte boundary.
		/// </summary>
		protected void Z()
		{
			if(this.E < 8)
			{
				this.U();
				this.E = 8;
			}
		}
	}
	
	internal class JWB : IWB
	{
		private int[] G;

		private int H;

		public JWB(VDB A, bool B, bool C, int D) : base(A, B, C, D)
		{
			this.H = D;
			this.G = GDB.O(D);
		}

		public override void Q()
		{
			GDB.Q(this.G, this.H);
			this.T();
		}

		/// <summary>
		/// Writes two 12-bit markers and then flushes.
		/// </summary>
		public override void R()
		{
			base.Y(1, 12);
			base.Y(1, 12);
			this.V();
		}

		public override void R(bool A)
		{
		}

		public override void S(VDB A, int[] B, int C, bool D)
		{
			if(this.B)
			{
				GWB.X(B, this.F);
				B = this.F;
			}
			// Each row is coded against the stored row G and then replaces it.
			this.W(B, this.G, C);
			Array.Copy(B, 0, this.G, 0, B[0]);
		}
	}
	
	internal class KWB : IWB
	{
		private int[] G;

		private int H;

		private bool I;

		public KWB(VDB A, bool B, bool C, int D) : base(A, B, C, D)
		{
			this.H = D;
			this.G = GDB.O(D);
		}

		public override void Q()
		{
			GDB.Q(this.G, this.H);
			this.T();
            this.I = true;
		}

		public override void R()
		{
			for(var i = 0; i < 6; i++)
				base.Y(3, 13);
			this.V();
		}

		public override void R(bool A)
		{
		}

		public override void S(VDB A, int[] B, int C, bool D)
		{
			if(this.B)
			{
				GWB.X(B, this.F);
				B = this.F;
			}
			if(this.I)
			{
				// The 13-bit value 3 is eleven zeros then 1 1, and it precedes the first row;
				// every row is followed by the 13-bit value 2, which is eleven zeros then 1 0.
				base.Y(3, 13);
				this.AB(B, C, false);
				base.Y(2, 13);
				this.I = false;
			}
			else
			{
				base.W(B, this.G, C);
				base.Y(2, 13);
			}
			Array.Copy(B, 0, this.G, 0, B[0]);
		}

		/// <summary>
		/// Alternates TVB.J and TVB.K runs until a position equals the width; for example, changes
		/// at 3 and 10 with width 10 give a run of 3 then a run of 7.
		/// </summary>
		private void AB(int[] A, int B, bool C)
		{
			int num = 1;
			int num2 = 0;
			int num3;
			for(;;)
			{
				num3 = A[num] - num2;
				base.X(num3, TVB.J);
				if(A[num] == B)
				{
					break;
				}
				num2 = A[num++];
				num3 = A[num] - num2;
				base.X(num3, TVB.K);
				if(A[num] == B)
				{
					break;
				}
                num2 = A[num++];
			}
		}
	}
	
	internal class LWB : IWB
	{
		private const int J = 2;

		private int K;

		private ZZ L;

		private int[] G;

		private int H;

		private int M;

		public LWB(VDB A, ZZ B, bool C, bool D, int E, int F) : base(A, C, D, E)
		{
			this.M = F;
			this.L = B;
			this.H = E;
			this.G = GDB.O(E);
		}

		public override void Q()
		{
			GDB.Q(this.G, this.H);
			this.T();
		}

		/// <summary>
		/// When M is not -1, each call counts it down, and on reaching 0 six markers are written. K
		/// is reset so the next row is coded by runs.
		/// </summary>
		public override void R()
		{
            var modelbool = false;
			if(this.M != -1)
			{
				this.M--;
				if(0 == this.M)
				{
					modelbool = true;
				}
			}
			if(modelbool)
			{
				for(var i = 0; i < 6; i++)
					base.Y(3, 13);
			}
			this.V();
			this.K = 0;
		}

		public override void R(bool A)
		{
		}

		public override void S(VDB A, int[] B, int C, bool D)
		{
            // A null row is replaced by one built from a 0xFF-filled buffer through RAB.O and
            // GDB.R, with the buffer padded to 32 bits.
            if(B == null)
            {
                var b = new byte[(C + 31 & -32) >> 3];
                RAB.O(b, 0xFF);
                B = GDB.O(C);
                GDB.R(b, 0, B, C);
            }
			if(this.B)
			{
				GWB.X(B, this.F);
				B = this.F;
			}
			if(this.K == 0)
			{
                if(L == ZZ._3_D)
                    base.Y(3, 13);
                else
				    base.Y(3, (byte)(this.E + 17));
				this.AB(B, C, this.L, false);
			}
			else
			{
                if(L == ZZ._3_D)
				    base.Y(2, 13);
                else
                    base.Y(2, (byte)(this.E + 17));
				base.W(B, this.G, C);
			}
			Array.Copy(B, 0, this.G, 0, B[0]);
			// K alternates between 0 and 1, so rows go runs, relative, runs and so on.
			this.K++;
			if(2 == this.K)
			{
				this.K = 0;
			}
		}

		protected void AB(int[] A, int B, ZZ C, bool D)
		{
			int num = 1;
			int num2 = 0;
			int num3;
			for(;;)
			{
				num3 = A[num] - num2;
				base.X(num3, TVB.J);
				if(A[num] == B)
				{
					break;
				}
				num2 = A[num++];
				num3 = A[num] - num2;
				base.X(num3, TVB.K);
				if(A[num] == B)
				{
					break;
				}
                num2 = A[num++];
			}
		}
	}
	
	internal class MWB : IWB
	{
		private ZZ N;

		private bool O;

		private bool P;

		public MWB(VDB A, bool B, bool C, int D, ZZ E, bool F, bool G) : base(A, B, C, D)
		{
			this.N = E;
			this.O = F;
			this.P = G;
		}

		/// <summary>
		/// Resets the bit writer, then writes a 12-bit marker for _5_D, nothing for _0_D, and
		/// otherwise a 16-bit marker only when O is set.
		/// </summary>
		public override void Q()
		{
			this.T();
            switch(N)
            {
	            case ZZ._5_D:
					base.Y(1, 12);
                    break;
		        case ZZ._0_D:
                    break;
                default:
                    if(O)
					    base.Y(1, 16);
                    break;
            }
		}

		public override void R()
		{
		}

		/// <summary>
		/// When A is set, writes six markers (12-bit for _1_D and _5_D, 32-bit for _2_D), then
		/// flushes.
		/// </summary>
		public override void R(bool A)
		{
			if(A)
			{
                switch(N)
                {
		            case ZZ._1_D:
			        case ZZ._5_D:
                        for(var i = 0; i < 6; i++)
                            base.Y(1, 12);
                        break;
		            case ZZ._2_D:
                        for(var i = 0; i < 6; i++)
                            base.Y(1, 32);
                        break;
                }
			}
			this.V();
		}

		public override void S(VDB A, int[] B, int C, bool D)
		{
			if(this.B)
			{
				GWB.X(B, F);
				B = this.F;
			}
			// When P and D are both set, the _2_D tail is left off.
			this.AB(B, C, this.N, this.P && D);
		}

		private void AB(int[] A, int B, ZZ C, bool D)
		{
			int num = 1;
			int num2 = 0;
			int num3;
			for(;;)
			{
				num3 = A[num] - num2;
				base.X(num3, TVB.J);
				if(A[num] == B)
				{
					break;
				}
				num2 = A[num++];
				num3 = A[num] - num2;
				base.X(num3, TVB.K);
				if(A[num] == B)
				{
					break;
				}
                num2 = A[num++];
			}
			switch (C)
			{
			case ZZ._0_D:
                this.Z();
				break;
			case ZZ._1_D:
				base.Y(1, 12);
                break;
			case ZZ._2_D:
                // The E + 16 bit length pads with zeros so the 1 falls on the last bit of a byte
                // and D is left empty.
                if(!D)
				    base.Y(1, (byte)(this.E + 16));
                break;
            case ZZ._5_D:
				base.Y(1, 12);
                break;
			}
		}
	}
}

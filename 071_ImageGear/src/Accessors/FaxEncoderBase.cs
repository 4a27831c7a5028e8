/*
 * Bit writer and two-dimensional line encoder shared by the fax encoders. WriteBits packs codes,
 * most significant bit first, into pendingByte, with freeBits counting its unused low bits.
 * FlushByte emits that byte, bit-reversed when reverseBitOrder is set. EncodeLine turns a line of
 * change positions, laid out as FaxDecoder produces them, into pass, vertical and horizontal codes
 * relative to a previous line. Subclasses call ClearBuffer when opening, the writers for each
 * line, and FlushIfPartial or PadToByte at the end.
 */
using ImageGear.Core;
using App.ByteConversion;
using App.Core;
using Palettes;

namespace Accessors
{
	internal abstract class FaxEncoderBase
        : IPageState
	{
		public FaxEncoderBase(BinaryStream pBuf, bool bLightEndian, bool bFillWanted, int cWidth)
		{
			stream = pBuf;
			reverseBitOrder = bLightEndian;
			hasReferenceBuffer = bFillWanted;
			// referenceLine exists only when bFillWanted is set, and subclasses use it to hold the
			// color-swapped copy of each line.
			referenceLine = (hasReferenceBuffer ? Palettes.D.b(cWidth) : null);
		}

		// attributes ---------------

		#region attributes
		protected bool reverseBitOrder;

		protected bool hasReferenceBuffer;

		protected BinaryStream stream;

		protected byte pendingByte;

		protected byte freeBits;

		protected int[] referenceLine;

        public abstract void Open();

        public abstract void Close(bool bHasData);

        public abstract void Flush();

        public abstract void Apply(BinaryStream oOut, int[] pCur, int cCur, bool bIsFirst);

#endregion

#region methods
		protected void ClearBuffer()
		{
			this.pendingByte = 0;
			this.freeBits = 8;
		}


		protected void FlushByte()
		{
			if (this.reverseBitOrder)
				this.stream.WriteByte(App.ByteConversion.BitReversal.Table[this.pendingByte]);
			else
                this.stream.WriteByte(this.pendingByte);
			this.pendingByte = 0;
		}

		/// <summary>
		/// Unlike PadToByte, this leaves freeBits below 8 after writing the byte.
		/// </summary>
		protected void FlushIfPartial()
		{
			if (this.freeBits < 8)
				this.FlushByte();
		}

		/// <summary>
		/// Walks a1 through pCur and b1, b2 through pPrev, both from slot 1, until the position
		/// reaches cCur. It writes vertical when b1 - a1 is between -3 and 3, horizontal otherwise,
		/// and pass when b2 lies before a1. For example, a1 40 and b1 42 write row 5 of
		/// Placeholder.B and move on to the next change.
		/// </summary>
		protected void EncodeLine(int[] pCur, int[] pPrev, int cCur)
		{
			int			b0banInBits = 0;
			int			a1 = pCur[1];
			int			a2;
			int			b1 = pPrev[1];
			int			b2 = pPrev[2];
			int			k = 1;
			int			kB1 = 1;
			int			j = 1;

			while (true)
			{
				if (b2 >= a1)
				{
					int cCountChange = b1 - a1;
					if (cCountChange < -3 || cCountChange > 3)
					{
						// horizontal mode
						a2 = pCur[j + 1];
						this.WriteBits((byte)Placeholder.boq[1], (byte)Placeholder.boq[0]);
						// Odd j means a1 ends a white run, so the first length uses Placeholder.b,
						// the table DecodeWhiteRun reads, and the second uses Placeholder.C.
						if (j % 2 != 0)
						{
							this.WriteMakeupCode(a1 - b0banInBits, Placeholder.b);
							this.WriteMakeupCode(a2 - a1, Placeholder.C);
						}
						else
						{
							this.WriteMakeupCode(a1 - b0banInBits, Placeholder.C);
							this.WriteMakeupCode(a2 - a1, Placeholder.b);
						}

						b0banInBits = a2;
						if (b0banInBits == cCur)
							break;

						j += 2;
						a1 = pCur[j];
					}
					else
					{
						// vertical mode
						this.WriteBits((byte)Placeholder.B[cCountChange + 3, 1], (byte)Placeholder.B[cCountChange + 3, 0]);

						b0banInBits = a1;
						if (b0banInBits == cCur)
							break;

						j++;
						a1 = pCur[j];
					}

					while (pPrev[k] <= b0banInBits)
						k++;

					// kB1 becomes the first reference change after a0 with the same slot parity as
					// j, so b1 changes color in the same direction as a1.
					if (((k - j) % 2) != 0)
						kB1 = k + 1;
					else
						kB1 = k;
				}
				else
				{
					// pass mode
					this.WriteBits((byte)Placeholder.bor[1], (byte)Placeholder.bor[0]);

					b0banInBits = b2;
					if (b0banInBits == cCur)
						break;

					k = kB1 = kB1 + 2;
				}

				b1 = pPrev[kB1];
				b2 = pPrev[kB1 + 1];
			}
		}


		/// <summary>
		/// Splits a run length into codes. It writes row 103 repeatedly while at least 2624 remain,
		/// then one row 63 + n / 64 for the part at or above 64, then the row for the remainder.
		/// For 200 it writes row 66, then the row for 200 minus that row's column 2.
		/// </summary>
		protected void WriteMakeupCode(int nCount, short[,] pCodes)
		{
			while ( nCount >= 2624 )
			{
				int	n = 103;
                this.WriteBits((byte)pCodes[ n, 1 ], (byte)pCodes[ n, 0 ]);
				nCount -= pCodes[ n, 2 ];
			}

			if (nCount >= 64)
			{
				int z = 63 + (nCount>>6);
                this.WriteBits((byte)pCodes[ z, 1 ], (byte)pCodes[ z, 0 ]);
				nCount -= pCodes[ z, 2 ];
			}

			int	nCountIndex = nCount;
			this.WriteBits((byte)pCodes[ nCountIndex, 1 ], (byte)pCodes[ nCountIndex, 0 ]);
		}


		/// <summary>
		/// Writes the low nbits of byteval, most significant first. A length above 8 is handled as
		/// nbits - 8 zero bits, which only lower freeBits or flush pendingByte, followed by the
		/// 8-bit value.
		/// </summary>
		protected void WriteBits(byte byteval, byte nbits)
		{
			byte	nbits1 = 0;

			if (nbits > 8)
			{
				nbits1 = (byte)(nbits-8);
				nbits = 8;
			}

			while (nbits1 > 0)
			{
				if (nbits1 < this.freeBits)
				{
					this.freeBits -= nbits1;
					break;
				}

				nbits1 -= this.freeBits;
				this.FlushByte();
				this.freeBits = 8;
			}

			if (nbits < this.freeBits)
            {
                this.pendingByte |= (byte)(byteval << (this.freeBits-nbits));
                this.freeBits -= nbits;
				return;
            }

			this.pendingByte |= (byte)(byteval >> (nbits-this.freeBits));
			nbits -= this.freeBits;
			this.FlushByte();
			this.freeBits = (byte)(8-nbits);
			this.pendingByte |= (byte)(byteval << this.freeBits);
		}

	    protected void PadToByte()
		{
			if (this.freeBits < 8)
			{
				this.FlushByte();
				this.freeBits = 8;
			}
		}
#endregion
	}
}

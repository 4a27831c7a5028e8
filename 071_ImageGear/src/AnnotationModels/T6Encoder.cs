/*
 * Encodes each line one-dimensionally as alternating runs, with no reference line, and ends it
 * according to eFaxG42DFormat. Open may write a leading 0x1 code, and Apply encodes one line.
 * Close writes six closing codes when bHasData is set and then any partial byte; Flush does
 * nothing.
 */
using ImageGear.Core;
using App.ByteConversion;
using App.Core;
using Palettes;

namespace AnnotationModels
{
	/// <summary>
	/// Modified Huffman(MH) compression
	/// </summary>
	internal class T6Encoder
        : Accessors.FaxEncoderBase
	{
		public T6Encoder(BinaryStream oOut, bool bLightEndian, bool bFillWanted, int cWidth, ViewAlignment eFaxG42DFormat, bool bAllowNoEOLseqFix, bool bFillMinimumEOL)
			: base(oOut, bLightEndian, bFillWanted, cWidth)
        {
            this.eFaxG42DFormat = eFaxG42DFormat;
            this.bAllowNoEOLseqFix = bAllowNoEOLseqFix;
            this.bFillMinimumEOL = bFillMinimumEOL;
        }

		// methods -------------------

        #region FaxEncoderBase members
		public override void Open()
		{
			this.ClearBuffer();
			// CenterAlignmentAlt starts with the 12-bit code. Other formats that differ from
			// default(ViewAlignment) write a 16-bit form, fifteen zeros and a 1, but only when
			// bAllowNoEOLseqFix is set.
			if (this.eFaxG42DFormat == ViewAlignment.CenterAlignmentAlt)
				this.WriteBits(0x1, 12);
			else
                if ((this.eFaxG42DFormat != default(ViewAlignment)) && this.bAllowNoEOLseqFix)
    			this.WriteBits(0x1, 16);
        }


		public override void Flush()
		{
		}


	    public override void Close(bool bHasData)
	    {
            if (bHasData)
            {
                int i;
                switch (this.eFaxG42DFormat)
                {
                    case ViewAlignment.AlternateAlignment:
                    case ViewAlignment.CenterAlignmentAlt:
                        for(i = 0;i < 6;i++)
                            this.WriteBits(0x1, 12);
                        break;

                    case ViewAlignment.LeftAlignment:
                        // 0x1 written in 32 bits is 31 zeros and a 1.
                        for(i = 0;i < 6;i++)
                            this.WriteBits(0x1, 32);
                        break;
                }
            }

            this.FlushIfPartial();
	    }

        public override void Apply(BinaryStream oDst, int[] pCurLine, int cCur, bool bIsFirst)
		{
			if (this.hasReferenceBuffer)
			{ // fill
                Accessors.FaxDecoder.CopyReferenceLine(pCurLine, this.referenceLine);
                pCurLine = this.referenceLine;
			}

			// bSkipAlignedEOL is true only for a first line with bFillMinimumEOL set, and only
			// LeftAlignment looks at it.
			this.EncodeRuns( pCurLine, cCur, this.eFaxG42DFormat, this.bFillMinimumEOL && bIsFirst );
		}
#endregion

        #region private methods
        private void EncodeRuns(int[] pCurLine, int cCur, ViewAlignment eFaxG42DFormat, bool bSkipAlignedEOL)
		{
			int	b0banInBits = 0;
			int	i = 1;
			int	cDelta;

            while (true)
            {
                cDelta = pCurLine[i]-b0banInBits;
                this.WriteMakeupCode(cDelta, Placeholder.b);
                if (pCurLine[i]==cCur)
                    break;

                b0banInBits = pCurLine[i++];
                cDelta = pCurLine[i]-b0banInBits;
                this.WriteMakeupCode(cDelta, Placeholder.C);
                if (pCurLine[i]==cCur)
                    break;

                b0banInBits = pCurLine[i++];
            }

			switch (eFaxG42DFormat)
			{
			    case ViewAlignment.CenterAlignmentAlt:
			        this.WriteBits(0x1, 12);
			        break;

			    case ViewAlignment.AlternateAlignment:
			        this.WriteBits(0x1, 12);
			        break;

			    case ViewAlignment.DefaultAlignment:
			        // DefaultAlignment writes no code and only pads the line to a byte boundary.
			        this.PadToByte();
			        break;

			    case ViewAlignment.LeftAlignment:
			        // Writing freeBits + 16 bits pads the current byte, then writes 0x00 and 0x01,
			        // so the code ends on a byte boundary and freeBits returns to 8. With 3 free
			        // bits, that is three zero bits followed by those two bytes.
			        if (!bSkipAlignedEOL)
			            this.WriteBits(0x1, (byte)(this.freeBits+16)); // start of EOL with byte align
			        break;
			}
		}
#endregion

#region attributes
		private ViewAlignment		eFaxG42DFormat;

        private bool        bFillMinimumEOL;

        private bool        bAllowNoEOLseqFix;

		// attributes -------------------
#endregion
	}
}

/*
 * Encodes lines in pairs: a one-dimensional line, then a two-dimensional line coded against it,
 * each preceded by an end-of-line sequence whose tag bit tells which. iLineCounter toggles between
 * 0 and 1 on each Apply, and Flush resets it, so every flushed block starts with a one-dimensional
 * line. pBlackLine keeps the previous line as the reference. cDataOD counts Flush calls down to
 * decide when to append six end sequences.
 */
using System;

using ImageGear.Core;
using App.ByteConversion;
using App.Core;
using Palettes;

namespace AnnotationModels
{
    internal class Group3KEncoder
        : Accessors.FaxEncoderBase
	{
		public Group3KEncoder(BinaryStream oOut, ViewAlignment eFaxG42DFormat, bool bLightEndian, bool bFillWanted, int cWidth, int cUncompressedMode)
			: base(oOut, bLightEndian, bFillWanted, cWidth)
		{
            this.cDataOD = cUncompressedMode;
            this.eFaxG42DFormat = eFaxG42DFormat;

            this.cLineWidthBits = cWidth;
            this.pBlackLine = Palettes.D.b(cWidth);
        }

        						// methods -----------------------------

        #region FaxEncoderBase members
		public override void Open()
		{
			Palettes.D.a(this.pBlackLine, this.cLineWidthBits);
			this.ClearBuffer();
		}

		public override void Flush()
		{
			bool	bHasData = false;

			// A value of -1 disables the countdown. Starting from 3, the third Flush writes the
			// sequences, and later calls leave the count at -1.
			if (this.cDataOD != -1)
			{
				this.cDataOD--;
				if (this.cDataOD == 0)
				{
					bHasData = true;
				}
			}

			if (bHasData)
			{ // generate OD
				for(int i = 0; i < 6; i++)
					this.WriteBits(0x3, 13);
			}

   			this.FlushIfPartial(); // next byte start

			this.iLineCounter = 0;
		}


	    public override void Close(bool bHasData)
	    {
	    }

        public override void Apply(BinaryStream oDst, int[] pCurLine, int cCurLineWidthBits, bool bIsFirstLine)
		{
            // A null line is replaced by one that Palettes.D.A builds from a byte buffer set to
            // 0xff, sized to the width rounded up to 32 bits.
            if (pCurLine == null)
            {
                byte[]	cWhiteLine = new byte[((cCurLineWidthBits + 31) & (~31))>>3];
                ArrayCodec.FillBytes(cWhiteLine, 0xff);
                pCurLine = Palettes.D.b(cCurLineWidthBits);
                Palettes.D.A(cWhiteLine, 0, pCurLine, cCurLineWidthBits);
            }

            if (this.hasReferenceBuffer)
            {
                Accessors.FaxDecoder.CopyReferenceLine(pCurLine, this.referenceLine);
                pCurLine = this.referenceLine;
            }

			if (this.iLineCounter == 0)
			{
				// LeftAlignmentAlt writes the plain 13-bit sequence. Other formats write freeBits
				// + 17 bits, which pad the current byte so the marker's 1 ends on a byte boundary.
				// With 5 free bits, the output is the padded byte, 0x00, 0x01, and then the tag
				// bit at the top of the next byte.
				if (this.eFaxG42DFormat == ViewAlignment.LeftAlignmentAlt)
					this.WriteBits(0x3, 13);
				else
					this.WriteBits(0x3, (byte)(this.freeBits+17));

                this.EncodeRuns(pCurLine, cCurLineWidthBits, this.eFaxG42DFormat, false);
			}
			else
			{
				if (this.eFaxG42DFormat == ViewAlignment.LeftAlignmentAlt)
					this.WriteBits(0x2, 13);
				else
					this.WriteBits(0x2, (byte)(this.freeBits+17));

                this.EncodeLine(pCurLine, this.pBlackLine, cCurLineWidthBits);
			}

            Array.Copy(pCurLine, 0, this.pBlackLine, 0, pCurLine[0]);

			this.iLineCounter++;

			if (this.iLineCounter == 2)
				this.iLineCounter = 0;
		}
	#endregion

        #region protected methods
        protected void EncodeRuns(int[] pCurLine, int cWidth, ViewAlignment eFaxG42DFormat, bool bBytealigned)
		{
			int	i = 1;
			int	b0banInBits = 0;

            while (true)
            {
                int	cDelta =  pCurLine[i]-b0banInBits;

                this.WriteMakeupCode(cDelta, Placeholder.b );

                if (pCurLine[i] == cWidth)
                    break;

                b0banInBits = pCurLine[i++];
                cDelta = pCurLine[i]-b0banInBits;
                this.WriteMakeupCode(cDelta, Placeholder.C);
                if (pCurLine[i] == cWidth)
                    break;

                b0banInBits = pCurLine[i++];
            }
		}
#endregion

#region attributes
		private ViewAlignment			eFaxG42DFormat;

		private const int	cEos2DCount = 2;

		private int			iLineCounter;

		private int[]		pBlackLine;

		private int			cLineWidthBits;

		private int			cDataOD;
#endregion
	}
}

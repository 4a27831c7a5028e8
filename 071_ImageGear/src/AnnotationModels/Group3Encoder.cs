/*
 * Encodes a first line one-dimensionally and every later line two-dimensionally against
 * previousLine. Open resets previousLine and the bit buffer and marks the next line as the first.
 * Apply codes each line and copies it into previousLine as the next reference, and Flush ends the
 * data. The isFirstLine field, not Apply's bIsFirstLine argument, decides the coding.
 */
using System;

using ImageGear.Core;
using App.Core;
using Palettes;

namespace AnnotationModels
{
    internal class Group3Encoder
        : Accessors.FaxEncoderBase
	{
		public Group3Encoder(BinaryStream oOut, bool bLightEndian, bool bFillWanted, int cWidth)
			: base(oOut, bLightEndian, bFillWanted, cWidth)
		{
            this.lineWidth = cWidth;
            this.previousLine = Palettes.D.b(cWidth);
		}

		// methods ---------------------------

	    #region FaxEncoderBase members
	    public override void Open()
		{
			Palettes.D.a(this.previousLine, this.lineWidth);
			this.ClearBuffer();
            this.isFirstLine = true;
		}

		public override void Flush()
		{
			// Writes six copies of the 13-bit 0x3 sequence, then any partial byte.
			for(int i = 0;i < 6;i++)
				this.WriteBits(0x3, 13);
			this.FlushIfPartial();
		}

	    public override void Close(bool bHasData)
	    {
	    }

	    public override void Apply(BinaryStream oOut, int[] pCurLine, int cLineWidthBits, bool bIsFirstLine)
		{
            if (this.hasReferenceBuffer)
            {
                Accessors.FaxDecoder.CopyReferenceLine(pCurLine, this.referenceLine);
                pCurLine = this.referenceLine;
            }

            if (this.isFirstLine)
            {
                // 0x3 in 13 bits is eleven zeros, a 1 and a tag bit of 1 placed before the first
                // line. The 0x2 after that line ends in a tag bit of 0 before the two-dimensional
                // lines.
                this.WriteBits(0x3, 13);
                this.EncodeRuns(pCurLine, cLineWidthBits, false);
                this.WriteBits(0x2, 13);
                this.isFirstLine = false;
            }
            else
            {
                this.EncodeLine(pCurLine, this.previousLine, cLineWidthBits);
            }

            Array.Copy(pCurLine, 0, this.previousLine, 0, pCurLine[0]);
		}
    #endregion

        #region private methods
        /// <summary>
        /// Writes alternating runs, starting with Placeholder.b and then Placeholder.C, until a
        /// change equals the width. A line that starts with a change at 0 begins with a run of 0.
        /// </summary>
        private void EncodeRuns(int[] pCurLine, int cLineWidthBits, bool bHidden)
        {
            int	i = 1;
            int	b0banInBits = 0;
            while (true)
            {
                int y = pCurLine[i] - b0banInBits;
                this.WriteMakeupCode(y, Placeholder.b);
                if (pCurLine[i] == cLineWidthBits)
                    break;

                b0banInBits = pCurLine[i++];
                y = pCurLine[i] - b0banInBits;
                this.WriteMakeupCode(y, Placeholder.C);
                if (pCurLine[i] == cLineWidthBits)
                    break;

                b0banInBits = pCurLine[i++];
            }
        }
        #endregion

#region attributes
        private int[] previousLine;

        private int lineWidth;

        private bool isFirstLine;
#endregion

	}
}

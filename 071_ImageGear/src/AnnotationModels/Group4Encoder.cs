/*
 * Encodes every line two-dimensionally against previousLine, which Open resets, and copies each
 * line into previousLine after coding it. Flush writes 0x1 in 12 bits twice, eleven zeros and a 1
 * each time, followed by any partial byte; Close does nothing.
 */
using System;

using ImageGear.Core;
using Palettes;

namespace AnnotationModels
{
    internal class Group4Encoder
        : Accessors.FaxEncoderBase
	{
		public Group4Encoder(BinaryStream oOut, bool bLightEndian, bool bFillWanted, int cWidth)
			: base(oOut, bLightEndian, bFillWanted, cWidth)
		{
            this.lineWidth = cWidth;
            this.previousLine = Palettes.D.b(cWidth);
		}

		// methods -----------------------------

        #region FaxEncoderBase members
		public override void Open()
		{
            Palettes.D.a(this.previousLine, this.lineWidth);
			this.ClearBuffer();
		}

	    public override void Flush()
		{
			this.WriteBits(0x1, 12);
			this.WriteBits(0x1, 12);
			this.FlushIfPartial();
		}

	    public override void Close(bool bHasData)
	    {
	    }

	    public override void Apply(BinaryStream oDst, int[] pCurLine, int cCurLineWidthBits, bool bIsFirstLine)
	    {
            if (this.hasReferenceBuffer)
            {
                Accessors.FaxDecoder.CopyReferenceLine(pCurLine, this.referenceLine);
                pCurLine = this.referenceLine;
            }

            // When hasReferenceBuffer is set, the color-swapped copy is the one both encoded and
            // kept as the reference.
            this.EncodeLine(pCurLine, this.previousLine, cCurLineWidthBits);
            Array.Copy(pCurLine, 0, this.previousLine, 0, pCurLine[0]);
	    }
#endregion

#region attributes
        private int[] previousLine;

        private int lineWidth;
#endregion
	}
}

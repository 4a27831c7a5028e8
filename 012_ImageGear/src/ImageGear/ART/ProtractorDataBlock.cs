using System;
using ImageGear.Core;

namespace ImageGear.ART
{
    /// <summary>
    /// The protractor's data block of the legacy annotation stream, as fields: the start, head and end
    /// point (relative to the mark's bounds), the aspect numerator/denominator X and Y, the arc radius
    /// and the precision, each a 32-bit little-endian integer. The reader keeps the block as its bytes
    /// (A.ProtractorBytesBlock); FromBytes reads those.
    /// </summary>
    internal class ProtractorDataBlock : A.DataBlock
    {
        internal ImGearPoint[] Point = new ImGearPoint[3];

        internal int NumeratorX;

        internal int DenominatorX;

        internal int NumeratorY;

        internal int DenominatorY;

        internal int ArcRadiusSize;

        internal int Precision;

        /// <summary>Reads the fields from the block's bytes; fields past the end of a short block stay 0.</summary>
        internal static ProtractorDataBlock FromBytes(byte[] data)
        {
            ProtractorDataBlock block = new ProtractorDataBlock();
            int[] values = new int[12];
            for (int i = 0; i < values.Length && (i + 1) * 4 <= data.Length; i++)
            {
                values[i] = BitConverter.ToInt32(data, i * 4);
            }
            for (int i = 0; i < 3; i++)
            {
                block.Point[i] = new ImGearPoint(values[2 * i], values[2 * i + 1]);
            }
            block.NumeratorX = values[6];
            block.DenominatorX = values[7];
            block.NumeratorY = values[8];
            block.DenominatorY = values[9];
            block.ArcRadiusSize = values[10];
            block.Precision = values[11];
            return block;
        }

        internal override void WriteTo(A.VDB output)
        {
            for (int i = 0; i < 3; i++)
            {
                output.IB(Point[i].X);
                output.IB(Point[i].Y);
            }
            output.IB(NumeratorX);
            output.IB(DenominatorX);
            output.IB(NumeratorY);
            output.IB(DenominatorY);
            output.IB(ArcRadiusSize);
            output.IB(Precision);
        }
    }
}

/*
 * Encodes bytes in the run-length form that RasterLineRleDecoder reads, keeping the run that ends
 * each call pending so the next call can extend it. Runs of three or more, or longer runs carried
 * across calls, become 0x80, count minus one, value. Single bytes are written literally, except
 * 0x80, which becomes 0x80 0. A pair of equal bytes becomes two literals, or 0x80 1 0x80 when the
 * value is the escape code. The pending run is written out only at the start of a later call.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="PackBitsCompressionCodec"]/class[@name="Encoder"]/*' />
    internal class RasterLineRleEncoder : WZ
    {
        /// <summary>
        /// Active equals Escape when a run is being held; Count is its length so far and Value is
        /// its byte.
        /// </summary>
        struct PendingRun
        {
            public byte Active;
            public int Count;
            public byte Value;
        }

        private RasterLineRleEncoder.PendingRun pending;
        private const byte Escape = 0x80; /* run-length escape code */

        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="PackBitsCompressionCodec"]/class[@name="Encoder"]/method[@name="Encode"]/*' />
        public override void P(VDB stream, byte[] data, int offset, int count)
        {
            int k, runCount;
            byte[] awData = data;
            int iSrcParam = offset;
            int iSrcCnt   = count;
            runCount      = 0;

            // A held run continues if the new data starts with the same byte and the run is below
            // 255; otherwise it is flushed in the shortest form that still decodes correctly.
            if (pending.Active == RasterLineRleEncoder.Escape)
            {
                // When there is no input (count 0), the run is flushed rather than continued.
                if ((iSrcCnt > 0) && (pending.Value == awData[iSrcParam]) && (pending.Count < 255))
                    runCount = pending.Count;
                else
                    if (pending.Count > 1)
                    {
                        // The count byte stores the length minus one, so a held run of 4 becomes
                        // 80 03 value.
                        stream.IB(RasterLineRleEncoder.Escape);
                        stream.IB((byte)(pending.Count-1));
                        stream.IB(pending.Value);
                    }
                    else
                    {
                        // A single 0x80 must be escaped so the decoder does not read it as the
                        // start of a run.
                        if (pending.Value == RasterLineRleEncoder.Escape)
                        {
                            stream.IB(RasterLineRleEncoder.Escape);
                            stream.IB((byte)0);
                        }
                        else
                        {
                            stream.IB(pending.Value);
                        }
                    }
                pending.Active = 0;
            }

            // Each pass measures the run at the current position and either emits it or, at the
            // end of the input, holds it.
            while (iSrcCnt > 0)
            {
                k = 1;

                // The limit keeps the total run, including any carried-over part, at most 256, so
                // its length minus one fits in the count byte.
                while ((k < iSrcCnt) && ((k + runCount < 256) && awData[iSrcParam+k] == awData[iSrcParam]))
                    k++;

                // A run that reaches the end of the input is held rather than written, so a
                // following call can extend it.
                if ((k == iSrcCnt) && (k + runCount < 256))
                {
                    pending.Active = RasterLineRleEncoder.Escape;
                    pending.Count = k + runCount;
                    pending.Value = awData[iSrcParam];
                    iSrcCnt = 0;
                }
                else
                {
                    /* Copy data with repeating code, if required */
                    if (k + runCount > 2)
                    {
                        // Example: 41 41 41 42 with nothing pending gives k = 3, so 80 02 41 is
                        // written, and 42 is then held as a pending run of 1.
                        stream.IB((byte)(RasterLineRleEncoder.Escape));
                        stream.IB((byte)(k + runCount - 1));
                        stream.IB(awData[iSrcParam]);
                        iSrcCnt -= k;
                        iSrcParam += k;
                    }/* Copy data without repeating code */
                    else
                    {
                        // Two equal bytes cost the same either way, but a pair of 0x80 must use
                        // the escaped run form.
                        if (k + runCount == 2)
                        {
                            if (awData[iSrcParam] == RasterLineRleEncoder.Escape)
                            {
                                stream.IB(RasterLineRleEncoder.Escape);
                                stream.IB((byte)1);
                                stream.IB(awData[iSrcParam]);
                            }
                            else
                            {
                                stream.IB(awData[iSrcParam]);
                                stream.IB(awData[iSrcParam]);
                            }
                        }
                        else
                        {
                            // A lone byte is written literally unless it is 0x80, which needs the
                            // escape pair.
                            if (awData[iSrcParam] == RasterLineRleEncoder.Escape)
                            {
                                stream.IB(RasterLineRleEncoder.Escape);
                                stream.IB((byte)0);
                            }
                            else
                            {
                                stream.IB(awData[iSrcParam]);
                            }
                        }
                        iSrcCnt -= k;
                        iSrcParam += k;
                    }
                }
                // Only the first run in a call can include carried-over length.
                runCount = 0;
            }
        }

        /// <summary>
        /// Starts with no held run.
        /// </summary>
        public RasterLineRleEncoder()
        {
            pending.Active = 0;
        }
    }
}

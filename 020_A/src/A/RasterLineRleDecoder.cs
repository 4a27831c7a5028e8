/*
 * Decodes an escape-based run-length stream into a byte range, filling up to the requested count
 * per call. A byte other than 0x80 is copied literally; 0x80 followed by 0 yields one literal
 * 0x80; 0x80 followed by n > 0 and a value yields n + 1 copies of that value. A run longer than
 * the room left is split, and its remainder is kept in pending and emitted first on the next call,
 * so one decoder can span consecutive rows.
 */
using System;

using ImageGear.Core;
using ImageGear.Formats;

namespace A
{
    /// <summary>
    /// Run-length decoder for raster line data.
    /// </summary>
    internal class RasterLineRleDecoder : TZ
    {
        /// <include file='Advanced.doc.xml' path='F/ImageGearForMicrosoftNET/docs/class[@name="PackBitsCompressionCodec"]/method[@name="Decode(ImGearFileStream,byte[],int,int)"]/*' />
        public override void DB(VDB oStream/*in*/, byte[] vDest/*out*/, int iDestOffset, int iDestCount)
        {
            byte[] bytArDest = vDest;
            int iDestSize = iDestCount;
            int iDestPos = iDestOffset;
            byte bStop, bCount, bData;
            int iCount;

            // A run left over from the previous call is emitted first. For example, a pending 5
            // with 2 requested writes 2 and leaves 3.
            if (this.pending.Active == RasterLineRleDecoder.Escape)
            {
                // something in buffer
                if (this.pending.Count > iDestCount)
                {
                    // decode part of data sequence from buffer
                    RAB.O(bytArDest, iDestPos, iDestCount, this.pending.Value);
                    iDestSize = 0;
                    this.pending.Count -= iDestCount;
                }
                else
                {
                    // decode whole data sequence from buffer
                    RAB.O(bytArDest, iDestPos, this.pending.Count, this.pending.Value);
                    iDestSize -= this.pending.Count;
                    this.pending.Active = 0;
                    iDestPos += this.pending.Count;
                }
            }

            // Decoding stops once the count is satisfied or GB reaches JB. It also stops when an
            // escape sequence is cut off, in which case the partial sequence is dropped.
            while ((iDestSize > 0) && (oStream.GB < oStream.JB))
            {
                bStop = oStream.LB();
                if (bStop == RasterLineRleDecoder.Escape)
                {
                    if (oStream.GB >= oStream.JB)        {
                        break;
                    }

                    // A count of 0 is reserved for a literal 0x80, so the shortest real run
                    // decodes to two bytes.
                    bCount = oStream.LB();
                    if(bCount > 0)
                    {
                        if (oStream.GB >= oStream.JB)
                        {
                            break;
                        }
                        bData = oStream.LB();
                        // The stored count is one less than the run length, so 80 03 41 decodes to
                        // four bytes of 0x41.
                        iCount = bCount+1;
                        // The part that fits is written now, and the excess is saved in pending
                        // for the next call.
                        if(iDestSize < iCount)
                        {
                            // save decoded data sequence in buffer
                            this.pending.Active = RasterLineRleDecoder.Escape;
                            // count remaining stuff
                            this.pending.Count = iCount-iDestSize;
                            this.pending.Value = bData;
                            RAB.O(bytArDest, iDestPos, iDestSize, bData);
                            iDestPos += iDestSize;
                            iDestSize = 0;
                        }
                        else
                        {
                            // decode whole data sequence
                            iDestSize -= iCount;
                            RAB.O(bytArDest, iDestPos, iCount, bData);
                            iDestPos += iCount;
                        }
                    }
                    else
                    {
                        // decode escaped literal code byte
                        iDestSize--;
                        // An escape followed by a zero count produces one literal 0x80 byte.
                        bytArDest[iDestPos++] = RasterLineRleDecoder.Escape;
                    }
                }
                else
                {
                    // decode non-compressed data
                    iDestSize--;
                    // Bytes other than the escape code are copied to the output unchanged.
                    bytArDest[iDestPos++] = bStop;
                }
            }

            return;
        }

        /// <summary>
        /// Active equals Escape while a split run is waiting; Count is how many copies of Value
        /// remain.
        /// </summary>
        struct PendingRun
        {
            public byte Active;
            public int Count;
            public byte Value;
        }

        /// <summary>
        /// Shared with the encoder, which emits the same value.
        /// </summary>
        private const byte Escape = 0x80;

        private RasterLineRleDecoder.PendingRun pending;

        public RasterLineRleDecoder()
        {
        }
    }
}

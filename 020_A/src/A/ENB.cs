/*
 * Decodes one row of a byte-oriented run-length stream into buffer at offset. It stops once count
 * bytes are accounted for, or when a repeat code appears, which it reports through repeatCount for
 * the caller to act on.
 */
using System;

namespace A
{
    internal class ENB : TZ
    {
        public ENB()
        {
        }

        public void DB(VDB stream, byte[] buffer, int offset, int count, ref int repeatCount)
        {
            repeatCount = 0;
            int position = 0;
            int decoded = 0;
            int runLength = 0;
            // Control byte b: 0x85 fills 5 bytes with the next byte, 0x80 then 0x20 fills 32 bytes
            // of 255, 0x03 copies the next 3 bytes, and 0x00 then 0x04 returns repeatCount 4.
            while (decoded < count)
            {
                byte b = stream.LB();
                // Writes are capped at this room while position and decoded advance by the full
                // run, so an overlong run ends the loop without writing past buffer.
                int available = Math.Max(0, Math.Min(count - decoded, buffer.Length - (position + offset)));
                if ((b & 128) > 0)
                {
                    runLength = (int)(b & 127);
                    byte value;
                    if (runLength <= 0)
                    {
                        runLength = (int)(stream.LB() & 255);
                        value = byte.MaxValue;
                    }
                    else
                    {
                        value = stream.LB();
                    }
                    RAB.O(buffer, position + offset, Math.Min(runLength, available), value);
                    position += runLength;
                    decoded += runLength;
                }
                else
                {
                    runLength = (int)((ushort)(b & 127));
                    if (runLength <= 0)
                    {
                        repeatCount = (int)(stream.LB() & 255);
                        return;
                    }
                    int copyLength = Math.Min(runLength, available);
                    stream.MB(buffer, position + offset, copyLength);
                    if (runLength > copyLength)
                    {
                        stream.OB(stream.GB + (runLength - copyLength), RDB.Begin);
                    }
                    position += runLength;
                    decoded += runLength;
                }
            }
        }

        public override void DB(VDB stream, byte[] buffer, int offset, int count)
        {
        }
    }
}

/*
 * Implements PackBits-style run-length coding. A signed control byte n from 0 to 127 brings n+1
 * literal bytes, and a negative n repeats the next byte -n+1 times. The decoder fills a caller
 * buffer from a VDB reader and keeps any run that spills past the requested count in RunState, so
 * the next call finishes that run first. The encoder writes repeat and literal runs for a byte
 * range to a VDB writer.
 */
using System;

namespace A
{
    class IlbmRleDecoder : TZ
    {
        /// <summary>
        /// Holds the unfinished rest of a repeat or literal run between DB calls; a new decoder
        /// starts with nothing pending.
        /// </summary>
        private RunState state;

        public IlbmRleDecoder() { state.Remaining = 0; state.Offset = 0; }

        /// <summary>
        /// Fills D bytes of B from index 0 (C is not read). Leftover bytes from the previous call
        /// come first, then new control bytes are read until D bytes are produced.
        /// </summary>
        public override void DB(VDB A, byte[] B, int C, int D)
        {
            byte[] buf = B; int count = D; int j = 0; sbyte b; byte byt; int rep; int n = 0;
	
            if (state.Remaining > 0)
            {
                if (state.Repeat)
                {
		            // When the leftover covers the whole request, only part of it is used and the
		            // rest stays for another call.
		            if (state.Remaining >= count)
                    {
			            RAB.O(buf, n, count, state.Value);
			            j = count; state.Remaining -= count;
                    }
		            else
                    {
			            RAB.O(buf, n, state.Remaining, state.Value);
			            n += state.Remaining;  j = state.Remaining;  state.Remaining = 0;
                    }
                }
                else
                {
		            if (state.Remaining >= count)
                    {
			            Array.Copy(state.Literal, state.Offset, buf, n, count);
			            j = count; state.Remaining -= count; state.Offset += count;
                    }
		            else
		            {
			            Array.Copy(state.Literal, state.Offset, buf, n, state.Remaining);
			            n += state.Remaining; j = state.Remaining; state.Remaining = 0;
		            }
                }
            }

            while (j < count)
	        {
	            b = (sbyte)A.LB();
	            if (b < 0)
                {
		            // Repeat run: control -3 (0xFD) gives 4 copies of the byte that follows it.
		            rep = -b + 1;
		            byt = A.LB();
		            // A run longer than the remaining space is cut at count and the overflow is
		            // remembered. With j 6, count 8 and rep 4, two bytes are written now and two
		            // are saved.
		            if ((j + rep) > count)
		            {
		                state.Repeat = true; state.Value = byt;
		                state.Remaining = (j + rep) - count;  rep = (byte)(count - j);
		            }
		            RAB.O(buf, n, rep, byt);
		            j += rep; n += rep;
                }
	            else
	            {
		            rep = b + 1;
		            // The whole literal is read at once, so its unused tail is kept in
		            // state.Literal, with Offset marking where to resume.
		            byte[] lit = A.LC(rep);
		            if ((j + rep) > count)
                    {
		                state.Repeat = false;
		                state.Remaining = (j + rep) - count; rep = (byte)(count - j);
		                state.Literal = lit; state.Offset = rep;
                    }
		            Array.Copy(lit, 0, buf, n, rep);
		            n += rep;  j += rep;
	            }
	        }
        }
	
        private struct RunState
        {
            public bool Repeat; public int Remaining; public byte Value; public byte[] Literal; public int Offset;
        }
    }
    class IlbmRleEncoder : WZ
    {
        public IlbmRleEncoder() {}

        /// <summary>
        /// Encodes D bytes of B starting at offset C. Each pass starts at i and moves on to rep,
        /// the end of the run or literal just written.
        /// </summary>
        public override void P(VDB A, byte[] B, int C, int D)
        {
            const int maxlit = 128, maxrep = 128;
            int rep;
	        byte[] count = new byte[2];
            int nloc = D;  byte[] buf = B;
	        for (int i = 0; i < nloc; i = rep)
	        {
	            rep = i + 1;
	            while ((rep < nloc) && (buf[C + rep] == buf[C + i]) && ((rep - i) < maxrep)) rep++;
	            // Two or more equal bytes, up to 128, become a count and value pair: three 0x41
	            // bytes give 0xFE 0x41.
	            if ((rep - i) > 1)
                {
                    count[0] = (byte)(-((rep - i) - 1));
                    count[1] = buf[C + i];
		            A.IB(count, 0, count.Length);
                    continue;
                }
	            while ((rep < nloc) && (buf[C + rep] != buf[C + rep - 1]) && ((rep - i) < maxlit)) rep++;
	            // A literal grows while each byte differs from the one before it, up to 128 bytes.
	            // If it stopped at a pair of equal bytes, it gives up its last byte so that pair
	            // starts the next repeat run. For A B C C the literal is A B with header 1, and C
	            // C follows as 0xFF C.
	            if ((rep < nloc) && (buf[C + rep] == buf[C + rep - 1])) rep--;
		        count[0] = (byte)((rep - i) - 1);
			    A.IB(count[0]);
                A.IB(buf, (C + i), (rep - i));
	        }
        }
    }
}

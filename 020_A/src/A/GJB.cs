/*
 * Wraps the base stream FB so data moves in length-prefixed records. Writes collect in rl_data and
 * go out as one record when max_run bytes have gathered or NC flushes them. Reads strip each
 * record's four-byte header, so LB returns only payload bytes. rl_ptr is both the read position in
 * the current record and the fill count of the write buffer, so reads and writes on one instance
 * disturb each other.
 */
using System.IO;

namespace A
{  
    class GJB : WDB
    {
        public GJB(Stream A, ABB B, bool C, ushort D) : 
            base(A, B, C)
        {
            // rl_ptr 0 makes the first LB call read a record header before any data.
            rl_ptr = 0;
		    max_run = D;
	        // rl_length starts at max_run, and LB overwrites it with the length from each header
	        // it reads.
	        rl_length = (int)max_run;
	        rl_data = new byte[(int)max_run];
        }

        public override byte LB()
        {
            // A header is read when the current record is used up or nothing has been read yet.
            // Its first two bytes are discarded and the next two give the payload length, high
            // byte first: 0x01 0x2C gives 300. Records of length 0 are passed over by the loop.
            if (rl_ptr == rl_length || rl_ptr == 0)
		        {
			        do
			        {
			        int s1 = FB.ReadByte();
			        int s2 = FB.ReadByte();
			        byte byte1 = (byte)FB.ReadByte();
			        byte byte2 = (byte)FB.ReadByte();
			        rl_length = (byte1 << 8) | byte2;
			        } while (rl_length == 0);
			        rl_ptr = 0;
		        }
	        // If the position passes max_run inside a record, four more bytes are skipped and
	        // counting starts again from zero.
	        if (rl_ptr > max_run)
		        {
			        int skip1 = FB.ReadByte();
			        int skip2 = FB.ReadByte();
			        int skip3 = FB.ReadByte();
			        int skip4 = FB.ReadByte();
			        rl_ptr = 0;
		        }
		
	        rl_ptr++;
	        // At end of stream this throws rather than returning -1 cast to a byte.
	        int data = FB.ReadByte();
	        if (data == -1)
		        throw new System.IO.EndOfStreamException();
	        return (byte)data;
        }

        /// <summary>
        /// Flushes the buffered bytes as one record: 0xFE 0x92, the count high byte first, then the
        /// bytes, even when the count is 0. With A true, the four fixed bytes 0x93 0x00 0x71 0x00
        /// follow.
        /// </summary>
        public void NC(bool A)
        {
            FB.WriteByte(0xFE);
            FB.WriteByte(0x92);
            FB.WriteByte((byte)(rl_ptr >> 8));
            FB.WriteByte((byte)(rl_ptr & 0xff));
            FB.Write(rl_data, 0, rl_ptr);
	        rl_ptr = 0;
            if (A)
            {
                FB.WriteByte(0x93);
                FB.WriteByte(0x00);
                FB.WriteByte(0x71);
                FB.WriteByte(0x00);
            }
        }

        public void NC() { NC(false); }
        
        public override void IB(byte[] A, int B, int C)
        {
	        while (C > 0)
	        {
	        // A full buffer is written as a record before more bytes are copied, so no record
	        // carries more than max_run bytes. A partly filled buffer waits for a later call or
	        // NC.
	        if (rl_ptr == max_run)
		        {
			        FB.WriteByte(0xFE);
			        FB.WriteByte(0x92);
			        FB.WriteByte((byte)(rl_ptr >> 8));
			        FB.WriteByte((byte)(rl_ptr & 0xff));
                    FB.Write(rl_data, 0, rl_ptr); 
			        rl_ptr = 0;
		        }
		
	        // Copies only what fits. With max_run 512, 500 bytes buffered and C 30, 12 bytes go in
	        // now and 18 go in after the flush on the next pass.
	        int n = System.Math.Min(C, max_run - rl_ptr);
	        System.Array.Copy(A, B, rl_data, rl_ptr, n);
	        rl_ptr += n;
	        B += n;
	        C -= n;
	        }
        }

        private int rl_length;
        private int rl_ptr;
        private ushort max_run;
        private byte[] rl_data;
    };
}

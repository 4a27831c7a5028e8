/*
 * Row accessors for signed and unsigned 8-bit, signed 16-bit and 32-bit integer samples, each
 * bound to one RowCache. SelectRow picks a cached window row. AccumulateRow adds that row's
 * samples, each multiplied by one kernel weight, into per-column sums. ReadSample and WriteSample
 * read and write the cache's source pixel array, converting between the stored type and int. For
 * each window row, SelectRow has to run before AccumulateRow, since AccumulateRow reads the row
 * chosen last.
 */
using ColorSpaces;

namespace Conversion
{
	/// <summary>
	/// Row accessor for signed byte samples.
	/// </summary>
	internal class SignedByteAccessor : Imaging.RowAccessor
	{
		/// <summary>
		/// Window row from the most recent SelectRow; null until then.
		/// </summary>
		private byte[] maskon;
		/// <summary>
		/// The cache's SourceArray itself, so writes change the source pixels; it is null for a
		/// raster-backed cache.
		/// </summary>
		private byte[] temp;

        public SignedByteAccessor(RowCache Helper) : base(Helper)
        {
			temp					= (byte[])Helper.SourceArray;
        }

	    // ========== Overriden methods ==========

        // ========== SelectRow (row) ==========
        public override void SelectRow(int row)
        {
	        maskon                  = (byte[])Context.RowBuffers[row];
        }

        // ========== AccumulateRow (i , shift, sum_rows) ==========
        public override void AccumulateRow(int i, int shift, int[] sum_rows)
        {
            int end = this.Context.Left + this.Context.Width - 1;
            int cm;

	        cm		                    = this.Context.ChannelTotal;

            // prev starts one pixel before i because it is advanced before each read, so the
            // samples read are at i, then i + ChannelTotal, and so on.
            int prev           = i - cm;

            // j is advanced inside the condition, so the body runs for j = Left through end
            // inclusive.
            for (int j = this.Context.Left - 1; (j = j + 1) <= end; )
            {
                // The sbyte cast reads stored bytes as signed, so 200 counts as -56.
                sum_rows[j] += (sbyte)(maskon[prev += cm]) * (int)shift;
            }
        }

        // ========== ReadSample (index)  ==========
        public override int ReadSample(int index)
        {
	        // Same signed reading: a stored 255 returns -1.
	        return (sbyte)(temp[index]);
        }

        // ========== WriteSample (index , val)  ==========
        public override void WriteSample(int index, int val)
        {
	        // Only the low 8 bits of val are kept, so -1 is stored as 255 and 300 as 44.
	        temp[index]		= (byte)((sbyte)val);
        }

	}

    /// <summary>
    /// Row accessor for unsigned byte samples.
    /// </summary>
    internal class ByteAccessor : Imaging.RowAccessor
	{
        private byte[] maskon;
        private byte[] temp;

        public ByteAccessor(RowCache Helper) : base(Helper)
        {
			temp     = (byte[])Helper.SourceArray;
        }

        // ========== SelectRow (row) ==========
		public override void SelectRow(int row)
		{
		   maskon   = (byte[])Context.RowBuffers[row];
		}

        // ========== AccumulateRow (i , shift, sum_rows) ==========
		public override void AccumulateRow(int i, int shift, int[] sum_rows)
		{
			int end         = this.Context.Left + this.Context.Width - 1;
            int cm;


            int size        = sum_rows.Length;
            cm              = this.Context.ChannelTotal;

            int prev      = i - cm;

            // When the range starts at column 0 and spans the whole sum array, the loop is bounded
            // by sum_rows.Length instead of end. Both loops add the same values.
            if (Context.Left == 0 && Context.Width == size)
            {
                for (int j = 0; j < size; j++)
                {
                    // Bytes are unsigned here, so a sample of 200 adds 200 * shift.
                    sum_rows[j] += (int)maskon[prev += cm] * (int)shift;
                }
            }
            else
            {
                for (int j = this.Context.Left - 1; (j = j + 1) <= end; )
                {
                    sum_rows[j] += (int)maskon[prev += cm] * (int)shift;
                }
            }
		}

        // ========== ReadSample (index)  ==========
        public override int ReadSample(int index)
        {
            return temp[index];
        }

        // ========== WriteSample (index , val)  ==========
        public override void WriteSample(int index, int val)
        {
	        // Only the low 8 bits are kept, so 256 is stored as 0 and -1 as 255.
	        temp[index]		= (byte)val;
        }
	}


	/// <summary>
	/// Row accessor for signed 16-bit samples.
	/// </summary>
	internal class ShortAccessor : Imaging.RowAccessor
	{
        private short[] maskon;
        private short[] temp;

        public ShortAccessor(RowCache Helper) : base(Helper)
        {
			temp				= (short[])Helper.SourceArray;
        }

        // ========== SelectRow (row) ==========
		public override void SelectRow(int row) {
			this.maskon = (short[])this.Context.RowBuffers[row];
		}

        // ========== AccumulateRow (i , shift, sum_rows) ==========
		public override void AccumulateRow(int i, int shift, int[] sum_rows)
		{
			int end	            = this.Context.Left + this.Context.Width - 1;

			for (int j=this.Context.Left; j <= end; j++)
			{
                // Samples are read as signed 16-bit values, so a stored -1 adds -shift.
                sum_rows[j]    += (int)maskon[i] * (int)shift;
                i		       += this.Context.ChannelTotal;
			}
		}

        // ========== ReadSample (index)  ==========
        public override int ReadSample(int index)
        {
            return temp[index];
        }

        // ========== WriteSample (index , val)  ==========
        public override void WriteSample(int index, int val)
		{
			// Only the low 16 bits are kept, so 40000 is stored as -25536.
			temp[index]			= (short)val;
		}
    }

    /// <summary>
    /// Row accessor for 32-bit integer samples.
    /// </summary>
    internal class IntAccessor : Imaging.RowAccessor
	{
		private int[] maskon;
        private int[] temp;

        public IntAccessor(RowCache Helper) : base(Helper)
        {
			temp            = (int[])Helper.SourceArray;
        }

        // ========== SelectRow (row) ==========
		public override void SelectRow(int row) {
			this.maskon     = (int[])this.Context.RowBuffers[row];
		}

        // ========== AccumulateRow (i , shift, sum_rows) ==========
		public override void AccumulateRow(int i, int shift, int[] sum_rows) {
			int end		    = this.Context.Left + this.Context.Width - 1;

			for (int j=this.Context.Left; j <= end; j++) {
                // No conversion is done, so in the default unchecked context a product beyond int
                // range wraps around.
                sum_rows[j] += maskon[i] * (int)shift;
                i		    += this.Context.ChannelTotal;
			}
		}

        // ========== ReadSample (index)  ==========
        public override int ReadSample(int index)
        {
            return temp[index];
        }

        // ========== WriteSample (index , val)  ==========
        public override void WriteSample(int index, int val)
		{
			temp[index]		= val;
		}
    }
}

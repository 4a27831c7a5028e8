/*
 * Row accessors for unsigned 16-bit and 32-bit integer samples, each bound to one RowCache.
 * SelectRow picks one cached window row. AccumulateRow then adds that row's samples, each
 * multiplied by one kernel weight, into per-column sums. ReadSample and WriteSample go straight to
 * the cache's source pixel array. For each window row, SelectRow has to run before AccumulateRow,
 * because AccumulateRow reads whichever row was chosen last.
 */
using ColorSpaces;

namespace Accessors
{
    /// <summary>
    /// Row accessor for unsigned 16-bit samples.
    /// </summary>
    internal class UnsignedShortRowAccessor : Imaging.RowAccessor
	{
        /// <summary>
        /// Window row buffer picked by the most recent SelectRow call; it stays null until
        /// SelectRow is first called.
        /// </summary>
        private short[] maskon;
		private short[] temp;

        public UnsignedShortRowAccessor(RowCache Helper) : base(Helper)
        {
			// temp refers to the cache's own SourceArray, so WriteSample changes the source pixels
			// directly. It is null when the cache was built over a raster, because RowCache leaves
			// SourceArray null in that case.
			temp = (short[])Helper.SourceArray;
        }

        // ========== SelectRow (row) ==========
		public override void SelectRow(int row) {
			this.maskon = (short[])this.Context.RowBuffers[row];
		}

        // ========== AccumulateRow (i , shift, sum_rows) ==========
		public override void AccumulateRow(int i, int shift, int[] sum_rows) {
			// end is inclusive, and sum_rows is indexed by absolute column, so it needs at least
			// Left + Width entries.
			int end = this.Context.Left + this.Context.Width - 1;

            for (int j=this.Context.Left; j <= end; j++) {
                // The ushort cast reads the stored bits as unsigned, so a stored -1 counts as
                // 65535.
                sum_rows[j]     += ((int)((ushort)maskon[i] * shift));
                // i moves one whole pixel per column through the padded buffer, so every column
                // reads the same channel.
                i		        += this.Context.ChannelTotal;
			}
		}

        // ========== ReadSample (index)  ==========
        public override int ReadSample(int index)
        {
            return (int)(ushort)temp[index];
        }

        // ========== WriteSample (index , val)  ==========
        public override void WriteSample(int index, int intValue)
		{
            ushort val  = (ushort)intValue;
			// Only the low 16 bits are kept: 70000 is stored as 4464, and -1 is stored with the
			// bits that read back as 65535.
			temp[index]	= (short)val;
		}
    }


    /// <summary>
    /// Row accessor for 32-bit integer samples.
    /// </summary>
    internal class IntRowAccessor : Imaging.RowAccessor
	{
        private int[] maskon;
		private int[] temp;

        public IntRowAccessor(RowCache Helper) : base(Helper)
        {
			temp = (int[])Helper.SourceArray;
        }

        // ========== SelectRow (row) ==========
		public override void SelectRow(int row) {
			this.maskon = (int[])this.Context.RowBuffers[row];
		}

        // ========== AccumulateRow (i , shift, sum_rows) ==========
		public override void AccumulateRow(int i, int shift, int[] sum_rows) {
			int end = this.Context.Left+ this.Context.Width - 1;

            for (int j=this.Context.Left; j <= end; j++) {
                // Unlike the 16-bit accessor, samples are used as signed ints with no conversion.
                sum_rows[j] += maskon[i] * shift;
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

namespace A
{
	internal class CidRange
	{
		private char rangeStart;
		private char rangeEnd;
		private int startCid;
		public CidRange( char rangeStart, char rangeEnd, int startCid )
		{
			this.rangeStart = rangeStart;
			this.rangeEnd = rangeEnd;
			this.startCid = startCid;
		}

		// This is to calculate whether the standard page font code is mapped to a CID.
		public int Map( char code )
		{
			// Adds the offset within the range to startCid. For example, range 0x41-0x5A from CID
			// 100 maps 0x43 to 102, and Unmap(102) gives 0x43. Values outside the range give -1.
			if (this.rangeStart <= code && code <= rangeEnd)
			{
				return startCid + (code - this.rangeStart);
			}
			return -1;
		}

		// This is to calculate the standard code from the CID code.
		public int Unmap( int cid )
		{
			if (startCid <= cid && cid <= (startCid + (rangeEnd - this.rangeStart)))
			{
				return this.rangeStart + (cid - startCid);
			}
			return -1;
		}
	}
}

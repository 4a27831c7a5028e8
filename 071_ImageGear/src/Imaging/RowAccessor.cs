namespace Imaging
{
    using ColorSpaces;

    /// <summary>
    /// Base accessor for the rows kept by a row cache.
    /// </summary>
	internal class RowAccessor
	{
		/// <summary>
		/// Subclasses cast the cache's arrays to one sample type, so the accessor must match the
		/// source element type.
		/// </summary>
		public RowAccessor(RowCache h)
		{
            Context	= h;
		}

        virtual public void SelectRow(int row)
        { }

        virtual public void AccumulateRow(int i, int shift, int[] sum_rows)
        {  }

		virtual   public  int     ReadSample(int index)
		{
			return 0;
		}

        virtual   public  void    WriteSample(int index, int val)
        {
            
        }
        
	 	protected	RowCache   Context;
    }
}

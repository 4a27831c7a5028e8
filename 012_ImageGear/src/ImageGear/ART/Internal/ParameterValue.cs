/*
 * Stores one long that three properties read and write differently: as a flag where nonzero means
 * true, as an int, and as the raw long.
 */
namespace ImageGear.ART.Internal
{
	internal class ParameterValue
	{
		internal long par;
		public ParameterValue(){
			par = (long)0;
		}

		public bool blank
		{
			set
			{
				this.par = value ? 1 : 0;
			}

			get
			{ 
				if (0 != this.par) 
					return true;
				else 
					return false;
			}
       }

		public int args
		{
			set
			{
				this.par = value;
			}

			get
			{ 
				// The unchecked cast keeps only the low 32 bits, so a stored 0x100000001 reads
				// back as 1.
				return (int)this.par;
			}
		} // end of args property

		public long number
		{
			set
			{
				this.par = value;
			}

			get
			{ 
				return par;
			}
		}
	}
}

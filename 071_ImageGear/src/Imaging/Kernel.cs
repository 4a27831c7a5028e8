namespace Imaging
{
	/// <summary>
	/// Base kernel with its size and weight sum.
	/// </summary>
	internal class Kernel 
	{
		/// <summary>
		/// Width and Height may be trimmed below the lengths of the weight arrays to fit the image.
		/// </summary>
		public int Width;
		public int Height;
		/// <summary>
		/// Holds the weight total passed in, not a deviation.
		/// </summary>
		public double Sigma;

		public Kernel()
		{
		}
		public Kernel(int m, int n, double sum)
		{
			Width = m;
			Height = n;
			Sigma = sum;
		}

	}
}

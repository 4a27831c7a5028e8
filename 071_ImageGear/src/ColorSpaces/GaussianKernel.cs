/*
 * Builds a square, symmetric integer Gaussian kernel whose row and column weights are identical
 * and add up to exactly 1000.
 */
namespace ColorSpaces
{
	using System;

	/// <summary>
	/// Separable Gaussian kernel with weights scaled to a total of 1000.
	/// </summary>
	internal class GaussianKernel : Conversion.SeparableKernel
	{
		private const int K = 1000;
		/// <summary>
		/// The side is 2 * round(3 * alpha) + 1; for example, alpha 1 gives (int)3.5 = 3 and a size
		/// of 7.
		/// </summary>
		public GaussianKernel(double alpha) : base((int)(alpha * 3 + 0.5) * 2 + 1, (int)(alpha * 3 + 0.5) * 2 + 1,K)
		{
			int half_mask	= Row.Length / 2;
			// The weight at offset i is Const * exp(i * i * exp), rounded, which is proportional
			// to e^(-i²/(2·alpha²)) and already scaled by K.
			double  Const  = (double)0.39894228 / alpha * K; 
			double  exp    = (double)-1  / (2.0 * alpha * alpha);
			int sum	= 0; 

			for (int i = 1; i <= half_mask; i++)
			{
			 
				Row[half_mask - i] = Row[half_mask + i] = ColumnWeights[half_mask - i] = ColumnWeights[half_mask + i] = (int)(Const * Math.Exp(i * i * exp) + 0.5);
				sum += Row[half_mask - i];
			}


			// The centre takes whatever remains, so the total is exactly 1000 despite rounding.
			// For alpha 1 the side weights are 242, 54 and 4 (sum 300), so the centre is 1000 -
			// 600 = 400.
			Row[half_mask]  = ColumnWeights[half_mask] = K - sum - sum;
		}
	}
}

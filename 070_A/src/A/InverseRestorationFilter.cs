using System;
using ImageGear.Core;

namespace A
{
	internal sealed class InverseRestorationFilter : RestorationFilterBase
	{
		private double threshold;
		public InverseRestorationFilter(ImGearRasterPage page, double[] spreadFunction, int spreadFunctionSize, double threshold) : base(page, spreadFunction, spreadFunctionSize)
		{
			if (threshold >= 0)
			{
				this.threshold = threshold;
				return;
			}
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, EDE.B(1559));
		}

		/// <summary>
		/// Spectrum entries where |H| is below the threshold are set to zero; the rest are divided
		/// by H. A threshold of 0 zeroes only entries where H is zero.
		/// </summary>
		protected override void Restore(double[] imageReal, double[] imageImaginary, double[] spreadReal, double[] spreadImaginary, int count)
		{
			double magnitude, resultReal;
			for (int i = 0; i < count; i++)
			{
				magnitude = Math.Sqrt(spreadReal[i] * spreadReal[i] + spreadImaginary[i] * spreadImaginary[i]);
				if (magnitude < threshold || magnitude == 0)
				{
					imageReal[i] = 0;
					imageImaginary[i] = 0;
					continue;
				}
				else
				{
					// G·conj(H) / |H|² equals G / H. Again, the result is held in a temporary
					// because the imaginary part needs the old real value.
					resultReal = (imageReal[i] * spreadReal[i] + imageImaginary[i] * spreadImaginary[i]) / (magnitude * magnitude);
					imageImaginary[i] = -(imageReal[i] * spreadImaginary[i] - imageImaginary[i] * spreadReal[i]) / (magnitude * magnitude);
					imageReal[i] = resultReal;
				}
			}
		}
	}
}

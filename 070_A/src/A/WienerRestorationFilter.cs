/*
 * Implements Wiener deconvolution for RestorationFilterBase: each spectrum entry G becomes
 * conj(H)·G / (|H|² + K), where H is the spread function's spectrum and K is the constant.
 */
using ImageGear.Core;

namespace A
{
	internal sealed class WienerRestorationFilter : RestorationFilterBase
	{
		private double wienerConstant;
		/// <summary>
		/// Rejects a negative constant through ThrowError with INVALID_ARGUMENT; zero is accepted.
		/// </summary>
		public WienerRestorationFilter(ImGearRasterPage page, double[] spreadFunction, int spreadFunctionSize, double wienerConstant) : base(page, spreadFunction, spreadFunctionSize)
		{
			if (wienerConstant >= 0)
			{
				this.wienerConstant = wienerConstant;
				return;
			}
			ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, EDE.B(1456));
		}

		protected override void Restore(double[] imageReal, double[] imageImaginary, double[] spreadReal, double[] spreadImaginary, int count)
		{
			double resultReal, spreadPower;
			for (int i = 0; i < count; i++)
			{
				// Example: with K = 0 the result is G / H; a larger K damps entries where |H|² is
				// small.
				spreadPower = spreadReal[i] * spreadReal[i] + spreadImaginary[i] * spreadImaginary[i];
				resultReal = (spreadReal[i] * imageReal[i] + spreadImaginary[i] * imageImaginary[i]) / (spreadPower + wienerConstant);
				imageImaginary[i] = (spreadReal[i] * imageImaginary[i] - spreadImaginary[i] * imageReal[i]) / (spreadPower + wienerConstant);
				imageReal[i] = resultReal;
			}
		}
	}
}

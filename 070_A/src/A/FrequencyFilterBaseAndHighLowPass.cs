/*
 * Filters a page in the frequency domain. Apply reads the rows into a double buffer, takes a
 * forward FFT with the centred flag set and multiplies every spectrum entry by a real mask. It
 * then inverts the transform, clamps the result to bytes and writes the rows back into the page.
 * Subclasses fill the mask in BuildFilter by mapping each position through Distance and one of the
 * shared response curves, chosen by FilterBrand. The constructor validates the cutoffs, order and
 * ripple, and the curves read order and rippleFactor from it.
 */
using System;
using ImageGear.Core;
using ImageGear.FreqIP;

namespace A
{
	internal abstract class FrequencyFilterBase
	{
		protected int Width, Height;

		/// <summary>
		/// size is Width * Height * channelCount and sets the length of every buffer Apply
		/// allocates.
		/// </summary>
		private int size, channelCount;

		/// <summary>
		/// Both lie in [0, 1] once the constructor accepts them; the high-pass and low-pass
		/// subclasses pass one cutoff as both values.
		/// </summary>
		protected double HigherCutoff, LowerCutoff;

		/// <summary>
		/// At least 1; used as the exponent 2 * order in Butterworth and Gaussian and as the
		/// polynomial degree in both Chebyshev curves.
		/// </summary>
		private int order;

		protected ImGearFreqIPFilterBrands FilterBrand;
		private ImGearRasterPage page;

		/// <summary>
		/// Lies in [0, 1] and scales the polynomial term in ChebyshevI and ChebyshevII.
		/// </summary>
		private double rippleFactor;
		/// <summary>
		/// Selects how Distance measures position; the constructor sets it to true, matching the
		/// centred forward transform that Apply requests.
		/// </summary>
		private bool centered;

		/// <summary>
		/// Fills filter row by row, Width entries per row, with the gain for each spectrum
		/// position; Apply multiplies the spectrum by it element-wise.
		/// </summary>
		protected abstract void BuildFilter(double[] filter);

		/// <summary>
		/// Reads the dimensions from the page before checking the arguments. Each field is assigned
		/// only in its accepted branch. An out-of-range value goes to ImGearException.ThrowError
		/// with INVALID_ARGUMENT.
		/// </summary>
		public FrequencyFilterBase(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double lowerCutoff, double higherCutoff, int filterOrder, double ripple)
		{
			channelCount = page.DIB.ChannelCount;
			Width = page.DIB.Width;
			Height = page.DIB.Height;
			size = Width * Height * channelCount;
			FilterBrand = filterBrand;
			this.page = page;
			centered = true;

			if (lowerCutoff >= 0 && lowerCutoff <= 1)
			{
				LowerCutoff = lowerCutoff;
			}
			else
			{
				string text = EDE.B(1093) + lowerCutoff.ToString(EDE.B(1004)) + EDE.B(1162);
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, text);
			}

			if (higherCutoff >= 0 && higherCutoff <= 1)
			{
				HigherCutoff = higherCutoff;
			}
			else
			{
				string text = EDE.B(1241) + higherCutoff.ToString(EDE.B(1004)) + EDE.B(1162);
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, text);
			}

			if (filterOrder >= 1)
			{
				order = filterOrder;
			}
			else
			{
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, EDE.B(1312));
			}

			if (ripple >= 0 && ripple <= 1)
			{
				rippleFactor = ripple;
			}
			else
			{
				string text = EDE.B(1405) + ripple.ToString(EDE.B(1004)) + EDE.B(1162);
				ImGearException.ThrowError(ImGearErrorCodes.INVALID_ARGUMENT, text);
			}
		}
		
		public void Apply()
		{
			int i;
			double[] real = new double[size];
			double[] imaginary = new double[size];
			double[] spectrumReal = new double[size];
			double[] spectrumImaginary = new double[size];

			for (i = 0; i < Height; i++)
			{
				var raster = page.DIB.GetRaster(i);
				// Copies Width samples from the raster's offset into row-major position i * Width.
				Array.Copy(raster.Content, raster.Offset, real, i * Width, Width);
			}

			// The pixel input is real, so the imaginary part starts at zero.
			Array.Clear(imaginary, 0, imaginary.Length);

			// The forward pass uses UNITY scaling and the inverse pass below uses N scaling; the
			// last two arguments give the grid as Width by Height.
			FourierTransform.Transform(real, imaginary, spectrumReal, spectrumImaginary, TransformDirection.Forward, ImGearFFTScalingMethods.UNITY, true, Width, Height);

			double[] filter = new double[size];

			BuildFilter(filter);

			// The mask is real and non-negative for every curve, so scaling both parts by the same
			// factor changes the magnitude and keeps the phase.
			for (i = 0; i < size; i++)
			{
				spectrumReal[i] *= filter[i];
				spectrumImaginary[i] *= filter[i];
			}

			FourierTransform.Transform(spectrumReal, spectrumImaginary, real, imaginary, TransformDirection.Inverse, ImGearFFTScalingMethods.N, true, Width, Height);

			byte[] pixels = new byte[size];

			// Values outside 0..255 after the inverse are saturated rather than wrapped.
			ClampToBytes(real, pixels, size);

			for (i = 0; i < Height; i++)
			{
				var raster = page.DIB.GetRaster(i);
				Array.Copy(pixels, i * Width, raster.Content, raster.Offset, Width);
			}
		}

		/// <summary>
		/// Brick-wall response: gain 1 up to and including a normalised value of 1, and 0 beyond
		/// it.
		/// </summary>
		protected double Ideal(double value)
		{
			if (value <= 1)
			{
				return 1;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Gain is 1 at value 0 and falls as the value passes 1, more steeply at higher order; at
		/// value 1 it is sqrt(1/2) for any order.
		/// </summary>
		protected double Butterworth(double value)
		{
			return Math.Sqrt(1 / (1 + Math.Pow(value, 2 * order)));
		}

		/// <summary>
		/// Gain is exp(-k * value^(2 * order)) with the fixed k below. It is 1 at value 0,
		/// decreases as the value grows, and drops more steeply past 1 at higher order.
		/// </summary>
		protected double Gaussian(double value)
		{
			double result = Math.Pow(value, (double)(2 * order));
			result = Math.Exp(-0.34657359027997264 * result);
			return result;
		}

		/// <summary>
		/// Gain is sqrt(1 / (1 + ripple² · T²)), where T is the order-th Chebyshev polynomial of
		/// the value; with ripple 0 the gain is 1 everywhere.
		/// </summary>
		protected double ChebyshevI(double value)
		{
			double result = Chebyshev(value, order);
			result = 1 / (1 + rippleFactor * rippleFactor * (result * result));
			result = Math.Sqrt(result);
			return result;
		}

		/// <summary>
		/// Evaluates the polynomial at 1 / value, so value 0 is handled first and returns full gain
		/// instead of dividing by zero.
		/// </summary>
		protected double ChebyshevII(double value)
		{
			if (value == 0)
			{
				return 1;
			}
			else
			{
				double result = Chebyshev(1.0 / value, order);
				result = 1 / (1 + 1 / (rippleFactor * rippleFactor * (result * result)));
				result = Math.Sqrt(result);
				return result;
			}
		}

		/// <summary>
		/// Recursive Chebyshev polynomial: T0 = 1, T1 = x, Tn = 2x·T(n−1) − T(n−2). Example: degree
		/// 2 at 0.5 gives 2·0.5·0.5 − 1 = −0.5.
		/// </summary>
		protected double Chebyshev(double value, int degree)
		{
			if (degree <= 0)
			{
				return 1;
			}
			if (degree == 1)
			{
				return value;
			}
			return 2 * value * Chebyshev(value, degree - 1) - Chebyshev(value, degree - 2);
		}

		/// <summary>
		/// Normalises by half the width and height, so an edge midpoint is 1 and a corner is
		/// sqrt(2). Centred mode measures from (Width/2, Height/2); otherwise it measures from the
		/// nearest corner, treating the grid as wrapping. Example, centred, Width 8, Height 4,
		/// point (6, 1): dx = 2/4 = 0.5, dy = 1/2 = 0.5, distance ≈ 0.707.
		/// </summary>
		protected double Distance(double x, double y)
		{
			double dx, dy;
			if (centered)
			{
				if (x < (double)Width / 2)
				{
					dx = (double)Width / 2 - x;
				}
				else
				{
					dx = x - (double)Width / 2;
				}
				if (y < (double)Height / 2)
				{
					dy = (double)Height / 2 - y;
				}
				else
				{
					dy = y - (double)Height / 2;
				}
			}
			else
			{
				if (x < (double)Width / 2)
				{
					dx = x;
				}
				else
				{
					dx = (double)Width - x;
				}
				if (y < (double)Height / 2)
				{
					dy = y;
				}
				else
				{
					dy = (double)Height - y;
				}
			}
			dx /= (double)Width / 2;
			dy /= (double)Height / 2;
			return Math.Sqrt(dx * dx + dy * dy);
		}

		/// <summary>
		/// Values below 0 become 0 and values above 255 become 255; values in between are truncated
		/// toward zero, so 12.9 becomes 12.
		/// </summary>
		protected void ClampToBytes(double[] source, byte[] target, int count)
		{
			for (int i = 0; i < count; i++)
			{
				if (source[i] < 0)
				{
					target[i] = 0;
					continue;
				}
				else if (source[i] > 255)
				{
					target[i] = 255;
					continue;
				}
				else
				{
					target[i] = (byte)source[i];
				}
			}
		}
	}

	/// <summary>
	/// Passes its single cutoff as both bounds; the mask reads LowerCutoff.
	/// </summary>
	internal sealed class HighPassFrequencyFilter : FrequencyFilterBase
	{
		public HighPassFrequencyFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double cutoff, int filterOrder, double ripple) : base(page, filterBrand, cutoff, cutoff, filterOrder, ripple)
		{
		}

		/// <summary>
		/// Each brand fills the reused row buffer completely before copying it into the mask. A
		/// position with Distance 0 always gets gain 0. A brand not listed in the switch leaves the
		/// mask at zero.
		/// </summary>
		protected override void BuildFilter(double[] filter)
		{
			int i, j;
			double distance, scaled;
			double[] row = new double[Width];

			switch (FilterBrand)
			{
				case ImGearFreqIPFilterBrands.IDEAL:
					for (i = 0; i < Height; i++)
					{
						for (j = 0; j < Width; j++)
						{
							distance = Distance(j, i);
							if (distance == 0)
							{
								row[j] = 0;
							}
							else
							{
								// MapFrequency yields small values far from the centre and large
								// values near it, so a low-pass curve applied to them passes high
								// frequencies.
								scaled = MapFrequency(distance);
								row[j] = Ideal(scaled);
							}
						}

						Array.Copy(row, 0, filter, i * Width, Width);
					}
					break;
				case ImGearFreqIPFilterBrands.BUTTERWORTH:
					for (i = 0; i < Height; i++)
					{
						for (j = 0; j < Width; j++)
						{
							distance = Distance(j, i);
							if (distance == 0)
							{
								row[j] = 0;
							}
							else
							{
								scaled = MapFrequency(distance);
								row[j] = Butterworth(scaled);
							}
						}

						Array.Copy(row, 0, filter, i * Width, Width);
					}
					break;
				case ImGearFreqIPFilterBrands.GAUSSIAN:
					for (i = 0; i < Height; i++)
					{
						for (j = 0; j < Width; j++)
						{
							distance = Distance(j, i);
							if (distance == 0)
							{
								row[j] = 0;
							}
							else
							{
								// Gaussian uses LowerCutoff / distance instead of MapFrequency.
								// The value is 1 at a distance equal to the cutoff, and above 1,
								// with gain near 0, inside it. Outside it the value is below 1 and
								// the gain rises toward 1.
								scaled = LowerCutoff / distance;
								row[j] = Gaussian(scaled);
							}
						}

						Array.Copy(row, 0, filter, i * Width, Width);
					}
					break;
				case ImGearFreqIPFilterBrands.CHEBYSHEV_I:
					for (i = 0; i < Height; i++)
					{
						for (j = 0; j < Width; j++)
						{
							distance = Distance(j, i);
							if (distance == 0)
							{
								row[j] = 0;
							}
							else
							{
								scaled = MapFrequency(distance);
								row[j] = ChebyshevI(scaled);
							}
						}

						Array.Copy(row, 0, filter, i * Width, Width);
					}
					break;
				case ImGearFreqIPFilterBrands.CHEBYSHEV_II:
					for (i = 0; i < Height; i++)
					{
						for (j = 0; j < Width; j++)
						{
							distance = Distance(j, i);
							if (distance == 0)
							{
								row[j] = 0;
							}
							else
							{
								scaled = MapFrequency(distance);
								row[j] = ChebyshevII(scaled);
							}
						}

						Array.Copy(row, 0, filter, i * Width, Width);
					}
					break;
			}
		}

		/// <summary>
		/// Computes |(c·√2 − d²) / ((√2 − c)·d)| for cutoff c and distance d. Example with c = 0.5:
		/// d = 1 gives |0.707 − 1| / 0.914 ≈ 0.32, so Ideal passes it. d = 0.2 gives 0.667 / 0.183
		/// ≈ 3.65, so Ideal blocks it.
		/// </summary>
		private double MapFrequency(double distance)
		{
			if (distance == 0)
			{
				return 0;
			}
			double root = Math.Sqrt(2);
			double scaledCutoff = LowerCutoff * root, span = root - LowerCutoff;
			return Math.Abs((scaledCutoff - distance * distance) / (span * distance));
		}
	}

	/// <summary>
	/// Builds the mask by evaluating the chosen curve at Distance / HigherCutoff, so the gain
	/// depends on position relative to the cutoff radius.
	/// </summary>
	internal sealed class LowPassFrequencyFilter : FrequencyFilterBase
	{
		public LowPassFrequencyFilter(ImGearRasterPage page, ImGearFreqIPFilterBrands filterBrand, double cutoff, int filterOrder, double ripple) : base(page, filterBrand, cutoff, cutoff, filterOrder, ripple)
		{
		}

		protected override void BuildFilter(double[] filter)
		{
			Func<double, double> response;

			// An unlisted brand returns before filling, which leaves the mask at zero.
			switch (FilterBrand)
			{
				case ImGearFreqIPFilterBrands.IDEAL:
					response = Ideal;
					break;
				case ImGearFreqIPFilterBrands.BUTTERWORTH:
					response = Butterworth;
					break;
				case ImGearFreqIPFilterBrands.GAUSSIAN:
					response = Gaussian;
					break;
				case ImGearFreqIPFilterBrands.CHEBYSHEV_I:
					response = ChebyshevI;
					break;
				case ImGearFreqIPFilterBrands.CHEBYSHEV_II:
					response = ChebyshevII;
					break;
				default:
					return;
			}

			double[] row = new double[Width];

			for (int i = 0; i < Height; i++)
			{
				for (int j = 0; j < Width; j++)
				{
					// Example, Ideal with cutoff 0.5: distance 0.4 gives 0.8 and gain 1, while
					// distance 0.6 gives 1.2 and gain 0. At the centre the value is 0, which
					// ChebyshevII handles in its own branch.
					row[j] = response(Distance(j, i) / HigherCutoff);
				}

				Array.Copy(row, 0, filter, i * Width, Width);
			}
		}
	}
}

using System;
using ImageGear.Core;

namespace ImageGear.Processing
{
	/// <summary>
	/// The steps that turn a camera RAW image into an sRGB one, as the DNG specification describes them: black
	/// levels off the sensor data, the white point of a camera neutral, the camera-to-RGB matrix for a white point
	/// (the two calibration matrices interpolated by colour temperature, adapted to D50 and taken to linear sRGB),
	/// the exposure and shadows tone curve and the sRGB gamma curve.
	/// The colour matrices map XYZ to the camera's channels (one row per camera channel, three columns), with the
	/// camera calibration and analog balance already applied; the second one may be null.
	/// </summary>
	public static class ImGearCameraRawProcessing
	{
		// The chromaticity of D50, where the iteration for a white point starts.
		private static readonly ImGearDoublePoint D50 = new ImGearDoublePoint(0.3457, 0.3585);

		// XYZ of the D50 white (Y = 1).
		private static readonly double[] D50XYZ = new double[] { 0.9642, 1.0, 0.8249 };

		// The Bradford cone response matrix, for the chromatic adaptation from a white point to D50.
		private static readonly double[,] Bradford = new double[,]
		{
			{ 0.8951, 0.2664, -0.1614 },
			{ -0.7502, 1.7135, 0.0367 },
			{ 0.0389, -0.0685, 1.0296 },
		};

		// XYZ (D50) to linear sRGB (the sRGB primaries, Bradford-adapted to D50).
		private static readonly double[,] XYZD50ToSRGB = new double[,]
		{
			{ 3.1338561, -1.6168667, -0.4906146 },
			{ -0.9787684, 1.9161415, 0.0334540 },
			{ 0.0719453, -0.2289914, 1.4052427 },
		};

		/// <summary>
		/// Subtracts the black levels from the one-channel sensor data inside area: the repeated pattern (from the
		/// area's top left corner), the per-column and the per-row deltas; values do not go below 0.
		/// </summary>
		internal static void C(ImGearRasterPage page, A.CameraRawBlackLevels blackLevels, ImGearRectangle area)
		{
			if (blackLevels.A == null && blackLevels.B == null && blackLevels.C == null)
				return;
			int top = Math.Max(area.Top, 0);
			int left = Math.Max(area.Left, 0);
			int bottom = Math.Min(area.Top + area.Height, page.DIB.Height);
			int right = Math.Min(area.Left + area.Width, page.DIB.Width);
			for (int row = top; row < bottom; row++)
			{
				ImGearArrayRef raster = page.DIB.GetRaster(row);
				for (int column = left; column < right; column++)
				{
					double black = 0;
					if (blackLevels.A != null)
						black += blackLevels.A[(row - top) % blackLevels.A.GetLength(0), (column - left) % blackLevels.A.GetLength(1)];
					if (blackLevels.B != null && column - left < blackLevels.B.Length)
						black += blackLevels.B[column - left];
					if (blackLevels.C != null && row - top < blackLevels.C.Length)
						black += blackLevels.C[row - top];
					if (raster.Content is short[])
					{
						short[] samples = (short[])raster.Content;
						int value = (ushort)samples[raster.Offset + column];
						samples[raster.Offset + column] = (short)Math.Max(0, value - (int)Math.Round(black));
					}
					else if (raster.Content is byte[])
					{
						byte[] samples = (byte[])raster.Content;
						samples[raster.Offset + column] = (byte)Math.Max(0, samples[raster.Offset + column] - (int)Math.Round(black));
					}
				}
			}
		}

		/// <summary>
		/// The white point (chromaticity) of the light under which the camera saw cameraNeutral (its values for a
		/// neutral grey, the DNG AsShotNeutral): found by iteration, since the matrix to use depends on the white
		/// point itself.
		/// </summary>
		public static ImGearDoublePoint CalculateWhitePoint(IGDoubleMatrix colorMatrix1, ImGearIlluminant illuminant1, IGDoubleMatrix colorMatrix2, ImGearIlluminant illuminant2, double[] cameraNeutral)
		{
			ImGearDoublePoint white = D50;
			for (int pass = 0; pass < 30; pass++)
			{
				IGDoubleMatrix xyzToCamera = Interpolate(colorMatrix1, illuminant1, colorMatrix2, illuminant2, white);
				double[] xyz = xyzToCamera.PseudoInverse() * cameraNeutral;
				double sum = xyz[0] + xyz[1] + xyz[2];
				if (sum <= 0)
					break;
				ImGearDoublePoint next = new ImGearDoublePoint(xyz[0] / sum, xyz[1] / sum);
				bool settled = Math.Abs(next.X - white.X) < 1e-7 && Math.Abs(next.Y - white.Y) < 1e-7;
				white = next;
				if (settled)
					break;
			}
			return white;
		}

		public static ImGearDoublePoint CalculateWhitePoint(double[,] colorMatrix1, ImGearIlluminant illuminant1, double[,] colorMatrix2, ImGearIlluminant illuminant2, double[] cameraNeutral)
		{
			return CalculateWhitePoint(new IGDoubleMatrix(colorMatrix1), illuminant1, colorMatrix2 == null ? null : new IGDoubleMatrix(colorMatrix2), illuminant2, cameraNeutral);
		}

		/// <summary>
		/// The matrix from the camera's channels to linear sRGB (three rows, one column per camera channel) under
		/// the light of the white point: the camera's neutral for that white comes out as sRGB white (1, 1, 1).
		/// </summary>
		public static double[,] CalculateCameraToRGBMatrix(IGDoubleMatrix colorMatrix1, ImGearIlluminant illuminant1, IGDoubleMatrix colorMatrix2, ImGearIlluminant illuminant2, ImGearDoublePoint whitePoint)
		{
			IGDoubleMatrix xyzToCamera = Interpolate(colorMatrix1, illuminant1, colorMatrix2, illuminant2, whitePoint);
			double[] whiteXYZ = ToXYZ(whitePoint);

			// The camera's values for the white, scaled so that the largest is 1 (a clipped highlight).
			double[] neutral = xyzToCamera * whiteXYZ;
			double scale = 0;
			for (int i = 0; i < neutral.Length; i++)
				scale = Math.Max(scale, neutral[i]);
			if (scale <= 0)
				scale = 1;

			IGDoubleMatrix cameraToXYZ = xyzToCamera.PseudoInverse() * scale;
			IGDoubleMatrix cameraToRGB = new IGDoubleMatrix(XYZD50ToSRGB) * Adaptation(whiteXYZ) * cameraToXYZ;
			return cameraToRGB.GetValues();
		}

		public static double[,] CalculateCameraToRGBMatrix(double[,] colorMatrix1, ImGearIlluminant illuminant1, double[,] colorMatrix2, ImGearIlluminant illuminant2, ImGearDoublePoint whitePoint)
		{
			return CalculateCameraToRGBMatrix(new IGDoubleMatrix(colorMatrix1), illuminant1, colorMatrix2 == null ? null : new IGDoubleMatrix(colorMatrix2), illuminant2, whitePoint);
		}

		/// <summary>
		/// The tone curve on bitsPerChannel-bit values: exposure in stops (a positive one brightens, the values
		/// reaching white 2^exposure times sooner; a negative one darkens), shadows the black clipping point in
		/// thousandths of the range.
		/// </summary>
		public static ImGearLUT BuildToneLUT(int bitsPerChannel, double shadows, double exposure)
		{
			ImGearLUT lut = new ImGearFullLUT(bitsPerChannel, false, bitsPerChannel, false);
			int maximum = (1 << bitsPerChannel) - 1;
			double white = 1.0 / Math.Pow(2, Math.Max(exposure, 0));
			double black = Math.Min(Math.Max(shadows * 0.001, 0), white * 0.5);
			double gain = Math.Pow(2, Math.Min(exposure, 0));
			for (int index = 0; index <= maximum; index++)
			{
				double value = (double)index / maximum;
				value = Math.Min(Math.Max((value - black) / (white - black), 0), 1) * gain;
				lut[index] = (int)Math.Round(value * maximum);
			}
			return lut;
		}

		/// <summary>The sRGB transfer curve (linear values to gamma-encoded ones) on bitsPerChannel-bit values.</summary>
		public static ImGearLUT BuildSRGBGammaLUT(int bitsPerChannel)
		{
			ImGearLUT lut = new ImGearFullLUT(bitsPerChannel, false, bitsPerChannel, false);
			int maximum = (1 << bitsPerChannel) - 1;
			for (int index = 0; index <= maximum; index++)
			{
				double value = (double)index / maximum;
				value = value <= 0.0031308 ? 12.92 * value : 1.055 * Math.Pow(value, 1 / 2.4) - 0.055;
				lut[index] = (int)Math.Round(Math.Min(Math.Max(value, 0), 1) * maximum);
			}
			return lut;
		}

		// The XYZ-to-camera matrix for a white point: the two calibration matrices weighted by inverse colour
		// temperature between their illuminants' temperatures (the nearer one only, outside them).
		private static IGDoubleMatrix Interpolate(IGDoubleMatrix colorMatrix1, ImGearIlluminant illuminant1, IGDoubleMatrix colorMatrix2, ImGearIlluminant illuminant2, ImGearDoublePoint whitePoint)
		{
			double temperature1 = ImGearWhiteBalance.GetIlluminantTemperature(illuminant1);
			double temperature2 = ImGearWhiteBalance.GetIlluminantTemperature(illuminant2);
			if (colorMatrix2 == null || temperature1 <= 0 || temperature2 <= 0 || temperature1 == temperature2)
				return colorMatrix1;
			double temperature = new ImGearWhiteBalance(whitePoint).Temperature;
			if (temperature <= 0)
				return colorMatrix1;
			double weight = (1 / temperature - 1 / temperature2) / (1 / temperature1 - 1 / temperature2);
			weight = Math.Min(Math.Max(weight, 0), 1);
			return colorMatrix1 * weight + colorMatrix2 * (1 - weight);
		}

		// XYZ (Y = 1) of a chromaticity.
		private static double[] ToXYZ(ImGearDoublePoint white)
		{
			return new double[] { white.X / white.Y, 1, (1 - white.X - white.Y) / white.Y };
		}

		// The Bradford adaptation from the white to D50.
		private static IGDoubleMatrix Adaptation(double[] whiteXYZ)
		{
			IGDoubleMatrix bradford = new IGDoubleMatrix(Bradford);
			double[] source = bradford * whiteXYZ;
			double[] target = bradford * D50XYZ;
			IGDoubleMatrix scale = new IGDoubleMatrix(3, 3);
			for (int i = 0; i < 3; i++)
				scale.SetElem(i, i, target[i] / source[i]);
			return bradford.Inverse() * scale * bradford;
		}
	}
}

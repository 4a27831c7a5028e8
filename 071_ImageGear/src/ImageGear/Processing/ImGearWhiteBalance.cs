using System;
using ImageGear.Core;

namespace ImageGear.Processing
{

	/// <summary>
	/// Holds a color temperature in Kelvin and a tint. Both are converted to and from a white point
	/// through a table of isotemperature lines indexed by mired, where mired = 1e6 / Kelvin.
	/// </summary>
	public sealed class ImGearWhiteBalance
	{
		/// <summary>
		/// ImGearWhiteBalance class constructor
		/// </summary>
		/// <param name="temperature"> Temperature</param>
		/// <param name="tint"> Tint</param>
		public ImGearWhiteBalance(double temperature, double tint) 
		{
			this.temperature = temperature;
			this.tint = tint;
		}

		/// <summary>
		/// ImGearWhiteBalance class constructor
		/// </summary>
		/// <param name="whitePoint"> White point </param>
		public ImGearWhiteBalance(ImGearDoublePoint whitePoint) 
		{  
			// Maps the chromaticity x,y to the CIE 1960 u,v: u = 4x/(3-2x+12y) and v =
			// 6y/(3-2x+12y), written here with halved terms.
			double k = 2 * whitePoint.X / ((1.5 - whitePoint.X) + 6 * whitePoint.Y);
			double l = 3 * whitePoint.Y / ((1.5 - whitePoint.X) + 6 * whitePoint.Y);

			int i;

			double di_2 = 0;
			double g_2 = 0;
			double gx = 0;
			
			const double r = 1000000; //1e6

			// Walks along the table until the signed distance from (k,l) to the isotemperature
			// line changes sign. If no sign change is found, it stops at the last entry, 30.
			for (i = 1; i <= 30; i++) 
			{
				double gxi_1 = 1;
				double gi_1 = points[i].Slope;
				double fi_1 = Math.Sqrt(1 + gi_1 * gi_1);
				gxi_1 /= fi_1;
				gi_1 /= fi_1;

				double di = k - points[i].ChromaX;
				// This is the distance measured perpendicular to the normalized line direction at
				// point i.
				double now_delta = - di * gi_1 + (l - points[i].ChromaY) * gxi_1;

				if (now_delta <= 0 || i == 30) 
				{
					if (now_delta > 0)
						now_delta = 0;
					now_delta = -now_delta;

					double w;
					if (i == 1) 
					{
						w = 0;
					}
					else 
					{
						// The distances at the two neighbouring lines give the interpolation
						// weight between entries i-1 and i.
						w = now_delta / (di_2 + now_delta);
					}

					// Interpolating in mired before taking the reciprocal gives Kelvin. For
					// example, 200 mired becomes 5000 K.
					temperature = r / (points[i - 1].Mired * w + points[i].Mired * (1 - w));

					di = k - (points[i - 1].ChromaX * w + points[i].ChromaX * (1 - w));
					
					double dj = l - (points[i - 1].ChromaY * w + points[i].ChromaY * (1 - w));

					gxi_1 = gxi_1 * (1 - w) + gx * w;
					gi_1 = gi_1 * (1 - w) + g_2 * w;

					fi_1 = Math.Sqrt(gxi_1 * gxi_1 + gi_1 * gi_1);
					gxi_1 /= fi_1;
					gi_1 /= fi_1;
				
					// The offset along the interpolated line is scaled by -3000. GetWhiteXY
					// divides by -3000 to undo this.
					tint = (di * gxi_1 + dj * gi_1) * (-3000.0);   
					return;
				}

				di_2 = now_delta;
				gx = gxi_1;
				g_2 = gi_1;
			}
		}

		/// <summary>
		/// Constructor of ImGearWhiteBalance
		/// </summary>
		/// <param name="preset"> Preset</param>
		public ImGearWhiteBalance(ImGearWhiteBalancePreset preset) 
		{
			// A preset not listed here leaves temperature and tint at 0.
			switch (preset)
			{
				case ImGearWhiteBalancePreset.Daylight:
				{
					this.temperature = 5500;
					this.tint = 10;
					break;
				}

				case ImGearWhiteBalancePreset.Cloudy:
				{
					this.temperature = 6500;
					this.tint = 10;
					break;
				}

				case ImGearWhiteBalancePreset.Shade:
				{
					this.temperature = 7500;
					this.tint = 10;
					break;
				}

				case ImGearWhiteBalancePreset.Tungsten:
				{
					this.temperature = 2850;
					this.tint = 0;
					break;
				}

				case ImGearWhiteBalancePreset.Fluorescent:
				{
					this.temperature = 3800;
					this.tint = 21;
					break;
				}

				case ImGearWhiteBalancePreset.Flash:
				{
					this.temperature = 5500;
					this.tint = 0;
					break;
				}
			}
		}

		/// <summary>
		/// The temperature to set
		/// </summary>
		public double Temperature
		{
			get
			{
				return this.temperature;
			}

			set
			{
				this.temperature = value;
			}
		}

		/// <summary>
		/// The tint to set
		/// </summary>
		public double Tint
		{
			get
			{
				return this.tint;
			}

			set
			{
				this.tint = value;
			}
		}

		/// <summary>
		/// Return the White Point as XY coordinates on the CIE diagram of this Temperature & Tint 
		/// mixture
		/// </summary>
		/// <returns>The White Point as XY coordinates on the CIE diagram of this Temperature & Tint 
		/// mixture</returns>
		public ImGearDoublePoint GetWhiteXY() 
		{
			ImGearDoublePoint whitePoint = new ImGearDoublePoint(0, 0);
			const double r = 1000000; //1e6

			// A temperature of 0 makes ji infinite, which sends the search to the last segment.
			double ji = r / this.temperature;
			double jj = this.tint * (1.0 / -3000.0);

			int i;
			for (i = 0; i <= 29; i++) 
			{
				// Picks the first segment whose upper mired exceeds ji. For 5000 K, ji is 200, so
				// i is 14 and w is (225-200)/25 = 1, which uses entry 14 exactly. Beyond 600
				// mired, the last segment is used with a negative w, so the table is extrapolated.
				if (ji < points[i + 1].Mired || i == 29) 
				{
					double w = (points[i + 1].Mired - ji) / (points[i + 1].Mired - points[i].Mired);
					double di = points[i].ChromaX * w + points[i + 1].ChromaX * (1 - w);
					double dj = points[i].ChromaY * w + points[i + 1].ChromaY * (1 - w);
					double gxi_1 = 1, gi_1 = points[i].Slope, gxi = 1, gi = points[i + 1].Slope;
					double fi_1 = Math.Sqrt(1 + gi_1 * gi_1), fi = Math.Sqrt(1 + gi * gi);
					gxi_1 /= fi_1; gi_1 /= fi_1; gxi /= fi; gi /= fi;
					double gx = gxi_1 * w + gxi * (1 - w);
					double g_2 = gi_1 * w + gi * (1 - w);
					double length = Math.Sqrt(gx * gx + g_2 * g_2);
					gx /= length;
					g_2 /= length;
					// The tint moves the point along the unit direction of the interpolated
					// isotemperature line.
					di += gx * jj;
					dj += g_2 * jj;
					// Converts u,v back to x,y: x = 1.5u/(u-4v+2) and y = v/(u-4v+2).
					whitePoint.X = 1.5 * di / (di - 4.0 * dj + 2.0);
					whitePoint.Y = dj / (di - 4.0 * dj + 2.0);
					break;
				}
			}
			return whitePoint;
		}

		/// <summary>
		/// Returns color temperature (in degrees of Kelvin) corresponding to 
		/// the specified illuminant. If the specified illuminant is not in 
		/// the temperature range, returns 0.
		/// </summary>
		/// <param name="illuminant">Name of the illuminant.</param>
		/// <returns>Color temperature corresponding to the input arguments. </returns>
		internal static double GetIlluminantTemperature(ImGearIlluminant illuminant) 
		{
			// An illuminant not listed returns 0.
			switch (illuminant)
			{
				case ImGearIlluminant.Tungsten:
				case ImGearIlluminant.StandardA :
					return 2850;
				
				case ImGearIlluminant.ISOStudioTungsten: 
					return 3200;
				
				case ImGearIlluminant.D50: 
					return 5000;

				case ImGearIlluminant.Daylight: 
				case ImGearIlluminant.Flash: 
				case ImGearIlluminant.FineWeather: 
				case ImGearIlluminant.StandardB:
				case ImGearIlluminant.D55: 
					return 5500;

				case ImGearIlluminant.CloudyWeather: 
				case ImGearIlluminant.StandardC: 
				case ImGearIlluminant.D65: 
					return 6500;

				case ImGearIlluminant.Shade: 
				case ImGearIlluminant.D75: 
					return 7500;

				case ImGearIlluminant.DaylightFluorescent: 
					return 6400;

				case ImGearIlluminant.DayWhiteFluorescent: 
					return 5000;

				case ImGearIlluminant.Fluorescent:
				case ImGearIlluminant.CoolWhiteFluorescent:	
					return 4200;

				case ImGearIlluminant.WhiteFluorescent: 
					return 3450;

				default:
					return 0;
			}
		}

		/// <summary>
		/// A private structure for point in Kelvin spec
		/// </summary>
		private struct ChromaticityPoint 
		{
			public double Mired, ChromaX, ChromaY, Slope;	//the points for the Kelvin (color) system

			/// <summary>
			/// The constructor to be used for creating point in Kelvin spec
			/// </summary>
			/// <param name="mired">Reciprocal temperature of the point</param>
			/// <param name="chromaX">First chromaticity coordinate</param>
			/// <param name="chromaY">Second chromaticity coordinate</param>
			/// <param name="slope">Slope of the isotemperature line</param>
			public ChromaticityPoint(double mired, double chromaX, double chromaY, double slope)
			{
				this.Mired = mired;
				this.ChromaX = chromaX;
				this.ChromaY = chromaY;
				this.Slope = slope;
			}
		}

		private double temperature, tint;		//the main fields for white balance
		/// <summary>
		/// The mired values must ascend, because both search loops rely on that order.
		/// </summary>
		private ChromaticityPoint[] points = new ChromaticityPoint[]
		{
			new ChromaticityPoint(0, 0.18006, 0.26352, -0.24341),
			new ChromaticityPoint(10, 0.18066, 0.26589, -0.25479),
			new ChromaticityPoint(20, 0.18133, 0.26846, -0.26876),
			new ChromaticityPoint(30, 0.18208, 0.27119, -0.28539),
			new ChromaticityPoint(40, 0.18293, 0.27407, -0.30470),
			new ChromaticityPoint(50, 0.18388, 0.27709, -0.32675),
			new ChromaticityPoint(60, 0.18494, 0.28021, -0.35156),
			new ChromaticityPoint(70, 0.18611, 0.28342, -0.37915),
			new ChromaticityPoint(80, 0.18740, 0.28668, -0.40955),
			new ChromaticityPoint(90, 0.18880, 0.28997, -0.44278),
			new ChromaticityPoint(100, 0.19032, 0.29326, -0.47888),
			new ChromaticityPoint(125, 0.19462, 0.30141, -0.58204),
			new ChromaticityPoint(150, 0.19962, 0.30921, -0.70471),
			new ChromaticityPoint(175, 0.20525, 0.31647, -0.84901),
			new ChromaticityPoint(200, 0.21142, 0.32312, -1.0182),
			new ChromaticityPoint(225, 0.21807, 0.32909, -1.2168),
			new ChromaticityPoint(250, 0.22511, 0.33439, -1.4512),
			new ChromaticityPoint(275, 0.23247, 0.33904, -1.7298),
			new ChromaticityPoint(300, 0.24010, 0.34308, -2.0637),
			new ChromaticityPoint(325, 0.24792, 0.34655, -2.4681),
			new ChromaticityPoint(350, 0.25591, 0.34951, -2.9641),
			new ChromaticityPoint(375, 0.26400, 0.35200, -3.5814),
			new ChromaticityPoint(400, 0.27218, 0.35407, -4.3633),
			new ChromaticityPoint(425, 0.28039, 0.35577, -5.3762),
			new ChromaticityPoint(450, 0.28863, 0.35714, -6.7262),
			new ChromaticityPoint(475, 0.29685, 0.35823, -8.5955),
			new ChromaticityPoint(500, 0.30505, 0.35907, -11.324),
			new ChromaticityPoint(525, 0.31320, 0.35968, -15.628),
			new ChromaticityPoint(550, 0.32129, 0.36011, -23.325),
			new ChromaticityPoint(575, 0.32931, 0.36038, -40.770),
			new ChromaticityPoint(600, 0.33724, 0.36051, -116.45)};
	}
}

/*
 * Per-pixel converters that turn one sample of a color space into three output bytes in blue,
 * green, red order: every Convert writes red at destinationOffset + 2, green at + 1 and blue at
 * destinationOffset. Each class passes its color space ID to ConverterBase or CachedConverter and
 * overrides Convert, and ConverterBase.CreateConverter picks among the ConverterBase ones by ID.
 * The integer converters scale by 1000 or 255 and saturate through the base ClampToByte overloads,
 * while IHS, HLS and LAB work in doubles. The two alpha converters read the base FillColor, so it
 * must be set before Convert runs.
 */
using System;
using ImageGear.Core;

namespace ColorSpaces
{
	internal class RgbaConverter : Conversion.ConverterBase
	{
		public RgbaConverter()
			: base(ImGearColorSpaceIDs.RGBA)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// Straight alpha: each channel is source * alpha + fill * (255 - alpha), and the added
			// 128 makes the division by 255 round. Alpha 255 returns the source and alpha 0
			// returns FillColor; alpha 128 with source 255 over fill 0 gives (128 + 32640) / 255 =
			// 128.
			uint alpha = source[sourceOffset + 3];
			uint inverse = 255 - alpha;
			destination[destinationOffset + 2] = (byte)((128 + inverse * FillColor.Red + alpha * source[sourceOffset]) / 255);
			destination[destinationOffset + 1] = (byte)((128 + inverse * FillColor.Green + alpha * source[sourceOffset + 1]) / 255);
			destination[destinationOffset] = (byte)((128 + inverse * FillColor.Blue + alpha * source[sourceOffset + 2]) / 255);
		}
	}

	internal class PremultipliedRgbaConverter : Conversion.ConverterBase
	{
		public PremultipliedRgbaConverter()
			: base(ImGearColorSpaceIDs.RGBPA)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// The source color is taken as already scaled by alpha, so only the fill share is
			// scaled and added, and the sum can pass 255 and is clamped. Source 200 at alpha 128
			// over fill 255 gives 200 + (128 + 127 * 255) / 255 = 327, clamped to 255.
			uint inverse = 255u - source[sourceOffset + 3];
			destination[destinationOffset + 2] = ClampToByte((uint)(source[sourceOffset] + (128 + inverse * FillColor.Red) / 255));
			destination[destinationOffset + 1] = ClampToByte((uint)(source[sourceOffset + 1] + (128 + inverse * FillColor.Green) / 255));
			destination[destinationOffset] = ClampToByte((uint)(source[sourceOffset + 2] + (128 + inverse * FillColor.Blue) / 255));
		}
	}

	internal class GrayConverter : Conversion.ConverterBase
	{
		public GrayConverter()
			: base(ImGearColorSpaceIDs.Gy)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// The single gray sample goes into all three output bytes.
			destination[destinationOffset] = (destination[destinationOffset + 1] = (destination[destinationOffset + 2] = source[sourceOffset]));
		}
	}

	internal class CachedGrayConverter : Conversion.CachedConverter
	{
		public CachedGrayConverter()
			: base(ImGearColorSpaceIDs.Gy)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			destination[destinationOffset] = (destination[destinationOffset + 1] = (destination[destinationOffset + 2] = (byte)(source[sourceOffset] + 128)));
		}
	}

	internal class IhsConverter : Conversion.ConverterBase
	{
		public IhsConverter()
			: base(ImGearColorSpaceIDs.IHS)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			double intensity = source[sourceOffset] / 255.0;
			double hue = App.ByteConversion.MathUtil.A(360.0 * source[sourceOffset + 1] / 255.0);
			double saturation = source[sourceOffset + 2] / 255.0;
			double x = saturation * Math.Cos(hue);
			double y = saturation * Math.Sin(hue);
			// Saturation and hue form a chroma vector (x, y) added to the intensity; with
			// saturation 0 both parts vanish and every channel equals 255 * intensity, a gray.
			double red = 255.0 * (intensity - 0.4082482904639 * x + 1.224744871392 * y);
			double green = 255.0 * (intensity - 0.4082482904639 * x - 1.224744871392 * y);
			double blue = 255.0 * (intensity + 0.8164965809277 * x);
			destination[destinationOffset + 2] = ClampToByte(red);
			destination[destinationOffset + 1] = ClampToByte(green);
			destination[destinationOffset] = ClampToByte(blue);
		}
	}

	internal class YuvConverter : Conversion.ConverterBase
	{
		public YuvConverter()
			: base(ImGearColorSpaceIDs.YUV)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// Chroma bytes are centred on 128 and the coefficients are scaled by 1000 to stay in
			// ints; division truncates toward zero before the clamp. Y 100, U 128, V 200 gives v =
			// 72 and red (100000 + 82080) / 1000 = 182.
			int luma = source[sourceOffset];
			int u = source[sourceOffset + 1] - 128;
			int v = source[sourceOffset + 2] - 128;
			destination[destinationOffset + 2] = ClampToByte((1000 * luma + 1140 * v) / 1000);
			destination[destinationOffset + 1] = ClampToByte((1000 * luma - 394 * u - 581 * v) / 1000);
			destination[destinationOffset] = ClampToByte((1000 * luma + 2028 * u) / 1000);
		}
	}

	internal class YCbCrConverter : Conversion.ConverterBase
	{
		public YCbCrConverter()
			: base(ImGearColorSpaceIDs.YCbCr)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// Same fixed-point scheme as YuvConverter; neutral chroma (Cb = Cr = 128) gives red =
			// green = blue = luma.
			int luma = source[sourceOffset];
			int cb = source[sourceOffset + 1] - 128;
			int cr = source[sourceOffset + 2] - 128;
			destination[destinationOffset + 2] = ClampToByte((1000 * luma + 1402 * cr) / 1000);
			destination[destinationOffset + 1] = ClampToByte((1000 * luma - 344 * cb - 714 * cr) / 1000);
			destination[destinationOffset] = ClampToByte((1000 * luma + 1772 * cb) / 1000);
		}
	}

	internal class YiqConverter : Conversion.ConverterBase
	{
		public YiqConverter()
			: base(ImGearColorSpaceIDs.YIQ)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			int luma = source[sourceOffset];
			int inPhase = source[sourceOffset + 1] - 128;
			int quadrature = source[sourceOffset + 2] - 128;
			destination[destinationOffset + 2] = ClampToByte((1000 * luma + 956 * inPhase + 621 * quadrature) / 1000);
			destination[destinationOffset + 1] = ClampToByte((1000 * luma - 272 * inPhase - 647 * quadrature) / 1000);
			destination[destinationOffset] = ClampToByte((1000 * luma - 1105 * inPhase + 1702 * quadrature) / 1000);
		}
	}

	internal class CmyConverter : Conversion.ConverterBase
	{
		public CmyConverter()
			: base(ImGearColorSpaceIDs.CMY)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// Each channel is the complement of its ink, so cyan 255 gives red 0.
			destination[destinationOffset + 2] = (byte)(255 - source[sourceOffset]);
			destination[destinationOffset + 1] = (byte)(255 - source[sourceOffset + 1]);
			destination[destinationOffset] = (byte)(255 - source[sourceOffset + 2]);
		}
	}

	internal class CmykConverter : Conversion.ConverterBase
	{
		public CmykConverter()
			: base(ImGearColorSpaceIDs.CMYK)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// Each ink is scaled into the range left by black, channel = (255 - K) - ink * (255 -
			// K) / 255, which cannot go below 0. C 128, K 128: 127 - 16256 / 255 = 127 - 63 = 64;
			// K 255 gives 0 for any ink.
			uint inverseBlack = 255u - source[sourceOffset + 3];
			destination[destinationOffset + 2] = ClampToByte(inverseBlack - source[sourceOffset] * inverseBlack / 255);
			destination[destinationOffset + 1] = ClampToByte(inverseBlack - source[sourceOffset + 1] * inverseBlack / 255);
			destination[destinationOffset] = ClampToByte(inverseBlack - source[sourceOffset + 2] * inverseBlack / 255);
		}
	}

	internal class HlsConverter : Conversion.ConverterBase
	{
		public HlsConverter()
			: base(ImGearColorSpaceIDs.HLS)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			double hue = source[sourceOffset] / 255.0 * 360.0;
			double lightness = source[sourceOffset + 1] / 255.0;
			double saturation = source[sourceOffset + 2] / 255.0;
			double upper = ((lightness <= 0.5) ? (lightness * (1.0 + saturation)) : (lightness + saturation - lightness * saturation));
			double lower = 2.0 * lightness - upper;
			// Zero saturation ignores hue: all three bytes take 255 * lightness.
			if (0.0 == saturation)
			{
				destination[destinationOffset + 2] = (destination[destinationOffset + 1] = (destination[destinationOffset] = ClampToByte(255.0 * lightness)));
				return;
			}
			// Red, green and blue sample the hue at +120, 0 and -120 degrees. Hue byte 0 with L =
			// 0.5, S = 1 gives upper 1 and lower 0: red reads 120 (upper, 255), green reads 0
			// (lower, 0), blue reads 240 (lower, 0).
			destination[destinationOffset + 2] = ClampToByte(255.0 * HueToValue(lower, upper, hue + 120.0));
			destination[destinationOffset + 1] = ClampToByte(255.0 * HueToValue(lower, upper, hue));
			destination[destinationOffset] = ClampToByte(255.0 * HueToValue(lower, upper, hue - 120.0));
		}

		private static double HueToValue(double lower, double upper, double hue)
		{
			// Inputs lie between -120 and 480, so one add or subtract of 360 brings them into
			// 0..360.
			if (360.0 <= hue)
			{
				hue -= 360.0;
			}
			else if (0.0 > hue)
			{
				hue += 360.0;
			}
			if (hue < 60.0)
			{
				return lower + (upper - lower) * hue / 60.0;
			}
			if (hue < 180.0)
			{
				return upper;
			}
			if (hue < 240.0)
			{
				return lower + (upper - lower) * (240.0 - hue) / 60.0;
			}
			return lower;
		}
	}

	internal class LabConverter : Conversion.ConverterBase
	{
		public LabConverter()
			: base(ImGearColorSpaceIDs.LAB)
		{
		}

		public override void Convert(byte[] source, int sourceOffset, byte[] destination, int destinationOffset)
		{
			// L is scaled to 0..100; a* and b* are centred on 128 and stretched by 256/255, so
			// byte 0 gives -128.5 and byte 255 gives 127.5.
			double lightness = 100.0 * source[sourceOffset] / 255.0;
			double aStar = (source[sourceOffset + 1] - 128 << 8) / 255.0;
			double bStar = (source[sourceOffset + 2] - 128 << 8) / 255.0;
			double fy = (lightness + 16.0) / 116.0;
			double y = LabToLinear(fy);
			double x = LabToLinear(aStar / 500.0 + fy) * 0.951;
			double z = LabToLinear(fy - bStar / 200.0) * 1.089;
			double red = 3.063 * x - 1.393 * y - 0.476 * z;
			double green = -0.969 * x + 1.876 * y + 0.042 * z;
			double blue = 0.068 * x - 0.229 * y + 1.069 * z;
			// ClampToByte(double) truncates, so 0.5 is added to round. L byte 0 with a* and b*
			// bytes of 128 gives fy = 16/116, LabToLinear returns about 0 and the pixel is black.
			destination[destinationOffset + 2] = ClampToByte(255.0 * red + 0.5);
			destination[destinationOffset + 1] = ClampToByte(255.0 * green + 0.5);
			destination[destinationOffset] = ClampToByte(255.0 * blue + 0.5);
		}

		private static double LabToLinear(double value)
		{
			if (!(value <= 0.206893034423))
			{
				return value * value * value;
			}
			return (value - 0.13793103448275862) / 7.787;
		}
	}
}

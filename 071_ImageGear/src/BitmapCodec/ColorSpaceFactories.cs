/*
 * Color space converters are built as small IPairHandler classes that each factory wraps through
 * VectorTransformFactory. That factory supplies the per-depth loop, which loads three channels
 * into a ColorVector, calls Handle and stores the result. Each handler reads its scale, maxValue,
 * from MathUtil.maxValues indexed by the layout's bit count. The handlers whose second and third
 * channels can be negative also read a centering offset from MathUtil.roundingOffsets. Handle
 * usually divides the input by maxValue to get fractions, applies the color formulas, multiplies
 * back and clamps to 0..maxValue, and it overwrites its input vector, which the caller reloads for
 * every pixel.
 */
using System;
using App.ByteConversion;
using Conversion;

namespace BitmapCodec
{
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from IHS into RGB.
   internal sealed class IhsToRgbFactory
   {
      private IhsToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new IhsToRgbConverter(layout.Bits), layout);
      }

      private class IhsToRgbConverter : IPairHandler
      {
         /// <summary>
         /// Largest channel value for the layout's bit count; used to map channels to the 0..1
         /// range and back.
         /// </summary>
         private double maxValue;

         public IhsToRgbConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            // Channel1 holds hue as a fraction of a full turn, so a stored quarter of maxValue
            // becomes 90 degrees before the conversion to radians.
            input.Channel1 = MathUtil.ToRadians(360d * input.Channel1);
            // Channel2, the saturation, is the radius, so hue and saturation become Cartesian
            // coordinates x and y around the intensity axis.
            double x = input.Channel2 * Math.Cos(input.Channel1);
            double y = input.Channel2 * Math.Sin(input.Channel1);
            // Each output channel is intensity plus a fixed mix of x and y; with zero saturation x
            // and y are 0, and all three outputs equal Channel0.
            output.Channel0 = input.Channel0 - 0.4082482904639 * x + 1.224744871392 * y;
            output.Channel2 = input.Channel0 + 0.8164965809277 * x;
            output.Channel1 = input.Channel0 - 0.4082482904639 * x - 1.224744871392 * y;
            output.MultiplyAll(maxValue);
            // Clamping keeps the later truncating store inside the unsigned range of the element
            // type.
            output.ClampChannels(0d, maxValue);
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from RGB into IHS.
   internal sealed class RgbToIhsFactory
   {
      private RgbToIhsFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new RgbToIhsConverter(layout.Bits), layout);
      }

      private class RgbToIhsConverter : IPairHandler
      {
         private double maxValue;

         public RgbToIhsConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            double x = -0.4082482904639 * input.Channel0 - 0.4082482904639 * input.Channel1 + 0.8164965809277 * input.Channel2;
            double y = 0.4082482904639 * input.Channel0 - 0.4082482904639 * input.Channel1;
            // Intensity is the plain mean of the three normalized channels.
            output.Channel0 = (input.Channel0 + input.Channel1 + input.Channel2) / 3d;
            // Atan2 gives the hue for every x, including 0, and gives hue 0 when both x and y are
            // 0.
            output.Channel1 = MathUtil.ToDegrees(Math.Atan2(y, x)) / 360d;
            // Saturation is the distance of the point (x, y) from the gray axis, so equal input
            // channels give 0.
            output.Channel2 = Math.Sqrt(x * x + y * y);
            output.MultiplyAll(maxValue);
            if (output.Channel0 < 0d)
            {
               output.Channel0 += maxValue;
            }
            // Atan2 returns -180 to 180 degrees, so the scaled hue lies between minus and plus
            // half of maxValue; adding maxValue moves negative hues into the upper half. For
            // example, -90 degrees gives -0.25 * maxValue, which becomes 0.75 * maxValue.
            if (output.Channel1 < 0d)
            {
               output.Channel1 += maxValue;
            }
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from HLS into RGB.
   internal sealed class HlsToRgbFactory
   {
      private HlsToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new HlsToRgbConverter(layout.Bits), layout);
      }

      private class HlsToRgbConverter : IPairHandler
      {
         private double maxValue;

         public HlsToRgbConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            // Channel0 is hue as a fraction of a turn, Channel1 lightness and Channel2 saturation,
            // all in 0..1 after the division.
            double hue = input.Channel0 * 360d;
            // high and low are the top and bottom levels a channel can take; for lightness 0.25
            // and saturation 0.5, high = 0.25 * 1.5 = 0.375 and low = 0.5 - 0.375 = 0.125.
            double high = input.Channel1 <= 0.5 ? input.Channel1 * (1d + input.Channel2) : input.Channel1 + input.Channel2 - input.Channel1 * input.Channel2;
            double low = 2d * input.Channel1 - high;
            // With zero saturation every channel equals the lightness, and the hue is ignored.
            if (0d == input.Channel2)
            {
               output.Channel0 = output.Channel1 = output.Channel2 = input.Channel1;
            }
            else
            {
               // The three channels read the same hue curve at offsets of +120, 0 and -120
               // degrees.
               output.Channel0 = HueToValue(low, high, hue + 120d);
               output.Channel1 = HueToValue(low, high, hue);
               output.Channel2 = HueToValue(low, high, hue - 120d);
            }
            output.MultiplyAll(maxValue);
            output.ClampChannels(0d, maxValue);
         }

         private static double HueToValue(double low, double high, double hue)
         {
            // For input channels within 0..maxValue the hue is in 0..360 shifted by at most 120
            // degrees, so a single wrap brings it back into range.
            if (360d <= hue)
            {
               hue -= 360d;
            }
            else if (0d > hue)
            {
               hue += 360d;
            }
            // The curve ramps from low to high over 0..60 degrees, stays high until 180, ramps
            // back down until 240 and stays low after that; hue 30 gives low + (high - low) * 0.5.
            if (hue < 60d)
            {
               return low + (high - low) * hue / 60d;
            }
            if (hue < 180d)
            {
               return high;
            }
            if (hue < 240d)
            {
               return low + (high - low) * (240d - hue) / 60d;
            }
            return low;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from RGB into HLS.
   internal sealed class RgbToHlsFactory
   {
      private RgbToHlsFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new RgbToHlsConverter(layout.Bits), layout);
      }

      private class RgbToHlsConverter : IPairHandler
      {
         private double maxValue;

         public RgbToHlsConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            double min = Math.Min(input.Channel0, Math.Min(input.Channel1, input.Channel2));
            double max = Math.Max(input.Channel0, Math.Max(input.Channel1, input.Channel2));
            output.Channel0 = 0d;
            output.Channel1 = (max + min) / 2d;
            output.Channel2 = 0d;
            // When all channels are equal the pixel is gray, and hue and saturation stay 0.
            if (max != min)
            {
               // Below mid lightness saturation divides the spread by the sum of max and min, and
               // above it by 2 minus that sum; for max 1 and min 0, lightness is 0.5 and
               // saturation is 1.
               output.Channel2 = output.Channel1 <= 0.5 ? (max - min) / (max + min) : (max - min) / (2d - max - min);
               double delta = max - min;
               // The hue sector comes from whichever channel is largest, checked in channel order,
               // so ties go to the earlier channel. For channels 1, 0.5 and 0 the first branch
               // gives (0.5 - 0) / 1 = 0.5, which is 30 degrees after the multiplication by 60.
               if (input.Channel0 == max)
               {
                  output.Channel0 = (input.Channel1 - input.Channel2) / delta;
               }
               else if (input.Channel1 == max)
               {
                  output.Channel0 = 2d + (input.Channel2 - input.Channel0) / delta;
               }
               else if (input.Channel2 == max)
               {
                  output.Channel0 = 4d + (input.Channel0 - input.Channel1) / delta;
               }
               output.Channel0 *= 60d;
               // Only the first branch can go negative, which happens when Channel2 exceeds
               // Channel1; -0.5 becomes -30 degrees and then 330.
               if (output.Channel0 < 0d)
               {
                  output.Channel0 += 360d;
               }
            }
            // Hue leaves as a fraction of a turn, the form HlsToRgbConverter reads from Channel0.
            output.Channel0 /= 360d;
            output.MultiplyAll(maxValue);
            output.ClampChannels(0d, maxValue);
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from LAB into RGB.
   internal sealed class LabToRgbFactory
   {
      private LabToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new LabToRgbConverter(layout.Bits), layout);
      }

      private class LabToRgbConverter : IPairHandler
      {
         private double maxValue;
         /// <summary>
         /// Centering offset for the a and b channels, taken from MathUtil.roundingOffsets for the
         /// bit count; RgbToLabConverter adds the same offset on the way in.
         /// </summary>
         private double offset;

         public LabToRgbConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
            offset = MathUtil.roundingOffsets[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            // The offset is in stored units, so it has to be removed before the division that
            // turns the channels into fractions.
            input.Subtract(0d, offset, offset);
            input.DivideAll(maxValue);
            // L is brought back to 0..100 and a and b to multiples of 256, reversing the Divide in
            // RgbToLabConverter.
            input.Multiply(100d, 256d, 256d);
            double fy = (input.Channel0 + 16d) / 116d;
            double y = Inverse(fy);
            // x and z are multiplied by the same factors that RgbToLabConverter divides them by.
            double x = Inverse(input.Channel1 / 500d + fy) * 0.951;
            double z = Inverse(fy - input.Channel2 / 200d) * 1.089;
            output.Channel0 = 3.063 * x - 1.393 * y - 0.476 * z;
            output.Channel1 = -0.969 * x + 1.876 * y + 0.042 * z;
            output.Channel2 = 0.068 * x - 0.229 * y + 1.069 * z;
            output.MultiplyAll(maxValue);
            // Adding 0.5 turns the truncating cast in the store into rounding to nearest; for
            // example, 99.6 is stored as 100.
            output.Add(0.5, 0.5, 0.5);
            output.ClampChannels(0d, maxValue);
         }

         private static double Inverse(double value)
         {
            // Above the threshold the value is cubed; otherwise the linear segment undoes the
            // linear branch of RgbToLabConverter.Forward, which uses the same two constants.
            if (!(value <= 0.206893034423))
            {
               return value * value * value;
            }
            return (value - 0.13793103448275862) / 7.787;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from RGB into LAB.
   internal sealed class RgbToLabFactory
   {
      private RgbToLabFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new RgbToLabConverter(layout.Bits), layout);
      }

      private class RgbToLabConverter : IPairHandler
      {
         private double offset;
         private double maxValue;

         public RgbToLabConverter(int bits)
         {
            offset = MathUtil.roundingOffsets[bits];
            maxValue = MathUtil.maxValues[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            double x = 0.431 * input.Channel0 + 0.342 * input.Channel1 + 0.178 * input.Channel2;
            double y = 0.222 * input.Channel0 + 0.707 * input.Channel1 + 0.071 * input.Channel2;
            double z = 0.02 * input.Channel0 + 0.13 * input.Channel1 + 0.939 * input.Channel2;
            x /= 0.951;
            z /= 1.089;
            output.Channel0 = 116d * Forward(y) - 16d;
            output.Channel1 = 500d * (Forward(x) - Forward(y));
            output.Channel2 = 200d * (Forward(y) - Forward(z));
            // L becomes a fraction of 100 and a and b fractions of 256, which MultiplyAll then
            // scales to channel units.
            output.Divide(100d, 256d, 256d);
            output.MultiplyAll(maxValue);
            // a and b can be negative, so the offset shifts them up before clamping; L is left
            // unshifted.
            output.Add(0d, offset, offset);
            output.ClampChannels(0d, maxValue);
         }

         private static double Forward(double value)
         {
            // Values up to 0.008856 use a straight line instead of the cube root.
            if (!(0.008856 < value))
            {
               return 7.787 * value + 0.13793103448275862;
            }
            return Math.Pow(value, 0.3333333333333333);
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from YUV into RGB.
   internal sealed class YuvToRgbFactory
   {
      private YuvToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new YuvToRgbConverter(layout.Bits), layout);
      }

      private class YuvToRgbConverter : IPairHandler
      {
         private double maxValue;
         private double offset;

         public YuvToRgbConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
            offset = MathUtil.roundingOffsets[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            // U and V are stored shifted by the offset, so it is removed before they are turned
            // into signed fractions.
            input.Subtract(0d, offset, offset);
            input.DivideAll(maxValue);
            output.Channel0 = input.Channel0 + 1.13983 * input.Channel2;
            output.Channel1 = input.Channel0 - 0.39465 * input.Channel1 - 0.5806 * input.Channel2;
            output.Channel2 = input.Channel0 + 2.03211 * input.Channel1;
            output.MultiplyAll(maxValue);
            output.ClampChannels(0d, maxValue);
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from RGB into YUV.
   internal sealed class RgbToYuvFactory
   {
      private RgbToYuvFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new RgbToYuvConverter(layout.Bits), layout);
      }

      private class RgbToYuvConverter : IPairHandler
      {
         private double maxValue;
         private double offset;

         public RgbToYuvConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
            offset = MathUtil.roundingOffsets[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            input.DivideAll(maxValue);
            // The luma weights add up to 1, so white input gives Y equal to maxValue; for gray
            // input the U and V weights sum to nearly 0.
            output.Channel0 = 0.299 * input.Channel0 + 0.587 * input.Channel1 + 0.114 * input.Channel2;
            output.Channel1 = -0.14713 * input.Channel0 - 0.28886 * input.Channel1 + 0.436 * input.Channel2;
            output.Channel2 = 0.615 * input.Channel0 - 0.51498 * input.Channel1 - 0.10001 * input.Channel2;
            output.MultiplyAll(maxValue);
            // U and V can be negative, so the offset moves them into the unsigned range before the
            // clamp.
            output.Add(0d, offset, offset);
            output.ClampChannels(0d, maxValue);
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from YCbCr into RGB.
   internal sealed class YCbCrToRgbFactory
   {
      private YCbCrToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         return VectorTransformFactory.Create(new YCbCrToRgbConverter(layout.Bits), layout);
      }

      private class YCbCrToRgbConverter : IPairHandler
      {
         private double maxValue;
         private double offset;

         public YCbCrToRgbConverter(int bits)
         {
            maxValue = MathUtil.maxValues[bits];
            offset = MathUtil.roundingOffsets[bits];
         }

         public void Handle(ColorVector input, ColorVector output)
         {
            // This handler works in stored channel units without dividing by maxValue. Only Cb and
            // Cr are centered by the offset, and the results are clamped to 0..maxValue with no
            // rounding term.
            input.Subtract(0d, offset, offset);
            output.Channel0 = input.Channel0 + 1.402 * input.Channel2;
            output.Channel1 = input.Channel0 - 0.34414 * input.Channel1 - 0.71414 * input.Channel2;
            output.Channel2 = input.Channel0 + 1.772 * input.Channel1;
            output.ClampChannels(0d, maxValue);
         }
      }
   }
}

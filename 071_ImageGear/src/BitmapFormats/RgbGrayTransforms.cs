/*
 * Converts between RGB and single-channel gray for 8-, 16- and 32-bit element arrays. RGB to gray
 * uses fixed weighted sums: integer weights with a shift for the two narrower widths, and double
 * weights for 32-bit. Gray to RGB copies the one sample into all three channels. Each loop walks
 * count pixels from the array references' offsets, stepping by the given strides.
 */
using BitmapCodec;
using ImageGear.Core;

namespace BitmapFormats
{
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 8-bit RGB pixels into gray.
   internal sealed class RgbToGrayByte : ChannelConverter
   {
      public RgbToGrayByte()
      {
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         byte[] src = (byte[])source.Content;
         byte[] dst = (byte[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The weights 77, 151 and 28 add up to 256, so the shift by 8 divides by 256 and white
            // stays white: 255 * 256 >> 8 = 255. Addition binds tighter than the shift, so the
            // whole sum is shifted, and the largest sum, 65280, fits easily in an int.
            dst[destinationIndex] = (byte)(src[sourceIndex] * 77 + src[sourceIndex + 1] * 151 + src[sourceIndex + 2] * 28 >> 8);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 16-bit RGB pixels into gray.
   internal sealed class RgbToGrayShort : ChannelConverter
   {
      public RgbToGrayShort()
      {
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         short[] src = (short[])source.Content;
         short[] dst = (short[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // Each channel is read as unsigned before weighting, so 65535 stays positive; the
            // largest sum, 65535 * 256 = 16776960, still fits in an int and shifts back to 65535.
            dst[destinationIndex] = (short)(ushort)((ushort)src[sourceIndex] * 77 + (ushort)src[sourceIndex + 1] * 151 + (ushort)src[sourceIndex + 2] * 28 >> 8);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 32-bit RGB pixels into gray.
   internal sealed class RgbToGrayInt : ChannelConverter
   {
      private readonly AverageBlender blender;

      public RgbToGrayInt(int bits)
      {
         blender = AverageBlender.ForSize(bits);
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int[] src = (int[])source.Content;
         int[] dst = (int[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // Weights in double, so 32-bit unsigned channels cannot overflow. Weights add up to
            // 1.002, so the sum is capped at uint.MaxValue before the
            // cast.
            dst[destinationIndex] = (int)(uint)System.Math.Min((uint)src[sourceIndex] * 0.301 + (uint)src[sourceIndex + 1] * 0.592 + (uint)src[sourceIndex + 2] * 0.109, uint.MaxValue);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 8-bit gray pixels into RGB.
   internal sealed class GrayToRgbByte : ChannelConverter
   {
      public GrayToRgbByte()
      {
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         byte[] src = (byte[])source.Content;
         byte[] dst = (byte[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The single gray sample is copied into three consecutive elements; the source stride
            // steps over gray samples and the destination stride over RGB pixels.
            dst[destinationIndex] = dst[destinationIndex + 1] = dst[destinationIndex + 2] = src[sourceIndex];
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 16-bit gray pixels into RGB.
   internal sealed class GrayToRgbShort : ChannelConverter
   {
      public GrayToRgbShort()
      {
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         short[] src = (short[])source.Content;
         short[] dst = (short[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The sample is copied bit for bit, so the unsigned meaning of the 16-bit value is
            // kept.
            dst[destinationIndex] = dst[destinationIndex + 1] = dst[destinationIndex + 2] = src[sourceIndex];
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 32-bit gray pixels into RGB.
   internal sealed class GrayToRgbInt : ChannelConverter
   {
      public GrayToRgbInt()
      {
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int[] src = (int[])source.Content;
         int[] dst = (int[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The same replication for 32-bit samples, with no scaling between widths.
            dst[destinationIndex] = dst[destinationIndex + 1] = dst[destinationIndex + 2] = src[sourceIndex];
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
}

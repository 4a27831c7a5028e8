/*
 * Holds the generic converters used by the rule classes: one that does nothing, one that copies a
 * fixed number of channels per pixel, and one that chains two converters through a scratch buffer
 * in an intermediate color space. Each Convert takes a source and a destination array reference, a
 * stride in elements between pixels for each, and a pixel count.
 */
using System;
using BitmapCodec;
using Conversion;
using ImageGear.Core;
using Imaging;
using Palettes;
using ColorTransform = Conversion.ColorTransform;

namespace BitmapFormats
{
   ////////////////////////////////////////////////////////////////////////////////
   // Transform that leaves the destination untouched.
   internal sealed class NoOpTransform : ChannelConverter
   {
      public NoOpTransform()
      {
      }

      /// <summary>
      /// Whatever the destination array already held stays in place.
      /// </summary>
      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
      }

      public static ChannelConverter Create()
      {
         return new NoOpTransform();
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Transform that copies the channels of each pixel unchanged.
   internal sealed class CopyTransform : ChannelConverter
   {
      /// <summary>
      /// Number of elements copied per pixel; the strides may be larger than this.
      /// </summary>
      private int channels;

      private CopyTransform(int channels)
      {
         this.channels = channels;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         // When both strides equal the channel count the pixels are packed, so one block copy of
         // channels * count elements replaces the loop; for example, one channel with strides of 1
         // and 100 pixels copies 100 elements.
         if (channels == sourceStride && channels == destinationStride)
         {
            Array.Copy(source.Content, source.Offset, destination.Content, destination.Offset, channels * count);
            return;
         }
         while (count-- != 0)
         {
            Array.Copy(source.Content, sourceIndex, destination.Content, destinationIndex, channels);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout, int channels)
      {
         PlanValidator.AssertKnownDepth(layout);
         return new CopyTransform(channels);
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Transform that runs two converters through an intermediate buffer.
   internal class ChainedTransform : ChannelConverter
   {
      private ChannelConverter first;
      private ChannelConverter second;
      private ImGearArrayRef buffer;
      /// <summary>
      /// Element count per pixel in the buffer, which is also the stride used on both sides of it.
      /// </summary>
      private int channelCount;

      private ChainedTransform(ImGearColorSpace intermediate, ChannelConverter first, ChannelConverter second)
      {
         this.first = first;
         this.second = second;
         channelCount = intermediate.ColorChannelCount;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         EnsureBuffer(source, count);
         // The buffer is written and read packed, with stride channelCount, between the two
         // converters.
         first.Convert(source, sourceStride, buffer, channelCount, count);
         second.Convert(buffer, channelCount, destination, destinationStride, count);
      }

      private void EnsureBuffer(ImGearArrayRef source, int count)
      {
         // The buffer is created on first use and rebuilt only when it is too small, so later
         // calls with fewer pixels reuse it; its element type follows the source array.
         if (buffer.Content == null || channelCount * count > buffer.Content.Length)
         {
            buffer = PixelFormats.CreateArrayRef(PixelFormats.StorageKind.Default, PixelFormats.GetKind(source.Content), channelCount, count);
         }
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace intermediate, ChannelConverter first, ChannelConverter second)
      {
         PlanValidator.AssertKnownDepth(layout);
         return new ChainedTransform(intermediate, first, second);
      }
   }
}

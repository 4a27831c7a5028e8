/*
 * Converts palette indices into gray or RGB by looking up each source sample in an ImGearRGBQuad
 * array, with one class per element width. Every loop reads one index per pixel at the source
 * stride. It then writes either one gray sample or three consecutive color samples at the
 * destination stride. The palette array is held as given, so it must contain an entry for every
 * index value that appears.
 */
using BitmapCodec;
using ImageGear.Core;

namespace BitmapFormats
{
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 8-bit palette indices into gray.
   internal sealed class PaletteToGrayByte : ChannelConverter
   {
      /// <summary>
      /// The palette the index samples select from; each index must lie within its bounds.
      /// </summary>
      private ImGearRGBQuad[] palette;

      public PaletteToGrayByte(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         byte[] src = (byte[])source.Content;
         byte[] dst = (byte[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The byte sample is the index, so an 8-bit source reaches entries 0 to 255.
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            // Gray is the integer mean of the three components, truncated: (30 + 60 + 90) / 3 =
            // 60, and (10 + 10 + 11) / 3 = 10.
            dst[destinationIndex] = (byte)((entry.Red + entry.Green + entry.Blue) / 3);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 16-bit palette indices into gray.
   internal sealed class PaletteToGrayShort : ChannelConverter
   {
      private ImGearRGBQuad[] palette;

      public PaletteToGrayShort(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         short[] src = (short[])source.Content;
         short[] dst = (short[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The short sample is used as a signed index, so only values 0 to 32767 address an
            // entry.
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            // The mean is computed before the cast to short.
            dst[destinationIndex] = (short)((entry.Red + entry.Green + entry.Blue) / 3);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 32-bit palette indices into gray.
   internal sealed class PaletteToGrayInt : ChannelConverter
   {
      private ImGearRGBQuad[] palette;

      public PaletteToGrayInt(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int[] src = (int[])source.Content;
         int[] dst = (int[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // The int sample indexes the palette directly; negative values do not address an
            // entry.
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            dst[destinationIndex] = (entry.Red + entry.Green + entry.Blue) / 3;
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 8-bit palette indices into RGB.
   internal sealed class PaletteToRgbByte : ChannelConverter
   {
      private ImGearRGBQuad[] palette;

      public PaletteToRgbByte(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         byte[] src = (byte[])source.Content;
         byte[] dst = (byte[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            // The three components go to consecutive elements in red, green, blue order, so the
            // destination stride must be at least 3 to keep pixels from overlapping.
            dst[destinationIndex] = entry.Red;
            dst[destinationIndex + 1] = entry.Green;
            dst[destinationIndex + 2] = entry.Blue;
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 16-bit palette indices into RGB.
   internal sealed class PaletteToRgbShort : ChannelConverter
   {
      private ImGearRGBQuad[] palette;

      public PaletteToRgbShort(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         short[] src = (short[])source.Content;
         short[] dst = (short[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // As in the 16-bit gray converter, the index is the signed short sample.
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            // Red, green and blue land in consecutive elements; the destination stride steps from
            // one pixel's red to the next.
            dst[destinationIndex] = entry.Red;
            dst[destinationIndex + 1] = entry.Green;
            dst[destinationIndex + 2] = entry.Blue;
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Converts 32-bit palette indices into RGB.
   internal sealed class PaletteToRgbInt : ChannelConverter
   {
      private ImGearRGBQuad[] palette;

      public PaletteToRgbInt(ImGearRGBQuad[] palette)
      {
         this.palette = palette;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int[] src = (int[])source.Content;
         int[] dst = (int[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         while (count-- != 0)
         {
            // Each int sample picks one entry, whose components are written without scaling, so
            // output values stay in the palette's component range.
            IImGearRGBQuad entry = (IImGearRGBQuad)palette[src[sourceIndex]];
            dst[destinationIndex] = entry.Red;
            dst[destinationIndex + 1] = entry.Green;
            dst[destinationIndex + 2] = entry.Blue;
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
}

/*
 * Reduces a bitmap to a 1-, 4- or 8-bit indexed image by one of seven methods chosen in Reduce:
 * Bayer ordered dither, bitonal thresholding, error diffusion, halftone cells, median cut, octree
 * and popularity. Each branch first runs that method's ValidateOptions, which throws on an
 * unsupported source or, for some methods, a bad option. Each reducer then builds its destination
 * with CreateBitonalImage, CreateFourBitImage or CreateEightBitImage and fills it row by row,
 * reading through a DibRowAccessor on the source and writing through a buffered one that is
 * committed after every row. The 4-bit Bayer and diffusion reducers map colours to their 16
 * entries through a precomputed PaletteLookup. Median cut and popularity first count pixels into a
 * 5-5-5 ColorHistogram, turn that histogram into a bin-to-index table and then make a second pass
 * over the source, while the octree reducer builds, trims and queries one colour tree.
 */
using System;
using System.Collections;

using BitmapCodec;
using ImageGear.Core;
using ImageGear.Processing;
using Resources;

namespace Imaging
{
  /// <summary>
  /// Holds only static members and one nested class per method; the private constructor keeps it
  /// from being instantiated.
  /// </summary>
  internal sealed class ColorReducer
  {
    private ColorReducer() { }

    /// <summary>
    /// Makes a 1-bit indexed image of the source's size whose palette has black at index 0 and
    /// white at index 1, so every bitonal reducer writes 1 for a pixel at or above its threshold to
    /// get white.
    /// </summary>
    private static ImGearDIB CreateBitonalImage(ImGearDIB source)
    {
      int[] channelDepths = new int[1];
      channelDepths[0] = 1;
      ImGearDIB destination = ImGearDIB.A(source.Width, source.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, true);
      ImGearDIB.A(destination, source);
      destination.Palette = new ImGearRGBQuad[2];
      destination.Palette[0].Red = 0;
      destination.Palette[0].Green = 0;
      destination.Palette[0].Blue = 0;
      destination.Palette[0].Reserved = 0;
      destination.Palette[1].Red = 255;
      destination.Palette[1].Green = 255;
      destination.Palette[1].Blue = 255;
      destination.Palette[1].Reserved = 0;
      return destination;
    }

    /// <summary>
    /// Makes a 4-bit indexed image whose palette always has exactly 16 entries. A palette of 16 or
    /// more entries gives its first 16, so the 256-entry octree palette is cut down. A null or
    /// shorter palette is ignored and the table DefaultPalette16 is used instead.
    /// </summary>
    private static ImGearDIB CreateFourBitImage(ImGearDIB source, ImGearRGBQuad[] palette)
    {
      int[] channelDepths = new int[1];
      channelDepths[0] = 4;
      ImGearDIB destination = ImGearDIB.A(source.Width, source.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, true);
      ImGearDIB.A(destination, source);
      destination.Palette = new ImGearRGBQuad[16];

      if (palette != null && palette.Length >= 16)
      {
        for (int index = 0; index < 16; index++)
        {
          destination.Palette[index] = palette[index];
        }
      }
      else
      {
        for (int index = 0; index < 16; index++)
        {
          // Entry i takes bytes 3i, 3i + 1 and 3i + 2 as red, green and blue, so entry 2 reads
          // bytes 6, 7 and 8.
          destination.Palette[index].Red = DefaultPalette16[index * 3];
          destination.Palette[index].Green = DefaultPalette16[index * 3 + 1];
          destination.Palette[index].Blue = DefaultPalette16[index * 3 + 2];
          destination.Palette[index].Reserved = 0;
        }
      }

      return destination;
    }

    /// <summary>
    /// Makes an 8-bit indexed image whose palette has the same length as palette and copies every
    /// entry. The quantizers pass their 256-entry Palette, so the entries past the colours they
    /// filled stay at zero, which is black.
    /// </summary>
    private static ImGearDIB CreateEightBitImage(ImGearDIB source, ImGearRGBQuad[] palette)
    {
      int[] channelDepths = new int[1];
      channelDepths[0] = 8;
      ImGearDIB destination = ImGearDIB.A(source.Width, source.Height, new ImGearColorSpace(ImGearColorSpaceIDs.I), channelDepths, true);
      ImGearDIB.A(destination, source);
      destination.Palette = new ImGearRGBQuad[palette.Length];
      for (int index = 0; index < palette.Length; index++)
      {
        destination.Palette[index] = palette[index];
      }
      return destination;
    }

    /// <summary>
    /// The weights 28 + 151 + 77 sum to 256, so the shift by 8 divides by the weight total and
    /// keeps the result in 0..255. Element 2 (blue) gets the smallest weight. For white (255, 255, 255):
    /// 255 * 256 &gt;&gt; 8 = 255.
    /// </summary>
    private static byte ToGrayscale(uint[] rgb)
    {
      return (byte)(((int)(77 * rgb[0] + 151 * rgb[1] + 28 * rgb[2])) >> 8);
    }

    /// <summary>
    /// Checks that the source is indexed (only when allowIndexed is set), 8-bit gray, or 8-8-8
    /// RGB. The destination colour space is not checked: every reducer makes its own indexed
    /// destination, and callers name the colour space of their data there (RGB, grey). Each
    /// failed check overwrites the error fields, so only the last failure is reported. With
    /// throwIfError false the method only returns the result.
    /// </summary>
    public static bool ValidateSource(ImGearDIB source, ImGearColorSpace destinationColorSpace, bool allowIndexed, bool throwIfError)
    {
      bool isValid = true;
      ImGearErrorCodes errorCode = ImGearErrorCodes.SUCCESS;
      string message = ResourceStrings.j();
      int errorArgument = 0;

      // Only the bits under ColorMask pick the case, so any other bits in the colour space id do
      // not change the outcome.
      switch (source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask)
      {
        case ImGearColorSpaceIDs.I:
          if (!allowIndexed)
          {
            isValid = false;
            errorCode = ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE;
            message = ResourceStrings.k();
            errorArgument = (int)source.ColorSpace.Value;
          }
          break;

        case ImGearColorSpaceIDs.Gy:
          if (source.ChannelDepths[0] != 8)
          {
            isValid = false;
            errorCode = ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE;
            message = ResourceStrings.L();
            errorArgument = source.ChannelDepths[0];
          }
          break;

        case ImGearColorSpaceIDs.RGB:
          if ((source.ChannelDepths[0] != 8) || (source.ChannelDepths[1] != 8) || (source.ChannelDepths[2] != 8))
          {
            isValid = false;
            errorCode = ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE;
            message = ResourceStrings.L();
            // Reports the three depths added together; depths 5, 6 and 5 give 16.
            errorArgument = source.ChannelDepths[0] + source.ChannelDepths[1] + source.ChannelDepths[2];
          }
          break;

        // Every other colour family is rejected, whatever its channel depths are.
        default:
          isValid = false;
          errorCode = ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE;
          message = ResourceStrings.k();
          errorArgument = (int)source.ColorSpace.Value;
          break;
      }

      if ((!isValid) && throwIfError)
      {
        ImGearException.ThrowError(errorCode, message, errorArgument);
      }

      return isValid;
    }

    /// <summary>
    /// Throws PARAMETER_HAS_INVALID_VALUE, carrying the bad value, when value lies outside
    /// minimum..maximum. Both ends are inclusive, so for a range of 16..256 the values 16 and 256
    /// pass and 15 throws. The message is built from argumentName and the two bounds.
    /// </summary>
    private static void ValidateRange(int value, string argumentName, int minimum, int maximum)
    {
      if ((value < minimum) || (value > maximum))
      {
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, argumentName + ResourceStrings.l() + minimum.ToString() + ResourceStrings.M() + maximum.ToString() + ResourceStrings.m(), value);
      }
    }

    /// <summary>
    /// Dispatches on method, running that reducer's ValidateOptions before the reduction so a bad
    /// request throws before any image is made. destinationColorSpace reaches only the validators.
    /// Apart from validation, channelDepths[0] also selects 1-bit or 4-bit output for the Bayer and
    /// diffusion methods.
    /// </summary>
    public static ImGearDIB Reduce(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearReductionMethods method, ImGearReductionOptions options)
    {
      ImGearDIB destination = null;
      // A null options object is replaced by a default ImGearReductionOptions, so each branch can
      // read its sub-options without a null check on options itself.
      if (options == null)
      {
        options = new ImGearReductionOptions();
      }

      switch (method)
      {
        case ImGearReductionMethods.BAYER:
          BayerReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Bayer);
          // ValidateOptions has already thrown for any depth other than 1 or 4, so one of these
          // two cases always sets destination.
          switch (channelDepths[0])
          {
            case 1:
              destination = BayerReducer.DitherTo1Bpp(source, channelDepths[0], options.Bayer);
              break;

            case 4:
              destination = BayerReducer.DitherTo4Bpp(source, channelDepths[0], options.Bayer);
              break;
          }
          break;
        case ImGearReductionMethods.BITONAL:
          BitonalReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Bitonal);
          destination = BitonalReducer.ReduceToBitonal(source, options.Bitonal);
          break;
        case ImGearReductionMethods.DIFFUSE:
          DiffuseReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Diffuse);
          switch (channelDepths[0])
          {
            case 1:
              destination = DiffuseReducer.DiffuseTo1Bpp(source, channelDepths[0], options.Diffuse);
              break;
            case 4:
              destination = DiffuseReducer.DiffuseTo4Bpp(source, channelDepths[0], options.Diffuse);
              break;
          }
          break;
        case ImGearReductionMethods.HALFTONE:
          HalftoneReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Halftone);
          destination = HalftoneReducer.ReduceToHalftone(source, options.Halftone);
          break;
        case ImGearReductionMethods.MEDIAN:
          MedianCutReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Median);
          destination = MedianCutReducer.ReduceByMedianCut(source, options.Median);
          break;
        case ImGearReductionMethods.OCTREE:
          OctreeReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Octree);
          destination = OctreeReducer.ReduceByOctree(source, options.Octree);
          break;
        case ImGearReductionMethods.POPULARITY:
          PopularityReducer.ValidateOptions(source, destinationColorSpace, channelDepths, options.Popularity);
          destination = PopularityReducer.ReduceByPopularity(source, options.Popularity);
          break;
        // Any other method value throws NOT_IMPLEMENTED_YET.
        default:
          ImGearException.ThrowError(ImGearErrorCodes.NOT_IMPLEMENTED_YET);
          break;
      }

      return destination;
    }

    /// <summary>
    /// Threshold matrix for DitherTo4Bpp in row-major order. It is indexed at rowOffset +
    /// columnPhase, which runs over 0..63 as an 8 x 8 tile.
    /// </summary>
    private static byte[] Bayer8Thresholds = new byte[] { 2, 60, 16, 56, 3, 57, 13, 53, 34, 18, 48, 32, 35, 19, 45, 29, 10, 50, 6, 64, 11, 51, 7, 61, 42, 26, 38, 22, 43, 27, 39, 23, 4, 58, 14, 54, 1, 59, 15, 55, 36, 20, 46, 30, 33, 17, 47, 31, 12, 52, 8, 62, 9, 49, 5, 63, 44, 28, 40, 24, 41, 25, 37, 21, 2, 60, 16, 56, 3, 57, 13, 53 };

    /// <summary>
    /// 16 x 16 threshold matrix in row-major order. DitherTo1Bpp and the OrderedDither bitonal mode
    /// index it as row * 16 + column, with both taken modulo 16.
    /// </summary>
    private static short[] Bayer16Thresholds = new short[]
    {
      2, 236, 60, 220, 16, 232, 56, 216, 3, 233, 57, 217, 13, 229, 53, 213,
      130, 66, 188, 124, 144, 80, 184, 120, 131, 67, 185, 121, 141, 77, 181, 117,
      34, 194, 18, 252, 48, 208, 32, 248, 35, 195, 19, 249, 45, 205, 29, 245,
      162, 98, 146, 82, 176, 112, 160, 96, 163, 99, 147, 83, 173, 109, 157, 93,
      10, 226, 50, 210, 6, 240, 64, 224, 11, 227, 51, 211, 7, 237, 61, 221,
      138, 74, 178, 114, 134, 70, 192, 128, 139, 75, 179, 115, 135, 71, 189, 125,
      42, 202, 26, 242, 38, 198, 22, 256, 43, 203, 27, 243, 39, 199, 23, 253,
      170, 106, 154, 90, 166, 102, 150, 86, 171, 107, 155, 91, 167, 103, 151, 87,
      4, 234, 58, 218, 14, 230, 54, 214, 1, 235, 59, 219, 15, 231, 55, 215,
      132, 68, 186, 122, 142, 78, 182, 118, 129, 65, 187, 123, 143, 79, 183, 119,
      36, 196, 20, 250, 46, 206, 30, 246, 33, 193, 17, 251, 47, 207, 31, 247,
      64, 100, 148, 84, 174, 110, 158, 94, 161, 97, 145, 81, 175, 111, 159, 95,
      12, 228, 52, 212, 8, 238, 62, 222, 9, 225, 49, 209, 5, 239, 63, 223,
      140, 76, 180, 116, 136, 72, 190, 126, 137, 73, 177, 113, 133, 69, 191, 127,
      44, 204, 28, 244, 40, 200, 24, 254, 41, 201, 25, 241, 37, 197, 21, 255,
      172, 108, 156, 92, 168, 104, 152, 88, 169, 105, 153, 89, 165, 101, 149, 85
    };

    /// <summary>
    /// 4 x 4 threshold cell, read at cellRow * 4 + cellColumn, for the halftone cells that use the
    /// primary table.
    /// </summary>
    private static byte[] HalftonePrimaryThresholds = new byte[] { 14, 12, 13, 16, 5, 4, 3, 10, 6, 1, 2, 11, 9, 7, 8, 15 };

    /// <summary>
    /// 4 x 4 threshold cell for the halftone cells that alternate with the primary ones.
    /// </summary>
    private static byte[] HalftoneAlternateThresholds = new byte[] { 19, 21, 20, 17, 28, 29, 30, 23, 27, 32, 31, 22, 24, 26, 25, 18 };

    /// <summary>
    /// Fallback palette for CreateFourBitImage, stored as 16 consecutive red, green, blue byte
    /// triples.
    /// </summary>
    private static byte[] DefaultPalette16 = new byte[]
    {
      0, 0, 0, 128, 0, 0, 0, 128, 0, 128, 128, 0, 0, 0, 128, 128, 0, 128, 0, 128, 128, 128, 128, 128,
      192, 192, 192, 255, 0, 0, 0, 255, 0, 255, 255, 0, 0, 0, 255, 255, 0, 255, 0, 255, 255, 255, 255, 255
    };

    /// <summary>
    /// Precomputed map from a colour quantised to 16 levels per channel to the nearest of 16
    /// palette entries, so the 4-bit dithering loops need no palette search per pixel. Entry r *
    /// 256 + g * 16 + b holds the index for levels r, g and b, which matches the redStride * r + 16
    /// * g + b formula the reducers use.
    /// </summary>
    internal class PaletteLookup
    {
      public int RedLevelCount;
      public int GreenLevelCount;
      public int BlueLevelCount;
      public byte[] RedLevels;
      public byte[] BlueLevels;
      public byte[] GreenLevels;
      public byte[] LookupTable;
      /// <summary>
      /// Reads palette entries 0..15 only, so palette must have at least 16 entries; the reducers
      /// pass destination palettes made by CreateFourBitImage, which always have exactly 16.
      /// </summary>
      public PaletteLookup(ImGearRGBQuad[] palette)
      {
        RedLevels = new byte[16];
        BlueLevels = new byte[16];
        GreenLevels = new byte[16];
        LookupTable = new byte[16 * 16 * 16];

        int i = 0;
        for (; i < 16; i++)
        {
          // Level i stands for channel value 255 * i / 15, so the levels are 0, 17, 34 and so on
          // up to 255.
          RedLevels[i] = (byte)((255 * i) / 15);
          GreenLevels[i] = (byte)((255 * i) / 15);
          BlueLevels[i] = (byte)((255 * i) / 15);
        }
        BlueLevelCount = RedLevelCount = GreenLevelCount = 16;
        int j, k;
        int mapIndx = 0;
        for (i = 0; i < RedLevelCount; i++)
        {
          for (j = 0; j < GreenLevelCount; j++)
          {
            for (k = 0; k < BlueLevelCount; k++)
            {
              int nearest = 0;
              // Squared RGB distance from the level colour to palette entry 0 seeds the search.
              uint sqrDistance = (uint)(System.Math.Abs(palette[0].Red - RedLevels[i]) * System.Math.Abs(palette[0].Red - RedLevels[i]) + System.Math.Abs(palette[0].Green - GreenLevels[j]) * System.Math.Abs(palette[0].Green - GreenLevels[j]) + System.Math.Abs(palette[0].Blue - BlueLevels[k]) * System.Math.Abs(palette[0].Blue - BlueLevels[k]));
              // The search stops early once a distance of 0 is found. A later entry replaces the
              // best only when it is strictly closer, so ties keep the lower index. For level
              // colour (17, 17, 17), with entry 0 at (0, 0, 0) and entry 1 at (32, 32, 32), the
              // distances are 867 and 675, so index 1 is chosen.
              for (int indx = 1; indx < 16 && sqrDistance > 0; indx++)
              {
                uint currentSqrDistance = (uint)(System.Math.Abs(palette[indx].Red - RedLevels[i]) * System.Math.Abs(palette[indx].Red - RedLevels[i]) + System.Math.Abs(palette[indx].Green - GreenLevels[j]) * System.Math.Abs(palette[indx].Green - GreenLevels[j]) + System.Math.Abs(palette[indx].Blue - BlueLevels[k]) * System.Math.Abs(palette[indx].Blue - BlueLevels[k]));
                if (currentSqrDistance < sqrDistance)
                {
                  sqrDistance = currentSqrDistance;
                  nearest = indx;
                }
              }
              LookupTable[mapIndx++] = (byte)nearest;
            }
          }
        }
      }
    }

    /// <summary>
    /// Shared state for the median-cut and popularity quantizers. Histogram has one bin per
    /// 5-bit-per-channel colour, with index blue5 &lt;&lt; 10 | green5 &lt;&lt; 5 | red5. The
    /// reducer first fills each bin with a pixel count, then Quantize overwrites every used bin
    /// with its palette index, so the same array serves as the count table and afterwards as the
    /// remap table.
    /// </summary>
    internal class ColorHistogram
    {

      protected const int MaxPaletteSize = 256;

      /// <summary>
      /// 32768 = 2^15 bins: 5 bits each for red, green and blue.
      /// </summary>
      protected const int HistogramSize = 32768;


      public uint[] Histogram;
      /// <summary>
      /// Bin indices of the non-empty bins, compacted to the front by Quantize and then reordered
      /// in place by it.
      /// </summary>
      public ushort[] SortedColors;
      public ImGearRGBQuad[] Palette;
      public int TargetColorCount;
      public bool UseFastRemap;
      public ColorHistogram(int maxColors, bool fastRemap)
      {
        Histogram = new uint[HistogramSize];
        SortedColors = new ushort[HistogramSize];
        Palette = new ImGearRGBQuad[MaxPaletteSize];
        // Requests below 16 are raised to 16, so a popularity request for 8 colours still allows
        // up to 16 palette entries.
        TargetColorCount = (maxColors < 16) ? 16 : maxColors;
        UseFastRemap = fastRemap;
      }

      /// <summary>
      /// Recovers the bin's red as the low end of its 8-wide range: the 5 bits are shifted up by 3,
      /// so bin red 31 gives 248.
      /// </summary>
      public static byte ExtractRed(ushort color)
      {
        return (byte)((color & 0x1F) << 3);
      }

      /// <summary>
      /// The 0xFF mask also keeps blue bits, but the byte cast after the shift by 3 drops
      /// everything above the 5 green bits. For bin 1567 (blue5 1, green5 16), 0x30 &lt;&lt; 3 =
      /// 0x180, which casts to 0x80 = 128 = 16 &lt;&lt; 3.
      /// </summary>
      public static byte ExtractGreen(ushort color)
      {
        return (byte)(((color >> 5) & 0xFF) << 3);
      }

      public static byte ExtractBlue(ushort color)
      {
        // Bins are at most 32767, so color >> 10 is at most 31 and the mask leaves it unchanged.
        return (byte)(((color >> 10) & 0xFF) << 3);
      }

      /// <summary>
      /// Returns the entry, among the first count entries, with the smallest weighted absolute
      /// difference from the bin's low-end colour. It uses the 77, 151 and 28 weights of
      /// ToGrayscale and divides by 256. A distance of 0 returns at once, and ties keep the earlier
      /// index. A bin at red 248 against an entry that differs only by having red 240 scores 77 * 8
      /// / 256 = 2.
      /// </summary>
      public static uint FindNearestPaletteIndex(ushort color, ImGearRGBQuad[] palette, int count)
      {
        int greenDistance, blueDistance, distance, minDistance;
        uint nearest = 0;
        byte red = ExtractRed(color);
        byte green = ExtractGreen(color);
        byte blue = ExtractBlue(color);
        // The starting minimum, 512, is above the largest possible distance, (77 + 151 + 28) * 255
        // / 256 = 255, so when count is at least 1, entry 0 always becomes the first candidate.
        minDistance = 2 << 8;
        for (uint index = 0; index < count; index++)
        {
          int redDistance = 77 * System.Math.Abs(palette[index].Red - red);
          greenDistance = 151 * System.Math.Abs(palette[index].Green - green);
          blueDistance = 28 * System.Math.Abs(palette[index].Blue - blue); distance = (redDistance + greenDistance + blueDistance) / 256;
          if (distance == 0)
          {
            nearest = index; break;
          }
          if (distance < minDistance)
          {
            minDistance = distance; nearest = index;
          }
        }
        return nearest;
      }
    }

    /// <summary>
    /// Ordered dithering, to 1 bit against the 16 x 16 matrix or to 4 bits against the 8 x 8
    /// matrix.
    /// </summary>
    private class BayerReducer
    {
      /// <summary>
      /// Accepts indexed sources. The requested depth must be 1 or 4 and strictly below
      /// source.BitsPerChannel, so a source that reports 4 bits per channel can only go to 1 bit.
      /// </summary>
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearBayerReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, true, true);
        if ((channelDepths[0] != 1) && (channelDepths[0] != 4))
        {
          ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.Rj(), channelDepths[0]);
        }
        if (channelDepths[0] >= source.BitsPerChannel)
        {
          ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, ResourceStrings.RK(), source.BitsPerChannel, channelDepths[0]);
        }
      }

      // Converts to a 1-bit bitonal image using ordered dithering
      public static ImGearDIB DitherTo1Bpp(ImGearDIB source, int channelDepth, ImGearBayerReductionOptions options)
      {
        // Each pixel becomes a grey level in 0..256 and is compared with the matrix entry for its
        // place in a tile of 16 rows by 16 columns, writing 1 (white) or 0 (black).
        ImGearRGBQuad[] sourcePalette = source.Palette;
        int row, column, columnPhase, rowPhase, rowOffset, gray;
        uint[] rgb = new uint[3];

        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

        int width = source.Width;
        int height = source.Height;

        ImGearDIB destination = ColorReducer.CreateBitonalImage(source); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);

        // rowPhase counts rows 0..15 and rowOffset is rowPhase * 16, the start of that matrix row;
        // both wrap together after the sixteenth row.
        rowPhase = 0;
        rowOffset = 0;
        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row); writer.Stream.ajc[0] = 0;
          columnPhase = 0;
          column = 0;
          while (column < width)
          {
            reader.Stream.a();
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                // ToGrayscale gives 0..255, and * 256 / 255 stretches it to 0..256: 255 becomes
                // 256 and 128 stays 128.
                gray = (ColorReducer.ToGrayscale(reader.Stream.ajc) * 256) / 255;
                break;

              case ImGearColorSpaceIDs.I:
                // With a source palette the index is converted to the grey level of its palette
                // colour; without one the raw index is used as the level.
                gray = (int)reader.Stream.ajc[0];
                if (sourcePalette != null)
                {
                  rgb[0] = sourcePalette[gray].Red;
                  rgb[1] = sourcePalette[gray].Green;
                  rgb[2] = sourcePalette[gray].Blue;

                  gray = (ColorReducer.ToGrayscale(rgb) * 256) / 255;
                }
                break;

              case ImGearColorSpaceIDs.Gy:
                gray = ((int)reader.Stream.ajc[0] * 256) / 255;
                break;

              default:
                gray = 0;
                break;
            }

            // A level at or above the matrix entry writes 1, the white entry of
            // CreateBitonalImage; anything lower writes 0.
            if (gray >= ColorReducer.Bayer16Thresholds[rowOffset + columnPhase])
              writer.Stream.ajc[0] = 1;
            else
              writer.Stream.ajc[0] = 0;
            writer.Stream.B();

            column++;
            // The column phase cycles 0..15, so the matrix repeats every 16 pixels across.
            columnPhase = (columnPhase + 1) % 16;
          }
          if (rowPhase < 15)
          {
            rowPhase++;
            rowOffset += 16;
          }
          else
          { rowPhase = 0; rowOffset = 0; }
          writer.Commit();
        }
        return destination;
      }

      // Converts to a 4-bit paletted image using ordered dithering
      public static ImGearDIB DitherTo4Bpp(ImGearDIB source, int channelDepth, ImGearBayerReductionOptions options)
      {
        // A null or short options.Palette is replaced by DefaultPalette16 inside
        // CreateFourBitImage.
        ImGearRGBQuad[] palette = options.Palette;
        uint red, green, blue;
        int columnPhase, rowPhase;
        uint redHighLevel, redHigh, greenHighLevel, greenLow, greenHigh, blueHighLevel, blueLow, blueHigh;
        byte index;
        int redIndex, greenIndex, blueIndex;
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        ImGearRGBQuad[] sourcePalette = source.Palette;

        ImGearDIB destination = ColorReducer.CreateFourBitImage(source, palette); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);
        // Built from destination.Palette rather than options.Palette, so it always sees exactly
        // the 16 entries CreateFourBitImage chose.
        PaletteLookup lookup = new PaletteLookup(destination.Palette);
        // 16 green levels * 16 blue levels = 256 table entries per red level.
        int redStride = lookup.GreenLevelCount * lookup.BlueLevelCount;

        rowPhase = 0;
        // rowOffset steps by 8 through 0..56, the start of each row of the 8 x 8 matrix, and wraps
        // after the eighth row.
        int rowOffset = 0;
        for (int row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          columnPhase = 0;
          int column = 0;
          while (column < width)
          {
            reader.Stream.a();
            int threshold;
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                red = reader.Stream.ajc[0];
                green = reader.Stream.ajc[1];
                blue = reader.Stream.ajc[2];
                break;

              case ImGearColorSpaceIDs.I:
                {
                  uint paletteIndex = reader.Stream.ajc[0];
                  red = sourcePalette[paletteIndex].Red;
                  green = sourcePalette[paletteIndex].Green;
                  blue = sourcePalette[paletteIndex].Blue;
                  break;
                }

              case ImGearColorSpaceIDs.Gy:
                {
                  uint level = reader.Stream.ajc[0];
                  blue = level;
                  green = level;
                  red = level;
                  break;
                }
              default:
                {
                  uint level = 0;
                  blue = level;
                  green = level;
                  red = level;
                  break;
                }
            }

            redHigh = (red >> 4);
            uint redLow = (red & 0xF);
            greenHigh = (green >> 4);
            greenLow = (green & 0xF);
            blueHigh = (blue >> 4);
            blueLow = (blue & 0xF);
            // (nibble * 64) / 15 spreads a nibble of 0..15 over 0..64: nibble 15 gives 64 and
            // nibble 8 gives 34.
            redHighLevel = (redHigh * 64) / 15;
            uint redLowLevel = (redLow * 64) / 15;
            greenHighLevel = (greenHigh * 64) / 15;
            greenLow = (greenLow * 64) / 15;
            blueHighLevel = (blueHigh * 64) / 15;
            blueLow = (blueLow * 64) / 15;

            // The same matrix entry is compared with all six nibble levels of this pixel.
            threshold = ColorReducer.Bayer8Thresholds[rowOffset + columnPhase];
            red = 0;

            if (redHighLevel >= threshold)
            {
              red |= 0xF0;
            }
            if (redLowLevel >= threshold)
            {
              red |= 0x0F;
            }
            // For red 200 the high nibble is 12 (level 51) and the low nibble is 8 (level 34).
            // Against threshold 40, red becomes 0xF0 and redIndex is 15; against threshold 60 both
            // tests fail, red stays 0 and redIndex is 0.
            redIndex = (int)(red >> 4);

            green = 0;
            if (greenHighLevel >= threshold)
            {
              green |= 0xF0;
            }
            if (greenLow >= threshold)
            {
              green |= 0x0F;
            }
            greenIndex = (int)(green >> 4);

            blue = 0;
            if (blueHighLevel >= threshold)
            {
              blue |= 0xF0;
            }
            if (blueLow >= threshold)
            {
              blue |= 0x0F;
            }
            blueIndex = (int)(blue >> 4);
            // redIndex * 256 + greenIndex * 16 + blueIndex selects the precomputed nearest palette
            // entry.
            index = lookup.LookupTable[redIndex * redStride + greenIndex * lookup.BlueLevelCount + blueIndex];
            writer.Stream.ajc[0] = index;
            writer.Stream.B();
            column++;
            // The column phase cycles 0..7, so the 8 x 8 matrix repeats every 8 pixels across.
            columnPhase = (columnPhase + 1) % 8;
          }
          if (rowPhase < 7)
          {
            rowPhase++;
            rowOffset += 8;
          }
          else
          {
            rowPhase = 0;
            rowOffset = 0;
          }
          writer.Commit();
        }
        return destination;
      }
    }

    /// <summary>
    /// Single-pass thresholding to 1 bit, with the grey level computed by one of four modes.
    /// </summary>
    private class BitonalReducer
    {

      /// <summary>
      /// Only the source colour space is checked. Threshold and weights are used as given.
      /// </summary>
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearBitonalReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, true, true);
      }

      // Converts to a 1-bit bitonal image using a threshold or an ordered dither
      public static ImGearDIB ReduceToBitonal(ImGearDIB source, ImGearBitonalReductionOptions options)
      {
        // Mode, threshold and the three weights are read once from options and used for every
        // pixel.
        ImGearBitonalReductionModes mode = options.Mode; int threshold = options.Threshold;
        int weight1 = options.Weight1; int weight2 = options.Weight2; int weight3 = options.Weight3;
        ImGearRGBQuad[] sourcePalette = source.Palette;
        int column, row; int gray = 0;
        // One working colour is reused for every pixel, and each colour-space case overwrites its
        // channels.
        ImGearRGBQuad color = new ImGearRGBQuad(0, 0, 0);
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        ImGearDIB destination = ColorReducer.CreateBitonalImage(source); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);

        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          for (column = 0; column < width; column++)
          {
            reader.Stream.a();
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                color.Red = (byte)reader.Stream.ajc[0];
                color.Green = (byte)reader.Stream.ajc[1];
                color.Blue = (byte)reader.Stream.ajc[2];
                break;
              case ImGearColorSpaceIDs.I:
                gray = (int)reader.Stream.ajc[0];
                if (sourcePalette != null)
                {
                  color.Red = sourcePalette[gray].Red;
                  color.Green = sourcePalette[gray].Green;
                  color.Blue = sourcePalette[gray].Blue;
                }
                break;
              case ImGearColorSpaceIDs.Gy:
                byte level = (byte)(reader.Stream.ajc[0]);
                color.Green = level;
                color.Blue = level;
                color.Red = level;
                break;
              default:
                gray = 0;
                break;
            }

            // Starts from the caller's fixed threshold; only OrderedDither replaces it for each
            // pixel.
            int pixelThreshold = threshold;
            switch (mode)
            {
              case ImGearBitonalReductionModes.GRAYSCALE:
                // Pure red (255, 0, 0) gives 19635 / 256 = 76, which is black at threshold 128.
                gray = (byte)((color.Red * 77 + color.Green * 151 + color.Blue * 28) / 256); break;
              case ImGearBitonalReductionModes.AVERAGE:
                // Pure red gives 255 / 3 = 85.
                gray = (byte)((color.Red + color.Green + color.Blue) / 3); break;
              case ImGearBitonalReductionModes.WEIGHTED:
                // Weights 1, 1 and 2 on pure red give 255 / 4 = 63. The weights are not checked,
                // so a weight total of 0 makes the integer division throw DivideByZeroException.
                gray = ((byte)((color.Red * weight1 + color.Green * weight2 + color.Blue * weight3) / (weight1 + weight2 + weight3))); break;
              case ImGearBitonalReductionModes.OrderedDither:
                // The GRAYSCALE level, rescaled to 0..256 as in BayerReducer, meets the entry of the
                // 16 x 16 threshold matrix at the pixel's place instead of the one threshold. The
                // matrix tiles the page, so a grey level becomes a pattern of black and white.
                gray = (((color.Red * 77 + color.Green * 151 + color.Blue * 28) / 256) * 256) / 255;
                pixelThreshold = ColorReducer.Bayer16Thresholds[(row % 16) * 16 + column % 16]; break;
            }

            // 1 selects the white entry of the bitonal palette.
            if (gray >= pixelThreshold)
              writer.Stream.ajc[0] = 1;
            else
              writer.Stream.ajc[0] = 0;
            writer.Stream.B();
          }
          writer.Commit();
        }
        return destination;
      }
    }

    /// <summary>
    /// Error diffusion, to 1 bit against a threshold or to 4 bits through a PaletteLookup of the
    /// 16-entry palette.
    /// </summary>
    private class DiffuseReducer
    {

      /// <summary>
      /// Indexed sources are accepted. The threshold must lie in 0..255, and the depth must be 1 or
      /// 4 and strictly below source.BitsPerChannel.
      /// </summary>
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearDiffuseReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, true, true);
        ColorReducer.ValidateRange(options.Threshold, ResourceStrings.Rk(), 0, 255);
        if ((channelDepths[0] != 1) && (channelDepths[0] != 4))
        {
          ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
              ResourceStrings.RL(), channelDepths[0]);
        }
        if (channelDepths[0] >= source.BitsPerChannel)
        {
          ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
              ResourceStrings.RK(), source.BitsPerChannel, channelDepths[0]);
        }
      }

      // Converts to a 1-bit bitonal image using Floyd-Steinberg diffusion
      public static ImGearDIB DiffuseTo1Bpp(ImGearDIB source, int channelDepth, ImGearDiffuseReductionOptions options)
      {
        // Each pixel's grey level plus the error carried to it is compared with the threshold. The
        // difference from the chosen black or white, scaled by scale / 128, is then pushed to the
        // right-hand neighbour and to three pixels of the next row.
        int threshold = options.Threshold;
        ImGearRGBQuad[] sourcePalette = source.Palette;
        int column, row;
        uint[] rgb = new uint[3];
        // min(255 - threshold, threshold): threshold 128 gives 127 and threshold 200 gives 55,
        // while threshold 0 or 255 gives 0, which makes every error 0 and turns the output into a
        // plain threshold.
        int scale = System.Math.Min(0xFF - threshold, threshold);
        int gray, error;
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        ImGearDIB destination = ColorReducer.CreateBitonalImage(source); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);

        // Two error rows of width + 2 slots, one pad slot at each end. Pixel c reads slot c + 1 of
        // the current row, and its spreads reach slot c + 2 of both rows, which for the last pixel
        // is the final slot, width + 1.
        int[] firstLine = new int[width + 2];
        int[] secondLine = new int[width + 2];
        int[] currentLine = firstLine;
        int currentStart = 0;
        int[] otherLine = secondLine;
        int otherStart = 0;
        int[] readLine = currentLine;
        int readPos = 1;
        int[] swapLine = null;
        int swapPos = 0;

        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          // Swaps the rows: the row filled during the previous scan line is read now, and the row
          // just read becomes the one that collects error for the next line. Only its first two
          // slots are cleared, because every slot from 2 on is first set with = by the pixel two
          // places to its left, before any += reaches it.
          swapLine = currentLine; swapPos = currentStart; currentLine = otherLine; currentStart = otherStart; otherLine = swapLine; otherStart = swapPos; otherLine[otherStart] = otherLine[otherStart + 1] = 0;
          readLine = currentLine; readPos = currentStart + 1; writer.Stream.ajc[0] = 0;
          for (column = 0; column < width; column++)
          {
            reader.Stream.a();
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                gray = ColorReducer.ToGrayscale(reader.Stream.ajc);
                break;
              case ImGearColorSpaceIDs.I:
                gray = (int)reader.Stream.ajc[0];
                if (sourcePalette != null)
                {
                  rgb[0] = sourcePalette[gray].Red;
                  rgb[1] = sourcePalette[gray].Green;
                  rgb[2] = sourcePalette[gray].Blue;
                  gray = ColorReducer.ToGrayscale(rgb);
                }
                break;
              case ImGearColorSpaceIDs.Gy:
                gray = (int)reader.Stream.ajc[0];
                break;
              default:
                gray = 0;
                break;
            }

            // Adds the error carried to this pixel and moves readPos on to the right-hand
            // neighbour, which the 7/16 share below goes to.
            gray += readLine[readPos++];
            if (gray >= threshold)
            {
              // With threshold 128 (scale 127), grey 200 turns white with error (200 - 255) * 127
              // / 128 = -54, and grey 60 stays black with error 60 * 127 / 128 = 59.
              error = ((gray - 0xFF) * scale) / 128;
              writer.Stream.ajc[0] = 1;
            }
            else
            {
              error = (gray * scale) / 128;
              writer.Stream.ajc[0] = 0;
            }
            writer.Stream.B();
            // Shares are 7/16 to the right, 3/16 below-left, 5/16 below and 1/16 below-right; the
            // below-right slot is assigned rather than added to, which starts it fresh for this
            // row. For error 59: 413 >> 4 = 25 to the right, then 11, 18 and 3 below.
            if (error >= 0)
            {
              readLine[readPos] += (error * 7) >> 4;
              swapLine[swapPos++] += (error * 3) >> 4;
              swapLine[swapPos] += (error * 5) >> 4;
              swapLine[swapPos + 1] = (error) >> 4;
            }
            else
            {
              // A negative error is negated first so that >> 4 truncates its magnitude the same
              // way as a positive one; a shift of a negative int would round toward minus
              // infinity. For -54, 23 is taken from the right-hand pixel, then 10, 16 and 3 from
              // the pixels below.
              error = -error;
              readLine[readPos] -= (error * 7) >> 4;
              swapLine[swapPos++] -= (error * 3) >> 4;
              swapLine[swapPos] -= (error * 5) >> 4;
              swapLine[swapPos + 1] = -((error) >> 4);
            }
          }
          writer.Commit();
        }
        return destination;
      }

      // Converts to a 4-bit paletted image using Floyd-Steinberg diffusion
      public static ImGearDIB DiffuseTo4Bpp(ImGearDIB source, int channelDepth, ImGearDiffuseReductionOptions options)
      {
        // Red, green and blue each carry their own diffused error. The summed colour picks a level
        // per channel by >> 4, clamped to 0..15, PaletteLookup turns the three levels into a
        // palette index, and the difference between the unclamped sum and that palette colour is
        // spread on.
        ImGearRGBQuad[] palette = options.Palette;
        ImGearRGBQuad[] sourcePalette = source.Palette;

        int column, row, blue, green, red, redIndex, greenIndex, blueIndex, redError, greenError, blueError;
        byte index;
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;

        int width = source.Width;
        int height = source.Height;
        ImGearDIB destination = ColorReducer.CreateFourBitImage(source, palette); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);
        PaletteLookup lookup = new PaletteLookup(destination.Palette);
        int redStride = lookup.GreenLevelCount * lookup.BlueLevelCount;
        // Error rows hold three ints per pixel (red, green, blue) for width + 2 pixels. Pixel c
        // reads slots 3 * (c + 1) onward, and the farthest write, below-right of the last pixel,
        // ends at 3 * (width + 2) - 1.
        int[] secondLine = new int[3 * (width + 2)];
        int[] firstLine = new int[3 * (width + 2)];
        int[] currentLine = firstLine; int currentStart = 0;
        int[] otherLine = secondLine; int otherStart = 0;

        int[] readLine = currentLine; int readPos = 1;
        int[] swapLine = null;
        int swapPos = 0;
        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);

          // After the swap, currentLine holds the error gathered during the previous line and
          // swapLine becomes the row that collects error for the next line.
          swapLine = currentLine; swapPos = currentStart; currentLine = otherLine; currentStart = otherStart; otherLine = swapLine; otherStart = swapPos; // Toggle lines

          // Clears the pad and pixel 0 of the collecting row; the slots of every later pixel are
          // first set with = as the below-right share of their left neighbour in the row above.
          for (int clearPos = swapPos; clearPos < (swapPos + 6); clearPos++)
          { swapLine[clearPos] = 0; } // Clears the line which used to be the first but has now become last.
          readLine = currentLine; readPos = (currentStart + 3);
          for (column = 0; column < width; column++)
          {
            reader.Stream.a();
            uint[] pixel = reader.Stream.ajc;
            blue = 0; green = 0; red = 0; // Get current pixel color

            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                // Each channel reads its carried error and advances readPos, so after three reads
                // readPos points at the right-hand neighbour's slots.
                red = (int)pixel[0] + readLine[readPos++];
                green = (int)pixel[1] + readLine[readPos++];
                blue = (int)pixel[2] + readLine[readPos++];
                break;

              case ImGearColorSpaceIDs.I:
                if (sourcePalette != null)
                {
                  red = sourcePalette[(int)pixel[0]].Red + readLine[readPos++];
                  green = sourcePalette[(int)pixel[0]].Green + readLine[readPos++];
                  blue = sourcePalette[(int)pixel[0]].Blue + readLine[readPos++]; // Add diffused error
                }
                else
                {
                  blue = 0;
                }
                break;

              case ImGearColorSpaceIDs.Gy:
                {
                  uint level = pixel[0];
                  red = (int)level + readLine[readPos++];
                  green = (int)level + readLine[readPos++];
                  blue = (int)level + readLine[readPos++];
                  break;
                }
              default:
                {
                  blue = 0;
                  green = 0;
                  red = 0;
                  break;
                }
            }
            // A sum of 300 maps to level 15, -20 maps to level 0, and 200 maps to 200 >> 4 = 12.
            if (red > 255)
            {
              redIndex = 15;
            }
            else
            {
              if (red < 0)
              { redIndex = 0; }
              else { redIndex = (red >> 4); }
            }

            if (green > 255)
            {
              greenIndex = 15;
            }
            else
            {
              if (green < 0)
              { greenIndex = 0; }
              else
              { greenIndex = (green >> 4); }
            }

            if (blue > 255)
            {
              blueIndex = 15;
            }
            else
            {
              if (blue < 0)
              { blueIndex = 0; }
              else
              { blueIndex = (blue >> 4); }
            }

            index = lookup.LookupTable[redIndex * redStride + greenIndex * lookup.BlueLevelCount + blueIndex];
            writer.Stream.ajc[0] = index;
            writer.Stream.B();
            // The error uses the unclamped sum, so a red sum of 300 shown as palette red 255
            // passes on 45.
            redError = red - destination.Palette[index].Red;
            greenError = green - destination.Palette[index].Green;
            blueError = blue - destination.Palette[index].Blue;
            // 7/16 goes to the right-hand pixel, whose slots readPos now points at.
            readLine[readPos] += (redError * 7) / 16;
            readLine[(readPos + 1)] += (greenError * 7) / 16;
            readLine[(readPos + 2)] += (blueError * 7) / 16;
            // swapPos moves to the slots of the pixel directly below, which receive 5/16; the next
            // three slots, for the pixel below-right, are assigned 1/16. Division truncates toward
            // zero, so a red error of 45 gives 19, 14 and 2.
            swapPos += 3;
            swapLine[swapPos] += (redError * 5) / 16;
            swapLine[(swapPos + 1)] += (greenError * 5) / 16;
            swapLine[(swapPos + 2)] += (blueError * 5) / 16;
            swapLine[(swapPos + 3)] = (redError) / 16;
            swapLine[(swapPos + 4)] = (greenError) / 16;
            swapLine[(swapPos + 5)] = (blueError) / 16;
          }
          writer.Commit();
        }
        return destination;
      }
    }

    /// <summary>
    /// Bitonal output from 4 x 4 threshold cells, where neighbouring cells switch between the
    /// primary and alternate tables in a checkerboard.
    /// </summary>
    private class HalftoneReducer
    {

      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearHalftoneReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, true, true);
      }

      // Converts to a bitonal image by halftone reduction
      public static ImGearDIB ReduceToHalftone(ImGearDIB source, ImGearHalftoneReductionOptions options)
      {
        ImGearRGBQuad[] sourcePalette = source.Palette;
        int column, row, gray;
        uint[] rgb = new uint[3];
        int cellColumn, cellRow;
        int cellOffset = 0;
        bool rowStartsPrimary, nextCellPrimary, usePrimary;
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        ImGearDIB destination = ColorReducer.CreateBitonalImage(source); // The destination image has been created
        DibRowAccessor reader = DibRowAccessor.Create(source);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);

        // cellRow is the row inside the current band of cells, and rowStartsPrimary says which
        // table the first cell of each row uses; it flips every 4 rows. usePrimary is the table of
        // the current cell, and nextCellPrimary tracks the switch from cell to cell along a row.
        cellRow = 0;
        rowStartsPrimary = true; cellOffset = 0; usePrimary = true;

        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          writer.Stream.ajc[0] = 0;
          cellColumn = 0; nextCellPrimary = rowStartsPrimary;
          for (column = 0; column < width; column++)
          {
            reader.Stream.a();
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                // Grey is scaled to 0..32: 255 gives 32 and 128 gives 4096 / 255 = 16.
                gray = ColorReducer.ToGrayscale(reader.Stream.ajc) * 32 / 255;
                break;
              case ImGearColorSpaceIDs.I:
                gray = (int)reader.Stream.ajc[0];
                if (sourcePalette != null)
                {
                  rgb[0] = sourcePalette[gray].Red;
                  rgb[1] = sourcePalette[gray].Green;
                  rgb[2] = sourcePalette[gray].Blue;
                  gray = (ColorReducer.ToGrayscale(rgb) * 32 / 255);
                }
                break;
              case ImGearColorSpaceIDs.Gy:
                gray = (int)((reader.Stream.ajc[0] * 32) / 255u);
                break;
              default:
                gray = 0;
                break;
            }

            int threshold;
            if (usePrimary)
            {
              // cellOffset + cellColumn is cellRow * 4 + cellColumn, the entry for this pixel's
              // place inside its cell.
              threshold = ColorReducer.HalftonePrimaryThresholds[cellOffset + cellColumn];
            }
            else
            {
              threshold = ColorReducer.HalftoneAlternateThresholds[cellOffset + cellColumn];
            }

            if (gray >= threshold)
              writer.Stream.ajc[0] = 1;
            else
              writer.Stream.ajc[0] = 0;

            writer.Stream.B();
            // After the fourth column of a cell the next cell switches table: with
            // rowStartsPrimary true, columns 0..3 use the primary table, columns 4..7 the
            // alternate one, and columns 8..11 the primary one again.
            if (cellColumn == 3)
            {
              usePrimary = !nextCellPrimary; cellOffset = cellRow * 4; nextCellPrimary = !nextCellPrimary; cellColumn = 0;
            }
            else
            {
              cellColumn++;
            }
          }
          // After the fourth row of a band the starting table flips, so the cell below a primary
          // cell uses the alternate table.
          if (cellRow == 3)
          {
            rowStartsPrimary = !rowStartsPrimary; cellRow = 0;
          }
          else
          {
            cellRow++;
          }
          // Resets the per-row cell state for the next row. It must follow the cellRow update so
          // that cellOffset points at the new row inside the cell.
          usePrimary = rowStartsPrimary; cellOffset = cellRow * 4;
          writer.Commit();
        }
        return destination;
      }
    }

    /// <summary>
    /// Median-cut quantiser to an 8-bit image. ValidateOptions rejects indexed sources and
    /// MaxColors outside 16..256, so only RGB and grey pixels reach the two passes below.
    /// </summary>
    private class MedianCutReducer
    {
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearMedianCutReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, false, true);
        ColorReducer.ValidateRange(options.MaxColors, ResourceStrings.Rl(), 16, 256);
      }

      /// <summary>
      /// Makes two passes over the source. The first counts pixels into the quantizer's histogram;
      /// Quantize then turns the histogram into a palette and a bin-to-index table; the second pass
      /// writes each pixel's index, looked up by its bin. The second pass depends on Quantize
      /// having overwritten the counts.
      /// </summary>
      public static ImGearDIB ReduceByMedianCut(ImGearDIB source, ImGearMedianCutReductionOptions options)
      {
        bool fastRemap = options.FastRemap;
        int maxColors = options.MaxColors;
        int row;
        byte red, green, blue;

        MedianCutQuantizer quantizer = new MedianCutQuantizer(maxColors, fastRemap);

        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        DibRowAccessor reader = DibRowAccessor.Create(source);

        row = 0;
        for (; row < height; row++)
        {
          reader.SelectRow(row);
          switch (colorSpace)
          {
            case ImGearColorSpaceIDs.RGB:
              {
                int column;
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  red = (byte)reader.Stream.ajc[0];
                  green = (byte)reader.Stream.ajc[1];
                  blue = (byte)reader.Stream.ajc[2];
                  // The bin drops the low 3 bits of each channel: (255, 128, 8) falls into bin 1
                  // << 10 + 16 << 5 + 31 = 1567.
                  quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)] += 1;
                }
                break;
              }

            case ImGearColorSpaceIDs.Gy:
              {
                for (int column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  byte level = (byte)reader.Stream.ajc[0];
                  blue = level;
                  green = level;
                  red = level;
                  quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)]++;
                }
                break;
              }
          }
        }
        // Must run between the two passes, because it replaces every used bin's count with a
        // palette index.
        quantizer.Quantize();
        // quantizer.Palette always has 256 entries, so the destination palette does too, with
        // unused entries left black.
        ImGearDIB destination = ColorReducer.CreateEightBitImage(source, quantizer.Palette);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);
        row = 0;
        for (; row < height; row++)
        {
          reader.SelectRow(row); writer.SelectRow(row);
          switch (colorSpace)
          {
            case ImGearColorSpaceIDs.RGB:
              {
                int column;
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  red = (byte)reader.Stream.ajc[0];
                  green = (byte)reader.Stream.ajc[1];
                  blue = (byte)reader.Stream.ajc[2];
                  // Histogram now holds the palette index for the pixel's bin, not a count.
                  writer.Stream.ajc[0] = quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)];
                  writer.Stream.B();
                }
                break;
              }

            case ImGearColorSpaceIDs.Gy:
              {
                int column;
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  byte level = (byte)reader.Stream.ajc[0];
                  blue = level;
                  green = level;
                  red = level;
                  writer.Stream.ajc[0] = quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)];
                  writer.Stream.B();
                }
                break;
              }
          }
          writer.Commit();
        }

        return destination;
      }

      /// <summary>
      /// boxes holds up to 256 boxes, each covering a contiguous range of SortedColors.
      /// </summary>
      private class MedianCutQuantizer : ColorHistogram
      {
        private ColorBox[] boxes;
        public MedianCutQuantizer(int maxColors, bool fastRemap) : base(maxColors, fastRemap)
        {
          boxes = new ColorBox[256];
        }

        /// <summary>
        /// Splits boxes until TargetColorCount exist or none can be split, makes one palette entry
        /// per box, then rewrites each used bin with its palette index. Returns the number of
        /// boxes, which is also the number of palette entries filled.
        /// </summary>
        public ushort Quantize()
        {
          byte redRange;
          byte greenRange;
          byte blueRange;
          ushort position, boxIndex, splitPosition, color, boxCount;
          uint runningCount;
          int minDepth, boxToSplit, length;
          ColorBox box, lowerBox, upperBox;
          byte red, green, blue;
          uint redTotal, greenTotal, blueTotal; redTotal = greenTotal = (blueTotal = runningCount = 0);
          RedComparer redComparer = new RedComparer();
          GreenComparer greenComparer = new GreenComparer();
          BlueComparer blueComparer = new BlueComparer();

          boxCount = 0;
          box = new ColorBox();
          box.PixelCount = 0;
          position = boxIndex = splitPosition = color = 0;
          // Compacts the non-empty bins into SortedColors in ascending bin order and sums their
          // counts into the first box, which covers them all.
          while (position <= 32767)
          {
            if (Histogram[position] != 0)
            {
              SortedColors[color++] = position;
              box.PixelCount += Histogram[position];
            }
            position++;
          }
          box.LowIndex = 0;
          // color now equals the number of non-empty bins, so the first box spans all of them.
          box.HighIndex = (ushort)(color - 1);
          box.SplitDepth = 0;
          box.ComputeBounds(SortedColors);
          boxes[boxCount++] = box;

          // Each round splits the box with the smallest SplitDepth among boxes holding two or more
          // colours, taking the earliest index on ties, so boxes are split generation by
          // generation. The loop ends at TargetColorCount boxes or when every box holds a single
          // colour.
          while (boxCount < TargetColorCount)
          {
            minDepth = 255; boxToSplit = -1;
            for (boxIndex = 0; boxIndex <= boxCount - 1; boxIndex++)
            {
              if ((boxes[boxIndex].LowIndex != boxes[boxIndex].HighIndex) && (boxes[boxIndex].SplitDepth < minDepth))
              {
                minDepth = boxes[boxIndex].SplitDepth;
                boxToSplit = boxIndex;
              }
            }
            if (boxToSplit == -1)
            {
              break;
            }
            box = boxes[boxToSplit];
            redRange = (byte)(box.MaxRed - box.MinRed);
            greenRange = (byte)(box.MaxGreen - box.MinGreen);
            blueRange = (byte)(box.MaxBlue - box.MinBlue);

            length = (box.HighIndex - box.LowIndex + 1);

            // Sorts only this box's range along its widest channel; red wins ties, then green.
            if ((redRange >= greenRange) && (redRange >= blueRange))
              Array.Sort(SortedColors, box.LowIndex, length, redComparer);
            else
              if ((greenRange >= redRange) && (greenRange >= blueRange))
              Array.Sort(SortedColors, box.LowIndex, length, greenComparer);
            else
              Array.Sort(SortedColors, box.LowIndex, length, blueComparer);
            // Walks the sorted colours until the running count reaches half the box's pixels. The
            // first colour is always taken, since the count starts at 0, and the walk stops before
            // HighIndex, so both halves get at least one colour. Counts 10, 3, 3 and 4 (total 20,
            // half 10) split after the first colour into 10 and 10 pixels.
            runningCount = 0;
            for (position = box.LowIndex; position < box.HighIndex; position++)
            {
              if (runningCount >= (box.PixelCount / 2))
              {
                break;
              }
              color = SortedColors[position];
              runningCount += Histogram[color];
            }
            splitPosition = position;
            // Clone copies every field; each half then sets its own index range, pixel count,
            // depth and bounds. The lower half replaces the split box in place, and the upper half
            // is appended.
            lowerBox = box.Clone();
            lowerBox.HighIndex = (ushort)(splitPosition - 1);
            lowerBox.PixelCount = runningCount;
            lowerBox.SplitDepth = box.SplitDepth + 1;
            lowerBox.ComputeBounds(SortedColors);
            boxes[boxToSplit] = lowerBox;
            upperBox = box.Clone();
            upperBox.LowIndex = splitPosition;
            upperBox.PixelCount -= runningCount;
            upperBox.SplitDepth = box.SplitDepth + 1;
            upperBox.ComputeBounds(SortedColors);
            boxes[boxCount++] = upperBox;
          }

          boxIndex = 0;
          for (; boxIndex < boxCount; boxIndex++)
          {
            box = boxes[boxIndex];
            blueTotal = greenTotal = redTotal = 0;
            for (position = box.LowIndex; position <= box.HighIndex; position++)
            {
              color = SortedColors[position];
              red = ColorHistogram.ExtractRed(color);
              redTotal += red * Histogram[color];
              green = ColorHistogram.ExtractGreen(color);
              greenTotal += green * Histogram[color];
              blue = ColorHistogram.ExtractBlue(color);
              blueTotal += blue * Histogram[color];
            }
            // Each entry is the pixel-weighted mean of its bins' low-end colours: 3 pixels at red
            // 248 and 1 pixel at red 0 give 744 / 4 = 186.
            Palette[boxIndex].Red = (byte)(redTotal / box.PixelCount);
            Palette[boxIndex].Green = (byte)(greenTotal / box.PixelCount);
            Palette[boxIndex].Blue = (byte)(blueTotal / box.PixelCount);
          }

          // Fast remap gives each bin the index of the box it fell into. Otherwise each bin takes
          // the palette entry nearest its colour, which may belong to a different box.
          if (UseFastRemap)
          {
            boxIndex = 0;
            for (; boxIndex < boxCount; boxIndex++)
            {
              box = boxes[boxIndex];
              position = box.LowIndex;
              for (; position <= box.HighIndex; position++)
              {
                color = SortedColors[position];
                Histogram[color] = (uint)boxIndex;
              }
            }
          }
          else
          {
            boxIndex = 0;
            for (; boxIndex < boxCount; boxIndex++)
            {
              box = boxes[boxIndex];
              position = box.LowIndex;
              for (; position <= box.HighIndex; position++)
              {
                Histogram[SortedColors[position]] = ColorHistogram.FindNearestPaletteIndex(SortedColors[position], Palette, boxCount);
              }
            }
          }
          return boxCount;
        }

        /// <summary>
        /// A box is SortedColors[LowIndex..HighIndex], inclusive, with the pixel total of those
        /// bins, its split generation and the per-channel bounds of the bin colours.
        /// </summary>
        private class ColorBox
        {
          public ushort LowIndex;
          public ushort HighIndex;
          public uint PixelCount;
          public int SplitDepth;
          public byte MinRed;
          public byte MaxRed;
          public byte MinGreen;
          public byte MaxGreen;
          public byte MinBlue;
          public byte MaxBlue;
          /// <summary>
          /// Every field is a value type, so the clone's fields can be changed without touching the
          /// original box.
          /// </summary>
          public ColorBox Clone()
          {
            return (ColorBox)MemberwiseClone();
          }
          /// <summary>
          /// Rescans the box's colours for each channel's minimum and maximum; starting at 255 and
          /// 0 lets the first colour set both.
          /// </summary>
          public void ComputeBounds(ushort[] colors)
          {
            byte red;
            byte green;
            byte blue;
            MinRed = 255;
            MaxRed = 0;
            this.MinGreen = 255;
            this.MaxGreen = 0;
            this.MinBlue = 255;
            this.MaxBlue = 0;
            ushort position = LowIndex;
            for (; position <= HighIndex; position++)
            {
              ushort color = colors[position];
              red = ColorHistogram.ExtractRed(color);
              if (red > MaxRed)
              {
                MaxRed = red;
              }
              if (red < MinRed)
              {
                MinRed = red;
              }
              green = ColorHistogram.ExtractGreen(color);
              if (green > this.MaxGreen)
              {
                this.MaxGreen = green;
              }
              if (green < this.MinGreen)
              {
                this.MinGreen = green;
              }
              blue = ColorHistogram.ExtractBlue(color);
              if (blue > this.MaxBlue)
              {
                this.MaxBlue = blue;
              }
              if (blue < this.MinBlue)
              {
                this.MinBlue = blue;
              }
            }
          }
        }

        /// <summary>
        /// Orders bin indices by red. Array.Sort with an IComparer passes the ushort elements
        /// boxed, which the casts unbox. Values are at most 248, so the difference cannot overflow.
        /// </summary>
        private class RedComparer : IComparer
        {
          public int Compare(object x, object y)
          {
            return ColorHistogram.ExtractRed((ushort)x) - ColorHistogram.ExtractRed((ushort)y);
          }
        }

        private class GreenComparer : IComparer
        {
          public int Compare(object x, object y)
          {
            return ColorHistogram.ExtractGreen((ushort)x) - ColorHistogram.ExtractGreen((ushort)y);
          }
        }

        private class BlueComparer : IComparer
        {
          public int Compare(object x, object y)
          {
            return ColorHistogram.ExtractBlue((ushort)x) - ColorHistogram.ExtractBlue((ushort)y);
          }
        }
      }
    }

    /// <summary>
    /// Octree quantiser to a 4-bit or 8-bit image, with optional error diffusion and optional
    /// mapping onto a caller-supplied palette.
    /// </summary>
    private class OctreeReducer
    {
      protected const int MaxDepth = 8;
      protected const int ActiveLevelLimit = 6;
      /// <summary>
      /// FindBestIndex probes 5 colours spaced 20 apart on every channel.
      /// </summary>
      protected const int SearchWindowScale = 20;
      protected const int SearchWindowSize = 5;
      protected const int SplitThreshold = 10;
      protected const int ChannelCount = 3;

      /// <summary>
      /// Rejects indexed sources and MaxColors outside 16..256.
      /// </summary>
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearOctreeReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, false, true);
        ColorReducer.ValidateRange(options.MaxColors, ResourceStrings.Rl(), 16, 256);
      }

      /// <summary>
      /// Returns bit level of value as 0 or 1, where level 0 is the least significant bit.
      /// </summary>
      private static int GetBit(byte value, int level)
      {
        return (value & BitMasks[level]) >> level;
      }

      /// <summary>
      /// Packs one bit of each channel into a child slot 0..7 with red highest. For (200, 100, 50),
      /// level 7 gives 4 and level 6 gives 4 | 2 | 0 = 6.
      /// </summary>
      private static int GetChildIndex(ImGearRGBQuad color, int level)
      {
        return (GetBit(color.Red, level) << 2) | (GetBit(color.Green, level) << 1) | (GetBit(color.Blue, level));
      }

      private static int ColorsDiffer(ImGearRGBQuad first, ImGearRGBQuad second)
      {
        if ((first.Blue == second.Blue) && (first.Green == second.Green) && (first.Red == second.Red))
        { return 0; }
        else return 1;
      }

      /// <summary>
      /// Returns the first entry, among the first count entries, with the smallest squared RGB
      /// distance below the starting limit of 65535; an exact match stops the search. When no entry
      /// scores below that limit, index 0 is returned.
      /// </summary>
      private static int FindClosestColor(ImGearRGBQuad color, ImGearRGBQuad[] palette, int count)
      {
        int nearest = 0;
        int minDistance = 65535;
        for (int index = 0; index < count; index++)
        {
          int redDelta = palette[index].Red - color.Red;
          int greenDelta = palette[index].Green - color.Green;
          int blueDelta = palette[index].Blue - color.Blue;
          if (minDistance > redDelta * redDelta + greenDelta * greenDelta + blueDelta * blueDelta)
          {
            minDistance = redDelta * redDelta + greenDelta * greenDelta + blueDelta * blueDelta;
            nearest = index;
            if (minDistance == 0)
            { break; }
          }
        }
        return nearest;
      }

      /// <summary>
      /// First builds the tree from every source pixel, or from the first PaletteSize entries of
      /// options.Palette when that is set, trimming it to maxColors leaves after each added colour,
      /// and then collects one palette entry per leaf. A second pass maps each pixel, plus any
      /// diffused error, back through the tree to a palette index, which is translated through
      /// indexMap when a caller palette was given.
      /// </summary>
      public static ImGearDIB ReduceByOctree(ImGearDIB source, ImGearOctreeReductionOptions options)
      {
        bool fastRemap = options.FastRemap;
        bool errorDiffusion = options.ErrorDiffusion;
        int maxColors = options.MaxColors;
        int paletteSize = options.PaletteSize;
        ImGearRGBQuad[] palette = options.Palette;
        int row, column, index, red, green, blue, redError, greenError, blueError;
        byte paletteIndex;
        int remapColors = maxColors;
        // Maps an octree palette index to an index in the caller's palette; it is used only when
        // options.Palette is set.
        byte[] indexMap = new byte[256];
        OctreeBuilder builder = new OctreeBuilder(); // Creating octree
        ImGearRGBQuad color; color = new ImGearRGBQuad(); // Creating working rgb
        ImGearDIB destination;
        int[] firstLine = null;
        int[] currentLine = null;
        int currentStart = 0;
        int[] nextLine = null;
        int nextStart = 0;
        int[] readLine = null;
        int readPos = 0;
        int[] writeLine = null;
        int writePos = 0;
        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        DibRowAccessor reader = DibRowAccessor.Create(source);
        ImGearRGBQuad[] sourcePalette;
        // RGB sources keep no palette; the source palette is only read for indexed pixels.
        if (colorSpace != ImGearColorSpaceIDs.RGB && source.Palette != null)
        {
          sourcePalette = source.Palette;
        }
        else
        {
          sourcePalette = null;
        }

        DibRowAccessor writer;
        if (palette == null)
        {
          for (row = 0; row < height; row++)
          {
            reader.SelectRow(row);
            for (column = 0; column < width; column++)
            {
              reader.Stream.a();
              switch (colorSpace)
              {
                case ImGearColorSpaceIDs.RGB:
                  {
                    color.Red = (byte)reader.Stream.ajc[0];
                    color.Green = (byte)reader.Stream.ajc[1];
                    color.Blue = (byte)reader.Stream.ajc[2];

                    // trackNodes true records each new interior node in Levels, so
                    // ReduceToLeafCount can later merge it.
                    builder.AddColor(ref builder.Root, color, 0, true);
                    break;
                  }
                case ImGearColorSpaceIDs.Gy:
                  {
                    byte level;
                    color.Green = level = (byte)(reader.Stream.ajc[0]);
                    color.Blue = level;
                    color.Red = level;
                    builder.AddColor(ref builder.Root, color, 0, true);
                    break;
                  }
                case ImGearColorSpaceIDs.I:
                  builder.AddColor(ref builder.Root, sourcePalette[(int)reader.Stream.ajc[0]], 0, true);
                  break;
              }
              // One AddColor adds at most one leaf, so trimming after every pixel keeps LeafCount
              // at most maxColors between pixels, and never above the 256 slots of PaletteColors.
              builder.ReduceToLeafCount(maxColors);
            }
          }
        }
        else
        {
          for (index = 0; index < paletteSize; index++)
          {
            builder.AddColor(ref builder.Root, palette[index], 0, true);
            builder.ReduceToLeafCount(maxColors);
          }
        }
        // Walking children 0..7 depth first gives each leaf a palette index in that order.
        builder.Root.CollectPalette(builder);

        if (errorDiffusion)
        {
          // Error rows of three ints per pixel for width + 3 pixels, stored blue, green, red. The
          // extra pixel gives room for shares that reach two pixels past the current one.
          firstLine = new int[3 * (width + 3)]; int[] secondLine = new int[3 * (width + 3)];
          currentLine = firstLine; currentStart = 0; nextLine = secondLine; nextStart = 0;
        }
        if (palette != null)
        {
          ImGearRGBQuad[] octreeColors = builder.PaletteColors; int octreeColorCount = builder.PaletteCount;
          for (index = 0; index < octreeColorCount; index++)
          {
            // Each octree colour is mapped to its nearest entry among at most the first maxColors
            // entries of the caller's palette.
            int closest = FindClosestColor(octreeColors[index], palette, System.Math.Min(maxColors, palette.Length));
            if (closest >= 0)
            {
              indexMap[index] = (byte)(closest);
            }
            else
            {
              ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE,
                  ResourceStrings.RM());
            }
          }
          // Above 16 colours the output is 8-bit, with the palette copied whole. Otherwise it is
          // 4-bit, where CreateFourBitImage keeps the first 16 entries or falls back to
          // DefaultPalette16 for a shorter palette.
          if (maxColors > 16)
          {
            destination = ColorReducer.CreateEightBitImage(source, palette);
          }
          else
          {
            destination = ColorReducer.CreateFourBitImage(source, palette);
          }
        }
        else if (maxColors > 16)
        {
          destination = ColorReducer.CreateEightBitImage(source, builder.PaletteColors);
        }
        else
        {
          destination = ColorReducer.CreateFourBitImage(source, builder.PaletteColors);
        }

        writer = DibRowAccessor.CreateBuffered(destination);
        for (row = 0; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          if (errorDiffusion)
          {
            // After the swap, readLine holds the error gathered during the previous line and
            // writeLine collects error for the next line. Only its first six slots, the pad and
            // pixel 0, are cleared; the rest are first written with = as the pixels go along.
            writeLine = currentLine; writePos = currentStart; currentLine = nextLine; currentStart = nextStart; nextLine = writeLine; nextStart = writePos;
            readLine = currentLine; readPos = currentStart + 3;
            for (int clearPos = 0; clearPos < 6; clearPos++) { writeLine[writePos + clearPos] = 0; }
          }

          for (column = 0; column < width; column++)
          {
            reader.Stream.a();
            switch (colorSpace)
            {
              case ImGearColorSpaceIDs.RGB:
                red = (int)reader.Stream.ajc[0]; green = (int)reader.Stream.ajc[1]; blue = (int)reader.Stream.ajc[2];
                break;
              case ImGearColorSpaceIDs.I:
                {
                  byte sourceIndex = (byte)(reader.Stream.ajc[0]);
                  red = sourcePalette[sourceIndex].Red;
                  green = sourcePalette[sourceIndex].Green;
                  blue = sourcePalette[sourceIndex].Blue;
                  break;
                }
              case ImGearColorSpaceIDs.Gy:
                {
                  uint level = reader.Stream.ajc[0];
                  blue = (int)level;
                  green = (int)level;
                  red = (int)level;
                  break;
                }
              default:
                {
                  int level = 0; blue = level; green = level; red = level;
                  break;
                }
            }
            if (errorDiffusion)
            {
              // Error slots are stored blue, green, red, so they are read in that order; readPos
              // then points at the next pixel.
              blue += readLine[readPos++]; green += readLine[readPos++]; red += readLine[readPos++];
            }


            // The tree lookup needs bytes, so each channel is clamped to 0..255 here; the
            // unclamped sums are kept for the error.
            if ((red >= 0) && (red < 256)) { color.Red = (byte)red; }
            else { color.Red = (byte)((red < 0) ? 0 : 255); }
            if ((green >= 0) && (green < 256)) { color.Green = (byte)green; }
            else { color.Green = (byte)(((green < 0)) ? 0 : 255); }
            if ((blue >= 0) && (blue < 256)) { color.Blue = (byte)blue; }
            else { color.Blue = (byte)((blue < 0) ? 0 : 255); }

            // Fast remap, and any request for more than 16 colours, use one tree descent; only a
            // 16-colour request without fast remap uses the wider FindBestIndex search.
            if (fastRemap)
            {
              paletteIndex = (byte)(builder.Root.FindPaletteIndex(color, builder));
            }
            else if (remapColors > 16)
            {
              paletteIndex = (byte)builder.Root.FindPaletteIndex(color, builder);
            }
            else
            {
              paletteIndex = (byte)builder.Root.FindBestIndex(color, builder, SearchWindowScale, SearchWindowSize);
            }
            // With a caller palette, the octree index is translated to that palette's index.
            if (palette != null)
            {
              writer.Stream.ajc[0] = indexMap[paletteIndex];
            }
            else
            {
              writer.Stream.ajc[0] = paletteIndex;
            }
            writer.Stream.B();
            if (errorDiffusion)
            {
              // 2/16 of the error goes to each of the next two pixels in this row. In the next
              // row, 4/16 is added below-left and below, and 2/16 is assigned to each of the two
              // pixels after that.
              redError = red - builder.PaletteColors[paletteIndex].Red; greenError = green - builder.PaletteColors[paletteIndex].Green; blueError = blue - builder.PaletteColors[paletteIndex].Blue;
              readLine[readPos] += (blueError * 2) / 16; readLine[readPos + 1] += (greenError * 2) / 16; readLine[readPos + 2] += (redError * 2) / 16; readLine[readPos + 3] += (blueError * 2) / 16;
              readLine[readPos + 4] += (greenError * 2) / 16; readLine[readPos + 5] += (redError * 2) / 16; writeLine[writePos] += (blueError * 4) / 16; writeLine[writePos + 1] += (greenError * 4) / 16;
              writeLine[writePos + 2] += (redError * 4) / 16; writePos += 3; writeLine[writePos] += (blueError * 4) / 16; writeLine[writePos + 1] += (greenError * 4) / 16; writeLine[writePos + 2] += (redError * 4) / 16;
              writeLine[writePos + 3] = (blueError * 2) / 16; writeLine[writePos + 4] = (greenError * 2) / 16; writeLine[writePos + 5] = (redError * 2) / 16; writeLine[writePos + 6] = (blueError * 2) / 16;
              writeLine[writePos + 7] = (greenError * 2) / 16; writeLine[writePos + 8] = (redError * 2) / 16;
            }
          }
          writer.Commit();
        }
        return destination;
      }

      private static byte[] BitMasks = { 0x1, 0x2, 0x4, 0x8, 0x10, 0x20, 0x40, 0x80 };

      /// <summary>
      /// Interior nodes have up to 8 children, chosen by one bit of each channel. Leaves hold a
      /// pixel count and channel sums, whose mean becomes a palette colour and PaletteIndex once
      /// CollectPalette has run. A node merged by ReduceToLeafCount keeps its Children array but is
      /// marked as a leaf, so every traversal stops there.
      /// </summary>
      private class OctreeNode
      {
        public bool IsLeaf;
        public byte PaletteIndex;
        public byte Depth;
        public uint PixelCount;
        public long RedSum;
        public long GreenSum;
        public long BlueSum;
        public OctreeNode[] Children;

        public OctreeNode()
        {
          Children = new OctreeNode[8];
        }

        /// <summary>
        /// Each leaf appends its mean colour to builder.PaletteColors and stores its position as
        /// PaletteIndex: sums 600, 300 and 90 over 3 pixels give (200, 100, 30).
        /// </summary>
        public void CollectPalette(OctreeBuilder builder)
        {
          if (IsLeaf)
          {
            builder.PaletteColors[builder.PaletteCount].Red = (byte)(RedSum / PixelCount);
            builder.PaletteColors[builder.PaletteCount].Green = (byte)(GreenSum / PixelCount);
            builder.PaletteColors[builder.PaletteCount].Blue = (byte)(BlueSum / PixelCount);
            PaletteIndex = (byte)(builder.PaletteCount++); return;
          }
          int childIndex;
          for (childIndex = 0; childIndex < 8; childIndex++)
          {
            if (Children[childIndex] != null)
            {
              Children[childIndex].CollectPalette(builder);
            }
          }
        }

        /// <summary>
        /// Descends by the colour's bits, from the top bit down, until it reaches a leaf. When the
        /// path leaves the tree, AddColor grows an untracked branch, and its leaf gets the index of
        /// the existing palette colour with the smallest mean absolute channel difference. Later
        /// colours in the same cell then reach that leaf directly. The palette itself does not
        /// grow.
        /// </summary>
        public int FindPaletteIndex(ImGearRGBQuad color, OctreeBuilder builder)
        {
          int childIndex;
          int candidate;
          byte best;
          int bestDistance;
          int distance;
          ImGearRGBQuad[] colors;
          OctreeNode node = this;
          while (!node.IsLeaf)
          {
            childIndex = GetChildIndex(color, 7 - node.Depth);
            if (node.Children[childIndex] == null)
            {
              builder.AddColor(ref node.Children[childIndex], color, (byte)(node.Depth + 1), false);
              colors = builder.PaletteColors;
              // Mean absolute difference: (100, 100, 100) against (90, 120, 100) scores (10 + 20 +
              // 0) / 3 = 10. Only the PaletteCount collected entries are searched, and ties keep
              // the lower index.
              bestDistance = (ushort)(((ushort)System.Math.Abs(color.Red - colors[0].Red) + (ushort)System.Math.Abs(color.Green - colors[0].Green) + (ushort)System.Math.Abs(color.Blue - colors[0].Blue)) / 3);
              best = 0;
              for (candidate = 1; candidate <= builder.PaletteCount - 1; candidate++)
              {
                distance = (ushort)(((ushort)System.Math.Abs(color.Red - colors[candidate].Red) + (ushort)System.Math.Abs(color.Green - colors[candidate].Green) + (ushort)System.Math.Abs(color.Blue - colors[candidate].Blue)) / 3);
                if (distance < bestDistance)
                {
                  bestDistance = distance; best = (byte)candidate;
                }
              }
              // LastLeaf is the leaf AddColor ended on for this colour.
              node = builder.LastLeaf;
              node.PaletteIndex = best;
            }
            else
              node = node.Children[childIndex];
          }
          return node.PaletteIndex;
        }

        /// <summary>
        /// Looks up probe colours shifted by step * scale on every channel, for step -windowSize /
        /// 2 .. windowSize / 2 (that is -2..2 for size 5), each clamped to 0..255. It keeps the
        /// palette entry that is closest to the original colour, with ties going to the earlier
        /// probe. For (10, 10, 10) with scale 20, the probes are 0, 0, 10, 30 and 50 on every
        /// channel.
        /// </summary>
        public int FindBestIndex(ImGearRGBQuad color, OctreeBuilder builder, int scale, int windowSize)
        {
          int step, found;
          byte best = 0;
          int bestDistance, distance;
          ImGearRGBQuad[] colors;
          ImGearRGBQuad probe; probe = new ImGearRGBQuad();
          colors = builder.PaletteColors;
          bestDistance = 256 * 3;
          for (step = -windowSize / 2; step <= windowSize / 2; step++)
          {
            probe.Red = (byte)System.Math.Min(System.Math.Max(color.Red + step * scale, 0), 255);
            probe.Green = (byte)System.Math.Min(System.Math.Max(color.Green + step * scale, 0), 255);
            probe.Blue = (byte)System.Math.Min(System.Math.Max(color.Blue + step * scale, 0), 255);
            found = this.FindPaletteIndex(probe, builder);
            distance = (ushort)(((ushort)System.Math.Abs(color.Red - colors[found].Red) + (ushort)System.Math.Abs(color.Green - colors[found].Green) + (ushort)System.Math.Abs(color.Blue - colors[found].Blue)) / 3);
            if (distance < bestDistance)
            {
              bestDistance = distance;
              best = (byte)found;
            }
          }
          return best;
        }
      }

      /// <summary>
      /// The interior nodes created at one depth, Count entries long, from which PopSmallestNode
      /// takes and removes.
      /// </summary>
      private class NodeLevel
      {
        public int Count;
        public OctreeNode[] Nodes;
        public NodeLevel()
        {
          Nodes = new OctreeNode[256 + 2];
        }
      }

      /// <summary>
      /// Owns the tree and the palette built from it. Levels[d] lists the tracked interior nodes of
      /// depth d, for d in 0..5. Nodes created at depth CurrentLevel become leaves, so leaves start
      /// at depth 6 and move up as whole levels are merged away.
      /// </summary>
      private class OctreeBuilder
      {
        public byte CurrentLevel;
        public ushort LeafCount;
        public ImGearRGBQuad[] PaletteColors;
        public NodeLevel[] Levels;
        public int PaletteCount;
        public OctreeNode LastLeaf;
        public OctreeNode Root;
        public OctreeBuilder()
        {
          PaletteColors = new ImGearRGBQuad[256];
          Levels = new NodeLevel[6];
          for (int level = 0; level < 6; level++)
            Levels[level] = new NodeLevel();

          // With CurrentLevel 6, new colours end in leaves at depth 6, one below the deepest
          // tracked level.
          LeafCount = 0; CurrentLevel = 6; PaletteCount = 0;

          Root = new OctreeNode();
          Root.Depth = 0;
          Root.IsLeaf = false;
          Levels[0].Nodes[Levels[0].Count++] = Root;
          Root.PaletteIndex = 0;
          Root.PixelCount = 0;
          Root.RedSum = Root.GreenSum = Root.BlueSum = 0;
        }

        /// <summary>
        /// While there are more leaves than maxLeaves, turns the interior node with the fewest
        /// pixels at the deepest non-empty level into a leaf holding its children's sums. Its
        /// PixelCount already covers those pixels, because AddColor counts every node on a path.
        /// Merging k children removes k leaves and adds one, so 3 children lower LeafCount by 2.
        /// </summary>
        public void ReduceToLeafCount(int maxLeaves)
        {
          while (LeafCount > maxLeaves)
          {
            OctreeNode node;
            OctreeNode child;
            long redSum, greenSum, blueSum;
            ushort childIndex;
            ushort childCount = 0;
            long zero; zero = 0L; blueSum = zero; greenSum = zero; redSum = zero;
            node = PopSmallestNode();
            for (childIndex = 0; childIndex < 8; childIndex++)
            {
              if (node.Children[childIndex] != null)
              {
                childCount++;
                child = node.Children[childIndex];
                redSum += child.RedSum;
                greenSum += child.GreenSum;
                blueSum += child.BlueSum;
              }
            }
            node.IsLeaf = true;
            node.RedSum = redSum;
            node.GreenSum = greenSum;
            node.BlueSum = blueSum;
            LeafCount -= (ushort)(childCount - 1);
          }
        }

        /// <summary>
        /// Lowers CurrentLevel past empty levels, which makes new colours end in leaves one level
        /// higher. It then takes the node with the smallest PixelCount at depth CurrentLevel - 1,
        /// earliest on ties, and removes it by moving the last entry into its slot.
        /// </summary>
        private OctreeNode PopSmallestNode()
        {
          while (Levels[CurrentLevel - 1].Count == 0)
          { --CurrentLevel; }
          uint minCount; int minIndex, candidate;
          NodeLevel level = Levels[CurrentLevel - 1];
          minIndex = 0; minCount = level.Nodes[0].PixelCount;
          for (candidate = 1; candidate < level.Count; candidate++)
          {
            if (level.Nodes[candidate].PixelCount < minCount)
            {
              minCount = level.Nodes[candidate].PixelCount; minIndex = candidate;
            }
          }
          OctreeNode node = level.Nodes[minIndex];
          level.Count--;
          if (minIndex != level.Count)
          {
            level.Nodes[minIndex] = level.Nodes[level.Count];
          }
          return node;
        }

        /// <summary>
        /// Walks from start along the colour's bits, creating missing nodes. It adds 1 to the
        /// PixelCount of every node on the path and adds the colour to the sums of the leaf where
        /// it ends, which becomes LastLeaf. depth is the depth of start. start is passed by ref so
        /// that a null slot, such as a missing child, is filled in the caller's array.
        /// </summary>
        public void AddColor(ref OctreeNode start, ImGearRGBQuad color, byte depth, bool trackNodes)
        {
          OctreeNode current = start;
          OctreeNode node;
          OctreeNode parent = null;
          int childIndex = -1;
          do
          {
            if (parent != null)
            {
              node = parent.Children[childIndex];
              current = node;
            }
            else
              node = current;

            if (node == null)
            {
              node = new OctreeNode();
              node.Depth = depth;
              // A node created at depth CurrentLevel becomes a leaf and is counted. A new interior
              // node is listed in Levels only when trackNodes is set.
              node.IsLeaf = (depth == CurrentLevel);
              if (node.IsLeaf)
                LeafCount++;
              else if (trackNodes)
              {
                Levels[(int)depth].Nodes[Levels[(int)depth].Count++] = node;
              }

              if (parent != null)
                parent.Children[childIndex] = node;
              else
                start = node;
              current = node;
            }
            node.PixelCount++;
            if (node.IsLeaf)
            {
              LastLeaf = node;
              node.RedSum += (uint)color.Red;
              node.GreenSum += (uint)color.Green;
              node.BlueSum += (uint)color.Blue;
            }
            else
            {
              // Bit 7 - depth is used, so the root splits on each channel's top bit.
              int nextChild = GetChildIndex(color, 7 - depth);
              current = node.Children[nextChild];
              parent = node;
              childIndex = nextChild;
              depth++;
            }
          } while (!node.IsLeaf);
        }
      }
    }

    /// <summary>
    /// Popularity quantiser that keeps the most frequent 5-5-5 colour bins as the palette.
    /// ValidateOptions rejects indexed sources and MaxColors outside 8..256.
    /// </summary>
    private class PopularityReducer
    {
      public static void ValidateOptions(ImGearDIB source, ImGearColorSpace destinationColorSpace, int[] channelDepths, ImGearPopularityReductionOptions options)
      {
        ColorReducer.ValidateSource(source, destinationColorSpace, false, true);
        ColorReducer.ValidateRange(options.MaxColors, ResourceStrings.Rl(), 8, 256);
      }

      /// <summary>
      /// Follows the same two passes as median cut: count bins, Quantize, then write each pixel's
      /// stored bin index. Fast remap is passed as false.
      /// </summary>
      public static ImGearDIB ReduceByPopularity(ImGearDIB source, ImGearPopularityReductionOptions options)
      {
        int maxColors = options.MaxColors;

        int column, row;
        byte red, green, blue;

        PopularityQuantizer quantizer = new PopularityQuantizer(maxColors, false);

        ImGearColorSpaceIDs colorSpace = source.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask;
        int width = source.Width;
        int height = source.Height;
        DibRowAccessor reader = DibRowAccessor.Create(source);

        row = 0;
        for (; row < height; row++)
        {
          reader.SelectRow(row);
          switch (colorSpace)
          {
            case ImGearColorSpaceIDs.RGB:
              {
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  red = (byte)reader.Stream.ajc[0];
                  green = (byte)reader.Stream.ajc[1];
                  blue = (byte)reader.Stream.ajc[2];
                  quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)] += 1;
                }
                break;
              }
            case ImGearColorSpaceIDs.Gy:
              {
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  byte level = (byte)reader.Stream.ajc[0];
                  blue = level;
                  green = level;
                  red = level;
                  quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)] += 1;
                }
                break;
              }
          }
        }
        quantizer.Quantize();
        ImGearDIB destination = ColorReducer.CreateEightBitImage(source, quantizer.Palette);
        DibRowAccessor writer = DibRowAccessor.CreateBuffered(destination);

        row = 0;
        for (; row < height; row++)
        {
          reader.SelectRow(row);
          writer.SelectRow(row);
          switch (colorSpace)
          {
            case ImGearColorSpaceIDs.RGB:
              {

                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  red = (byte)reader.Stream.ajc[0];
                  green = (byte)reader.Stream.ajc[1];
                  blue = (byte)reader.Stream.ajc[2];
                  // Reads the palette index that Quantize stored in place of the bin's count.
                  writer.Stream.ajc[0] = quantizer.Histogram[((blue & ~0x7) << 7) + (((green & ~0x7) << 2)) + (red >> 3)];
                  writer.Stream.B();
                }
                break;
              }
            case ImGearColorSpaceIDs.Gy:
              {
                for (column = 0; column < width; column++)
                {
                  reader.Stream.a();
                  byte level = (byte)reader.Stream.ajc[0];
                  blue = level;
                  green = level;
                  red = level;
                  writer.Stream.ajc[0] = quantizer.Histogram[((blue & ~0x7) << 7) + ((green & ~0x7) << 2) + (red >> 3)];
                  writer.Stream.B();
                }
                break;
              }
          }
          writer.Commit();
        }

        return destination;
      }

      private class PopularityQuantizer : ColorHistogram
      {
        public PopularityQuantizer(int maxColors, bool fastRemap) : base(maxColors, fastRemap)
        {
        }

        /// <summary>
        /// Partial selection sort: after step i, colors[i] holds the i-th most frequent bin, so
        /// only the first count positions end up ordered. Equal counts are not swapped. It costs
        /// about count * length comparisons.
        /// </summary>
        private void SortByFrequency(uint[] counts, ushort[] colors, int length, int count)
        {
          for (int i = 0; i < count; i++)
          {
            for (int j = i + 1; j < length; j++)
            {
              if (counts[colors[j]] > (counts[colors[i]]))
              {
                ushort swap = colors[j];
                colors[j] = colors[i];
                colors[i] = swap;
              }
            }
          }
        }

        /// <summary>
        /// Returns TargetColorCount even when fewer palette entries were filled.
        /// </summary>
        public int Quantize()
        {
          int position = 0;
          int paletteSize;
          int colorCount = 0;
          while (position <= 32767)
          {
            if (Histogram[position] != 0)
            {
              SortedColors[colorCount++] = (ushort)position;
            }
            position++;
          }
          // With no more distinct bins than the target, every bin gets its own entry in ascending
          // bin order, and no sort is done.
          if (colorCount <= TargetColorCount)
          {
            paletteSize = colorCount;
          }
          else
          {
            paletteSize = TargetColorCount;
            SortByFrequency(Histogram, SortedColors, colorCount, paletteSize);
          }
          position = 0;
          while (position < paletteSize)
          {
            Palette[position].Red = ExtractRed(SortedColors[position]);
            Palette[position].Green = ExtractGreen(SortedColors[position]);
            Palette[position].Blue = ExtractBlue(SortedColors[position]);
            // Each kept bin maps to its own entry. Overwriting its count here is safe because the
            // sort has finished.
            Histogram[SortedColors[position]] = (uint)position;
            position++;
          }

          while (position < colorCount)
          {
            // Bins past paletteSize take the nearest kept entry.
            Histogram[SortedColors[position]] = FindNearestPaletteIndex(SortedColors[position], Palette, paletteSize);
            position++;
          }
          return TargetColorCount;
        }
      }
    }
  }
}

/*
 * Rules that decide which converter handles a pair of color spaces: Matches tests the source and
 * destination, and Create builds the converter for the layout. RGB sources and RGB targets get a
 * direct converter for each other space, and indexed-gray pairs use the palette or a one-channel
 * copy. The last rule accepts any pair and routes it through an RGB intermediate, building two
 * converters with ChannelConverter.Create and chaining them. The args object carries the palette
 * for indexed sources.
 */
using BitmapCodec;
using BitmapFormats;
using Conversion;
using ImageGear.Core;
using Imaging;

namespace Pipelines
{
   ////////////////////////////////////////////////////////////////////////////////
   // Class converts RGB color space into others.
   internal sealed class RgbSourceRule : ChannelConverter.IConverterFactory
   {
      public RgbSourceRule()
      {
      }

      public bool Matches(ImGearColorSpace srcCS, ImGearColorSpace destCS)
      {
         return ImGearColorSpaceIDs.RGB == srcCS.Color;
      }

      public ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace srcCS, object args, ImGearColorSpace destCS)
      {
         switch (destCS.Color)
         {
            // A NONE destination yields a converter that writes nothing.
            case ImGearColorSpaceIDs.NONE:
               return NoOpTransform.Create();
            case ImGearColorSpaceIDs.Gy:
            case ImGearColorSpaceIDs.I:
               return RgbToGrayFactory.Create(layout);
            case ImGearColorSpaceIDs.IHS:
               return RgbToIhsFactory.Create(layout);
            case ImGearColorSpaceIDs.HLS:
               return RgbToHlsFactory.Create(layout);
            // CMY uses InvertFactory in both directions, here and in RgbTargetRule.
            case ImGearColorSpaceIDs.CMY:
               return InvertFactory.Create(layout);
            case ImGearColorSpaceIDs.LAB:
               return RgbToLabFactory.Create(layout);
            case ImGearColorSpaceIDs.YIQ:
               return RgbToYiqFactory.Create(layout);
            case ImGearColorSpaceIDs.CMYK:
               return RgbToCmykFactory.Create(layout);
            case ImGearColorSpaceIDs.YCbCr:
               return RgbToYCbCrFactory.Create(layout);
            case ImGearColorSpaceIDs.YUV:
               return RgbToYuvFactory.Create(layout);
         }
         ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "destCS");
         return null;
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Class converts color spaces into RGB.
   internal sealed class RgbTargetRule : ChannelConverter.IConverterFactory
   {
      public RgbTargetRule()
      {
      }

      public bool Matches(ImGearColorSpace srcCS, ImGearColorSpace destCS)
      {
         return ImGearColorSpaceIDs.RGB == destCS.Color;
      }

      public ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace srcCS, object args, ImGearColorSpace destCS)
      {
         switch (srcCS.Color)
         {
            case ImGearColorSpaceIDs.NONE:
               return NoOpTransform.Create();
            case ImGearColorSpaceIDs.Gy:
               return GrayToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.I:
               // For an indexed source, args must be the ImGearRGBQuad[] palette; any other type
               // makes the cast throw InvalidCastException, and null passes through as a null
               // palette.
               return PaletteToRgbFactory.Create(layout, (ImGearRGBQuad[])args);
            case ImGearColorSpaceIDs.IHS:
               return IhsToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.HLS:
               return HlsToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.LAB:
               return LabToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.YIQ:
               return YiqToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.CMY:
               return InvertFactory.Create(layout);
            case ImGearColorSpaceIDs.CMYK:
               return CmykToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.YCbCr:
               return YCbCrToRgbFactory.Create(layout);
            case ImGearColorSpaceIDs.YUV:
               return YuvToRgbFactory.Create(layout);
         }
         ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "destCS");
         return null;
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Class converts I color scheme into gray.
   internal sealed class IndexedToGrayRule : ChannelConverter.IConverterFactory
   {
      public IndexedToGrayRule()
      {
      }

      public bool Matches(ImGearColorSpace srcCS, ImGearColorSpace destCS)
      {
         return ImGearColorSpaceIDs.I == srcCS.Color && ImGearColorSpaceIDs.Gy == destCS.Color;
      }

      public ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace srcCS, object args, ImGearColorSpace destCS)
      {
         // The same palette contract for args as the indexed case in RgbTargetRule.
         return PaletteToGrayFactory.Create(layout, (ImGearRGBQuad[])args);
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Class converts GRAY color scheme into I.
   internal sealed class GrayToIndexedRule : ChannelConverter.IConverterFactory
   {
      public GrayToIndexedRule()
      {
      }

      public bool Matches(ImGearColorSpace srcCS, ImGearColorSpace destCS)
      {
         return ImGearColorSpaceIDs.Gy == srcCS.Color && ImGearColorSpaceIDs.I == destCS.Color;
      }

      public ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace srcCS, object args, ImGearColorSpace destCS)
      {
         // A one-channel copy, so each gray value becomes the palette index unchanged.
         return CopyTransform.Create(layout, 1);
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Class converts any color scheme into others through RGB.
   internal sealed class IntermediateColorSpaceRule : ChannelConverter.IConverterFactory
   {
      public IntermediateColorSpaceRule()
      {
      }

      public bool Matches(ImGearColorSpace srcCS, ImGearColorSpace destCS)
      {
         // Accepts every pair of color spaces without checking them.
         return true;
      }

      public ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearColorSpace srcCS, object args, ImGearColorSpace destCS)
      {
         // The intermediate keeps destCS's non-Color bits and replaces its Color bits with RGB:
         // Value & ~Color clears the Color bits, and OR-ing in RGB sets the new ones.
         ImGearColorSpace intermediate = new ImGearColorSpace((ImGearColorSpaceIDs)((int)ImGearColorSpaceIDs.RGB | (int)destCS.Value & ~(int)destCS.Color));
         // The first step converts the source into the intermediate space, passing args on so an
         // indexed source still gets its palette.
         ChannelConverter first = ChannelConverter.Create(layout, srcCS, args, intermediate);
         // The second step starts from RGB, so no palette is needed and args is null.
         ChannelConverter second = ChannelConverter.Create(layout, intermediate, null, destCS);
         // The chained converter allocates its buffer with the intermediate's channel count.
         return ChainedTransform.Create(layout, intermediate, first, second);
      }
   }
}

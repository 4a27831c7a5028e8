/*
 * Each factory turns a transform layout's channel depth into the converter class that works on
 * that element type: Byte, Short or Int arrays. Every Create first calls
 * PlanValidator.AssertKnownDepth and then switches on layout.Depth, returning null for a depth
 * outside those three cases. The gray, palette and RGB factories build fixed converters, passing
 * along the palette array or the layout's bit count where the converter takes one.
 * VectorTransformFactory instead wraps any IPairHandler in a per-depth loop, which is how the
 * color space factories build their converters.
 */
using BitmapFormats;
using Conversion;
using ImageGear.Core;
using Imaging;
using Palettes;
using ColorTransform = Conversion.ColorTransform;

namespace BitmapCodec
{
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from RGB into gray for the layout's channel depth.
   internal sealed class RgbToGrayFactory
   {
      /// <summary>
      /// The private constructor keeps the class from being instantiated; only the static Create is
      /// used.
      /// </summary>
      private RgbToGrayFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         PlanValidator.AssertKnownDepth(layout);
         switch (layout.Depth)
         {
            case PixelFormats.ColorModelKind.Byte:
               return new RgbToGrayByte();
            case PixelFormats.ColorModelKind.Short:
               return new RgbToGrayShort();
            case PixelFormats.ColorModelKind.Int:
               // Only the Int converter takes the layout's bit count; the Byte and Short
               // converters use fixed integer weights and a fixed shift.
               return new RgbToGrayInt(layout.Bits);
            default:
               // Reached when the depth is none of the three kinds, in which case null is returned
               // instead of a converter.
               return null;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from gray into RGB for the layout's channel depth.
   internal sealed class GrayToRgbFactory
   {
      private GrayToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout)
      {
         PlanValidator.AssertKnownDepth(layout);
         switch (layout.Depth)
         {
            case PixelFormats.ColorModelKind.Byte:
               return new GrayToRgbByte();
            case PixelFormats.ColorModelKind.Short:
               return new GrayToRgbShort();
            case PixelFormats.ColorModelKind.Int:
               return new GrayToRgbInt();
            default:
               return null;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from palette indices into gray for the layout's channel depth.
   internal sealed class PaletteToGrayFactory
   {
      private PaletteToGrayFactory()
      {
      }

      /// <summary>
      /// The palette array is handed to the converter as is, and each source sample is later used
      /// as an index into it, so it must cover every index value present in the image.
      /// </summary>
      public static ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearRGBQuad[] palette)
      {
         PlanValidator.AssertKnownDepth(layout);
         switch (layout.Depth)
         {
            case PixelFormats.ColorModelKind.Byte:
               return new PaletteToGrayByte(palette);
            case PixelFormats.ColorModelKind.Short:
               return new PaletteToGrayShort(palette);
            case PixelFormats.ColorModelKind.Int:
               return new PaletteToGrayInt(palette);
            default:
               return null;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates converters from palette indices into RGB for the layout's channel depth.
   internal sealed class PaletteToRgbFactory
   {
      private PaletteToRgbFactory()
      {
      }

      public static ChannelConverter Create(ColorTransform.TransformLayout layout, ImGearRGBQuad[] palette)
      {
         PlanValidator.AssertKnownDepth(layout);
         switch (layout.Depth)
         {
            case PixelFormats.ColorModelKind.Byte:
               return new PaletteToRgbByte(palette);
            case PixelFormats.ColorModelKind.Short:
               return new PaletteToRgbShort(palette);
            case PixelFormats.ColorModelKind.Int:
               return new PaletteToRgbInt(palette);
            default:
               return null;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Creates per-pixel vector converters for the layout's channel depth.
   internal sealed class VectorTransformFactory
   {
      private VectorTransformFactory()
      {
      }

      /// <summary>
      /// The handler does the per-pixel math on doubles; the class chosen here only decides how
      /// three channels are read from and written to the element array.
      /// </summary>
      public static ChannelConverter Create(IPairHandler handler, ColorTransform.TransformLayout layout)
      {
         PlanValidator.AssertKnownDepth(layout);
         switch (layout.Depth)
         {
            case PixelFormats.ColorModelKind.Byte:
               return new VectorTransformByte(handler);
            case PixelFormats.ColorModelKind.Short:
               return new VectorTransformShort(handler);
            case PixelFormats.ColorModelKind.Int:
               return new VectorTransformInt(handler);
            default:
               return null;
         }
      }
   }
}

/*
 * Wraps an IPairHandler so it runs over three-channel pixels stored in byte, short or int arrays.
 * Each Convert loads one pixel into a ColorVector, lets the handler compute the output vector,
 * stores it and advances by the strides. This way the same handler math serves every element
 * width, and the classes differ only in the Load and Store pair they call.
 */
using BitmapCodec;
using ImageGear.Core;

namespace BitmapFormats
{
   ////////////////////////////////////////////////////////////////////////////////
   // Applies a per-pixel vector handler to 8-bit three-channel pixels.
   internal sealed class VectorTransformByte : ChannelConverter
   {
      /// <summary>
      /// The per-pixel math, shared by every call; the handlers shown hold only values set in their
      /// constructors.
      /// </summary>
      private IPairHandler handler;

      public VectorTransformByte(IPairHandler handler)
      {
         this.handler = handler;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         byte[] src = (byte[])source.Content;
         byte[] dst = (byte[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         // One input and one output vector per call are reused for all pixels, avoiding an
         // allocation per pixel. The handler may overwrite the input because the next load
         // replaces all three channels.
         ColorVector input = new ColorVector();
         ColorVector output = new ColorVector();
         while (count-- != 0)
         {
            input.LoadBytes(src, sourceIndex);
            handler.Handle(input, output);
            // Storing truncates, so the handler must leave channels within the element's range.
            output.StoreBytes(dst, destinationIndex);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Applies a per-pixel vector handler to 16-bit three-channel pixels.
   internal sealed class VectorTransformShort : ChannelConverter
   {
      private IPairHandler handler;

      public VectorTransformShort(IPairHandler handler)
      {
         this.handler = handler;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         short[] src = (short[])source.Content;
         short[] dst = (short[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         ColorVector input = new ColorVector();
         ColorVector output = new ColorVector();
         while (count-- != 0)
         {
            // Reads the 16-bit channels as unsigned values.
            input.LoadShorts(src, sourceIndex);
            handler.Handle(input, output);
            output.StoreShorts(dst, destinationIndex);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
   ////////////////////////////////////////////////////////////////////////////////
   // Applies a per-pixel vector handler to 32-bit three-channel pixels.
   internal sealed class VectorTransformInt : ChannelConverter
   {
      private IPairHandler handler;

      public VectorTransformInt(IPairHandler handler)
      {
         this.handler = handler;
      }

      public override void Convert(ImGearArrayRef source, int sourceStride, ImGearArrayRef destination, int destinationStride, int count)
      {
         int[] src = (int[])source.Content;
         int[] dst = (int[])destination.Content;
         int sourceIndex = source.Offset;
         int destinationIndex = destination.Offset;
         ColorVector input = new ColorVector();
         ColorVector output = new ColorVector();
         while (count-- != 0)
         {
            // Reads the 32-bit channels as unsigned values, up to 4294967295.
            input.LoadInts(src, sourceIndex);
            handler.Handle(input, output);
            output.StoreInts(dst, destinationIndex);
            sourceIndex += sourceStride;
            destinationIndex += destinationStride;
         }
      }
   }
}

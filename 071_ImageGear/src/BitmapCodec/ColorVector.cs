/*
 * Holds one pixel's three channels as doubles so color formulas can run in floating point. It has
 * load and store methods for each element width, plus in-place arithmetic that handlers chain
 * together. Loads read each element as unsigned and stores cast back the same way, so channels
 * must be in range before storing.
 */
using System;

namespace BitmapCodec
{
   ////////////////////////////////////////////////////////////////////////////////
   // Three color channels of one pixel held as doubles.
   internal sealed class ColorVector
   {
      /// <summary>
      /// The fields are public so handlers can read and write channels directly between arithmetic
      /// calls.
      /// </summary>
      public double Channel0;
      public double Channel1;
      public double Channel2;

      public ColorVector() : this(0d, 0d, 0d)
      {
      }

      public ColorVector(double channel0, double channel1, double channel2)
      {
         Channel0 = channel0;
         Channel1 = channel1;
         Channel2 = channel2;
      }

      public void LoadBytes(byte[] data, int offset)
      {
         Channel0 = data[offset];
         Channel1 = data[offset + 1];
         Channel2 = data[offset + 2];
      }

      public void LoadShorts(short[] data, int offset)
      {
         // The ushort cast reads the signed element as unsigned, so a stored -1 loads as 65535.
         Channel0 = (ushort)data[offset];
         Channel1 = (ushort)data[offset + 1];
         Channel2 = (ushort)data[offset + 2];
      }

      public void LoadInts(int[] data, int offset)
      {
         // Likewise, a stored int of -1 loads as 4294967295.
         Channel0 = (uint)data[offset];
         Channel1 = (uint)data[offset + 1];
         Channel2 = (uint)data[offset + 2];
      }

      public void StoreBytes(byte[] data, int offset)
      {
         // The casts truncate toward zero, so 254.9 stores as 254. Handlers clamp first because
         // converting a double outside the target range has no defined result in unchecked C#.
         data[offset] = (byte)Channel0;
         data[offset + 1] = (byte)Channel1;
         data[offset + 2] = (byte)Channel2;
      }

      public void StoreShorts(short[] data, int offset)
      {
         // Going through ushort writes values above 32767 as negative shorts, the reverse of
         // LoadShorts.
         data[offset] = (short)(ushort)Channel0;
         data[offset + 1] = (short)(ushort)Channel1;
         data[offset + 2] = (short)(ushort)Channel2;
      }

      public void StoreInts(int[] data, int offset)
      {
         data[offset] = (int)(uint)Channel0;
         data[offset + 1] = (int)(uint)Channel1;
         data[offset + 2] = (int)(uint)Channel2;
      }

      public void DivideAll(double value)
      {
         Divide(value, value, value);
      }

      public void MultiplyAll(double value)
      {
         Multiply(value, value, value);
      }

      public void ClampChannels(double min, double max)
      {
         Channel0 = Clamp(min, Channel0, max);
         Channel1 = Clamp(min, Channel1, max);
         Channel2 = Clamp(min, Channel2, max);
      }

      public void Add(double value0, double value1, double value2)
      {
         Channel0 += value0;
         Channel1 += value1;
         Channel2 += value2;
      }

      public void Subtract(double value0, double value1, double value2)
      {
         Channel0 -= value0;
         Channel1 -= value1;
         Channel2 -= value2;
      }

      public void Multiply(double value0, double value1, double value2)
      {
         Channel0 *= value0;
         Channel1 *= value1;
         Channel2 *= value2;
      }

      public void Divide(double value0, double value1, double value2)
      {
         // Dividing by zero gives infinity or NaN rather than throwing, since the values are
         // doubles.
         Channel0 /= value0;
         Channel1 /= value1;
         Channel2 /= value2;
      }

      private static double Clamp(double min, double value, double max)
      {
         return Math.Max(min, Math.Min(value, max));
      }
   }
}

/*
 * Alters the samples of an AlignedDib in place. Each pixel gets contrast around its channel mean,
 * brightness scaling, a blend toward the maximum value on randomly flagged columns, one Gaussian
 * noise offset and fixed per-channel offsets, and results are clamped to the sample range. Noise
 * builds the filter and then calls NoiseRGB. The constructor turns the levels into fixed-point
 * factors (256 stands for 1.0) and builds the noise table and defect flags. NoiseRGB walks rows B
 * to F and hands each row to an overload chosen by sample type. 8- and 16-bit BGR rows are passed
 * through a temporary buffer between BgrRgbSwap calls.
 */
namespace A
{
   using System;
   using ImageGear.Core;

   /// <summary>
   /// Summary description for NoiseFilter.
   /// </summary>
   internal class NoiseFilter : RectangleFilterBase
   {
      /// <summary>
      /// Noise offsets, built like GaussianNoise's table but with sigma rescaled to the sample
      /// range.
      /// </summary>
      private int[] _noise;
      /// <summary>
      /// One flag per column index up to E; flagged columns get the blend toward the maximum value.
      /// </summary>
      private bool[] _defects;
      /// <summary>
      /// Contrast, brightness and defect strength in 8.8 fixed point: a level of 1.0 becomes 256,
      /// and the products are shifted right by 8.
      /// </summary>
      private int _coef;
      private int _q;
      private int _strt;
      private Annotations.Model.AlignedDib _dibPage;
      private Random _rnd;

      /// <summary>
      /// Clamp limits of the sample range; the long copies serve the 32-bit overloads, where int
      /// products could exceed the int range.
      /// </summary>
      private int _MaxPixelValue;
      private int _MinPixelValue;
      private long _MaxPixelValueLong;
      private long _MinPixelValueLong;

      /// <summary>
      /// Fixed offsets for channels 0 to 2, one per channel.
      /// </summary>
      private int[] _inc = new int[3];

      public NoiseFilter(ImageGear.Core.ImGearDIB dibPage,
                  double contrastLevel, double sigma, double brightnessLevel,
                  double saltPepperLevel, int defectsTotal, double[] brightnessProtection,
                  ImageGear.Core.IImGearRectangle roiRect):
         base(dibPage, roiRect)
      {
         // dibPage must be an AlignedDib; the cast throws InvalidCastException otherwise.
         _dibPage = (Annotations.Model.AlignedDib)dibPage;

         if (sigma < 0)
            sigma = 0;

         _coef = (int)(contrastLevel * 256);
         _q = (int)(brightnessLevel * 256);
         _strt = (int)(saltPepperLevel * 256);

         // The range comes from the first channel depth: 8 bits gives 0 to 255, or -127 to 127
         // when Signed.
         _MaxPixelValueLong = (1L << _dibPage.ChannelDepths[0]) - 1;
         if (_dibPage.Signed == true)
         {
            _MaxPixelValueLong /= 2;
            _MinPixelValueLong = -_MaxPixelValueLong;
         }
         else
         {
            _MinPixelValueLong = 0;
         }

         if ((sigma * sigma) > 1e-12)
         {
            // sigma is given on a 0 to 256 scale; 10 on 16-bit samples becomes 10 * 65535 / 256,
            // about 2560.
            sigma = (sigma * _MaxPixelValueLong) / 256.0;

            _noise = new int[1025];

            double sq = Math.Sqrt(2 * Math.PI) * sigma;
            double x = 1.0 / sq / ((_noise.Length / 2) + 1);
            double y = x;
            int n;

            for (n = 0; n < _noise.Length / 2; n++, y += x)
            {
               _noise[n] = (int)(Math.Sqrt(-2.0 * sigma * sigma * Math.Log(sq * y)) + .5);
               _noise[_noise.Length - 1 - n] = -_noise[n];
            }

            _noise[n] = 0;
         }
         else
         {
            _noise = new int[1];
         }

         _rnd = new Random();
         _defects = new bool[E + 1];

         // Each protection level is a fraction of the maximum; 0.1 on 8-bit samples adds 25.
         _inc[0] = (int)(brightnessProtection[0] * _MaxPixelValueLong);
         _inc[1] = (int)(brightnessProtection[1] * _MaxPixelValueLong);
         _inc[2] = (int)(brightnessProtection[2] * _MaxPixelValueLong);

         _MaxPixelValue = (int)_MaxPixelValueLong;
         _MinPixelValue = (int)_MinPixelValueLong;

         // defectsTotal becomes a mean gap. Width 1000 with 10 defects gives 100, and each step
         // then advances between 1 and 100 columns, with the bound itself random, until it passes
         // E. Column 0 is never flagged because the first step is at least 1.
         if (defectsTotal > 0)
         {
            defectsTotal = _dibPage.Width / defectsTotal;
            if (defectsTotal < 1) defectsTotal = 1;
            int i = 0;

            for (; ; )
            {
               i += _rnd.Next() % (_rnd.Next() % defectsTotal + 1) + 1;
               if (i > E) break;
               _defects[i] = true;
            }
         }
      } // Constructor

      private void NoiseRGB()
      {
         byte[] pbPix = null;
         ushort[] pwPix = null;
         int channelCount;
         // Only the low byte of the colour space value is compared with the BGR ID.
         int dibType = (int)_dibPage.ColorSpace.Value & 0x0ff;

         if (dibType == (int)ImGearColorSpaceIDs.BGR)
         {
            // BGR rows use a buffer of C pixels by 3 channels: ushort for 16-bit samples, byte
            // otherwise.
            channelCount = 3;
            if (_dibPage.BitsPerChannel == 16)
               pwPix = new ushort[C * 3];
            else
               pbPix = new byte[C * 3];
         }
         else
         {
            pbPix = null;
            // Only the colour channels are adjusted, while the step passed below is the full
            // ChannelCount, so any extra channels are stepped over untouched.
            channelCount = _dibPage.ColorSpace.ColorChannelCount;
         }

         int y;
         int bitsPerPixel = _dibPage.BitsPerChannel;
         bool signed = _dibPage.Signed;
         int pixBase;

         for (y = B; y <= F; y++)   // main processing cycle
         {
            // Row start plus A pixels of ChannelCount samples each.
            pixBase = _dibPage.GetRowOffset(y) + A * _dibPage.ChannelCount;

            if (pbPix != null)
            {
               BgrRgbSwap8.A((byte[])_dibPage.ImageData, pixBase, pbPix, _dibPage.ChannelCount, C);
               // The buffer packs three channels per pixel, so its step equals channelCount.
               NoiseRGB(pbPix, 0, channelCount, channelCount);
               BgrRgbSwap8.B(pbPix, (byte[])_dibPage.ImageData, pixBase, _dibPage.ChannelCount, C);
            }
            else if (pwPix != null)
            {
               BgrRgbSwap16.A((ushort[])_dibPage.ImageData, pixBase, pwPix, _dibPage.ChannelCount, C);
               NoiseRGB(pwPix, 0, channelCount, channelCount);
               BgrRgbSwap16.B(pwPix, (ushort[])_dibPage.ImageData, pixBase, _dibPage.ChannelCount, C);
            }
            else
            {
               // Depths other than 8, 16 and 32 leave the row unchanged.
               switch (bitsPerPixel)
               {         // subtask for every data row
                  case 8:
                     if (signed == true)
                        NoiseRGB((sbyte[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     else
                        NoiseRGB((byte[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     break;
                  case 16:
                     if (signed == true)
                        NoiseRGB((short[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     else
                        NoiseRGB((ushort[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     break;
                  case 32:
                     if (signed == true)
                        NoiseRGB((int[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     else
                        NoiseRGB((uint[])_dibPage.ImageData, pixBase, channelCount, _dibPage.ChannelCount);
                     break;
               } // internal switch
            }
         }
      } // NoiseRGB()

      /// <summary>
      /// For each x from A to E, one noise value d is drawn and shared by all channels, and w is
      /// the channel mean. Each channel is then moved from w by _coef/256, scaled by _q/256,
      /// blended on defect columns, offset by d and _inc, and clamped. In this and the other signed
      /// overloads, brightness scales around 0.
      /// </summary>
      private void NoiseRGB(sbyte[] pixels, int pixNum, int pixCount, int stepX)
      {
         int d = 0;
         int l = _noise.Length;
         int strt_b = _strt * _MaxPixelValue;
         int strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];
            int w = 0, i;

            for (i = 0; i < pixCount; i++) w += pixels[pixNum + i];
            w /= pixCount;

            for (i = 0; i < pixCount; i++)
            {
               int v = w + (((pixels[pixNum + i] - w) * _coef) >> 8);
               v = (_q * v) >> 8;
               // Defect blend example: with _strt 64 and maximum 127, strt_b = 8128 and strt_c =
               // 192, so v = 100 becomes (8128 + 19200) >> 8 = 106, about a quarter of the way to
               // the maximum.
               if (_defects[x] == true)
                  v = (strt_b + strt_c * v) >> 8;

               v += d + _inc[i];

               if (v < _MinPixelValue)
                  pixels[pixNum + i] = (sbyte)_MinPixelValue;
               else if (v > _MaxPixelValue)
                  pixels[pixNum + i] = (sbyte)_MaxPixelValue;
               else pixels[pixNum + i] = (sbyte)v;
            }

            pixNum += stepX;
         }
      }

      /// <summary>
      /// Unsigned version: q_2 makes brightness scale around half the maximum, since (q_2 + _q*v)
      /// &gt;&gt; 8 equals Max/2 + _q*(v - Max/2)/256. With 8 bits and _q 128, q_2 = 16320, so 255
      /// becomes 191 and 0 becomes 63.
      /// </summary>
      private void NoiseRGB(byte[] pixels, int pixNum, int pixCount, int stepX)
      {
         int v;
         int q_2 = ((256 - _q) * _MaxPixelValue) / 2;
         int d;
         int l = _noise.Length;
         int strt_b = _strt * _MaxPixelValue;
         int strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];

            int w = 0;
            int i;
            for (i = 0; i < pixCount; i++)
               w += pixels[pixNum + i];
            w /= pixCount;

            for (i = 0; i < pixCount; i++)
            {
               // Example: channels 200, 100, 0 with _coef 128 give w = 100 and results 150, 100,
               // 50; _coef 256 leaves them unchanged.
               v = w + (((pixels[pixNum + i] - w) * _coef) >> 8);
               v = (q_2 + _q * v) >> 8;
               if (_defects[x] == true)
                  v = (strt_b + strt_c * v) >> 8;

               v += d + _inc[i];

               // The lower clamp is 0, the minimum for unsigned samples.
               if (v < 0)
                  pixels[pixNum + i] = 0;
               else if (v > _MaxPixelValue)
                  pixels[pixNum + i] = (byte)_MaxPixelValue;
               else
                  pixels[pixNum + i] = (byte)v;
            }

            pixNum += stepX;
         }
      }

      /// <summary>
      /// Same steps as the sbyte overload, for 16-bit signed samples.
      /// </summary>
      private void NoiseRGB(short[] pixels, int pixNum, int pixCount, int stepX)
      {
         int v;
         int d = 0;
         int l = _noise.Length;
         int strt_b = _strt * _MaxPixelValue;
         int strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];

            int w = 0;
            int i;

            for (i = 0; i < pixCount; i++) w += pixels[pixNum + i];
            w /= pixCount;

            for (i = 0; i < pixCount; i++)
            {
               v = w + (((pixels[pixNum + i] - w) * _coef) >> 8);
               v = (_q * v) >> 8;
               if (_defects[x] == true)
                  v = (strt_b + strt_c * v) >> 8;

               v += d + _inc[i];

               if (v < _MinPixelValue)
                  pixels[pixNum + i] = (short)_MinPixelValue;
               else if (v > _MaxPixelValue)
                  pixels[pixNum + i] = (short)_MaxPixelValue;
               else pixels[pixNum + i] = (short)v;
            }

            pixNum += stepX;
         }
      }

      /// <summary>
      /// Same steps as the byte overload, for 16-bit unsigned samples.
      /// </summary>
      private void NoiseRGB(ushort[] pixels, int pixNum, int pixCount, int stepX)
      {
         int v;
         int q_2 = ((256 - _q) * _MaxPixelValue) / 2;
         int d;
         int l = _noise.Length;
         int strt_b = _strt * _MaxPixelValue;
         int strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];

            int w = 0;
            int i;

            for (i = 0; i < pixCount; i++) w += pixels[pixNum + i];
            w /= pixCount;

            for (i = 0; i < pixCount; i++)
            {
               v = w + (((pixels[pixNum + i] - w) * _coef) >> 8);
               v = (q_2 + _q * v) >> 8;
               if (_defects[x] == true)
                  v = (strt_b + strt_c * v) >> 8;

               v += d + _inc[i];

               if (v < 0)
                  pixels[pixNum + i] = 0;
               else if (v > _MaxPixelValue)
                  pixels[pixNum + i] = (ushort)_MaxPixelValue;
               else
                  pixels[pixNum + i] = (ushort)v;
            }

            pixNum += stepX;
         }
      }

      /// <summary>
      /// 32-bit signed: the mean, intermediate values and defect factors are long, so products of a
      /// factor with a channel difference cannot overflow int.
      /// </summary>
      private void NoiseRGB(int[] pixels, int pixNum, int pixCount, int stepX)
      {
         int d = 0;
         int l = _noise.Length;
         long strt_b = _strt * _MaxPixelValueLong;
         long strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];

            long w = 0;
            int i;

            for (i = 0; i < pixCount; i++) w += pixels[pixNum + i];
            w /= pixCount;

            for (i = 0; i < pixCount; i++)
            {
               long vl = w + (((pixels[pixNum + i] - w) * _coef) >> 8);
               vl = (_q * vl) >> 8;
               if (_defects[x] == true)
                  vl = (strt_b + strt_c * vl) >> 8;

               vl += d + _inc[i];

               if (vl < _MinPixelValueLong)
                  pixels[pixNum + i] = (int)_MinPixelValueLong;
               else if (vl > _MaxPixelValueLong)
                  pixels[pixNum + i] = (int)_MaxPixelValueLong;
               else pixels[pixNum + i] = (int)vl;
            }

            pixNum += stepX;
         }
      }

      /// <summary>
      /// 32-bit unsigned: the byte overload's steps, done in long and clamped against
      /// _MaxPixelValueLong.
      /// </summary>
      private void NoiseRGB(uint[] pixels, int pixNum, int pixCount, int stepX)
      {
         int ix;

         long v;
         long q_2 = ((256 - _q) * _MaxPixelValueLong) / 2;
         int d = 0;
         int l = _noise.Length;
         long strt_b = _strt * _MaxPixelValueLong;
         long strt_c = 256 - _strt;

         for (int x = A; x <= E; x++)
         {
            d = _noise[_rnd.Next(l)];

            long w = 0;

            for (ix = 0; ix < pixCount; ix++) w += pixels[pixNum + ix];
            w /= pixCount;

            for (ix = 0; ix < pixCount; ix++)
            {
               v = w + (((pixels[pixNum + ix] - w) * _coef) >> 8);
               v = (q_2 + _q * v) >> 8;
               if (_defects[x] == true)
                  v = (strt_b + strt_c * v) >> 8;

               v += d + _inc[ix];

               if (v < 0)
                  pixels[pixNum + ix] = 0;
               else if (v > _MaxPixelValueLong)
                  pixels[pixNum + ix] = (uint)_MaxPixelValueLong;
               else
                  pixels[pixNum + ix] = (uint)v;
            }

            pixNum += stepX;
         }
      } // NoiseRGB()

      /// <summary>
      /// Builds the filter, runs it once, and returns the same dibPage object, now modified.
      /// </summary>
      public static ImGearDIB Noise(ImGearDIB dibPage, double contrastLevel, double sigma,
                                double brightnessLevel, double saltPepperLevel, int defectsTotal,
                                double[] brightnessProtection, IImGearRectangle roiRect)
      {
         NoiseFilter noiseFilter = new NoiseFilter(dibPage, contrastLevel, sigma, brightnessLevel, saltPepperLevel, defectsTotal, brightnessProtection, roiRect);
         noiseFilter.NoiseRGB();

         return dibPage;
      } // Noise()
   } // class NoiseFilter
}

/*
 * Rejects a pixel (returns true) when any channel lies outside the start pixel's value plus or
 * minus threshold, for use as the stop test of a region fill.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Processing
{
   /// <summary>
   /// This class is used to create a ROI mask based on an active selection.
   /// </summary>
   public class ImGearPixelCheckerThreshold : IImGearPixelChecker
   {
      int[] min;
      int[] max;

      /// <summary>
      /// Bounds per channel: a start value of 100 with threshold 10 gives 90 to 110 inclusive.
      /// </summary>
      public ImGearPixelCheckerThreshold(ImGearPixel startPixel, int threshold)
      {
         min         = new int[startPixel.ChannelCount];
         max         = new int[startPixel.ChannelCount];

         for (int ch = 0; ch < startPixel.ChannelCount; ch++)
         {
            min[ch] = startPixel[ch] - threshold;
            max[ch] = startPixel[ch] + threshold;
         }
      }

      public bool CheckPixel(ImGearPixel pixel)
      {
         // pixel.A.Length sets how many channels are compared, so the pixel must not have more
         // channels than startPixel.
         int cch = pixel.A.Length;

         switch (pixel.BitsPerChannel)
         {
            case 8:
            {
               byte[] arr = (byte[])pixel.A;
               for (int cch2 = 0; cch2 < cch; cch2++)
               {
                  // The first channel outside its bounds returns true at once; 111 against 90 to
                  // 110 does.
                  if (arr[cch2] < this.min[cch2] || arr[cch2] > this.max[cch2])
                     return true;
               }
               break;
            }
            case 16:
            {
               // 16-bit samples are compared as signed Int16 values.
               Int16[] arr = (Int16[])pixel.A;
               for (int cch3 = 0; cch3 < cch; cch3++)
               {
                  if (arr[cch3] < this.min[cch3] || arr[cch3] > this.max[cch3])
                     return true;
               }
               break;
            }
            case 32:
            {
               int[] arr = (int[])pixel.A;
               for (int cch4 = 0; cch4 < cch; cch4++)
               {
                  if (arr[cch4] < this.min[cch4] || arr[cch4] > this.max[cch4])
                     return true;
               }
               break;
            }
         }
         // Pixels inside all bounds, and depths other than 8, 16 or 32, return false.
         return false;
      }
   }
}

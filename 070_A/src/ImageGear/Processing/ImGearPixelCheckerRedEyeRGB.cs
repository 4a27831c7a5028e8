/*
 * Acts as the stop test for a region fill. A pixel is rejected when its first channel is below the
 * sum of the other two times threshold, and for 8-bit data also when that channel is below 64.
 */
using System;
using ImageGear.Core;

namespace ImageGear.Processing
{
   public class ImGearPixelCheckerRedEyeRGB : IImGearPixelChecker
   {
      double threshold;

      public ImGearPixelCheckerRedEyeRGB(double threshold)
      {
         this.threshold = threshold;
      }

      public bool CheckPixel(ImGearPixel pixel)
      {
         int cch = pixel.A.Length;

         switch (pixel.BitsPerChannel)
         {
            case 8:
            {
               byte[] arr = (byte[])pixel.A;
               // Example: with threshold 0.6, pixel 150, 100, 50 is below neither 90 nor 64, so
               // false is returned and the pixel counts as inside.
               if (arr[0] < 64 || arr[0] < (int)(((int)(arr[1] + arr[2])) * threshold))
                  return true;
               break;
            }
            case 16:
            {
               Int16[] arr = (Int16[])pixel.A;
               if (arr[0] < (int)(((int)(arr[1] + arr[2])) * threshold))
                  return true;
               break;
            }
            case 32:
            {
               int[] arr = (int[])pixel.A;
               if (arr[0] < (int)(((int)(arr[1] + arr[2])) * threshold))
                  return true;
               break;
            }
         }
         // Pixels passing the tests, and depths other than 8, 16 or 32, return false.
         return false;
      }
   }
}

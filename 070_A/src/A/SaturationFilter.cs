/*
 * Changes colour saturation in place while the constructor runs, by mixing each channel of an
 * 8-bit, three-sample pixel with the pixel's channel mean, and optionally stretching the result
 * around 128.
 */
namespace A
{
   using ImageGear.Processing;
   using ImageGear.Core;

   internal class SaturationFilter
   {
      public SaturationFilter(ImGearRasterPage page, double level, bool bAutoContrast)
      {
         // A level of 1 keeps colours, 0 gives grey, and values above 1 push channels away from
         // the mean; results are clamped to 0 to 255.
         double Savings =  level;
         double unSavings = (1 - Savings);
         int i;

         for (i = 0; i < page.DIB.Height; i++)
         {

            byte[] b = page.DIB.GetRaster(i).Content as byte[];

            int offset = page.DIB.GetRaster(i).Offset;
            int upperBound = page.DIB.Width * 3 + offset;
            for (int win = offset; win < upperBound; win += 3)
            {
               // Example: 200, 100, 0 at level 0.5 has mean 100 and becomes 150, 100, 50.
               double gray = (b[win] + b[win + 1] + b[win + 2]) / 3.0;

               for (int j = 0; j < 3; j++)
               {
                  double g = b[win + j] * Savings + gray * unSavings;
                  // With auto-contrast, the distance from 128 is scaled by level too, so 150 at
                  // level 0.5 becomes 139.
                  g = bAutoContrast ? (g - 128) * Savings + 128 : g;

                  if (g < 0) g = 0;
                  if (g > 255)
                     g = 255;

                  b[win + j] = (byte)g;
               }
            }
         }

      }

   }
}

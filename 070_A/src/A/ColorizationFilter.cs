/*
 * Colorizes a raster page in place while the constructor runs. It builds a lookup curve from the
 * gamma control points, converts the page to HLS, rewrites two channels of each pixel, and
 * converts back to the starting colour space. Both ColorizePixel overloads read the curve from the
 * field, so they depend on the constructor having filled it first.
 */
namespace A
{
   using System;
   using ImageGear.Processing;

   using ImageGear.Core;

   // Colorization
   internal class ColorizationFilter
   {
      /// <summary>
      /// One weight per possible channel value, indexed by a pixel's first HLS channel.
      /// </summary>
      private double[] curve;


      public ColorizationFilter(ImGearRasterPage page1, double[] gamma)
      {
         // 1 << BitsPerChannel makes the curve as long as the channel range (256 entries for 8
         // bits, 65536 for 16), so any sample used as an index fits.
         curve = this.GetColorizationCurve(gamma, 1 << page1.DIB.BitsPerChannel);

         // page1 is converted to HLS; each pixel's lightness is weighted by the curve at its hue,
         // its saturation cleared, and the page converted back to its original colour space.
         ImGearColorSpace ctSrc = page1.DIB.ColorSpace;

         // The starting colour space ID is kept so the last step can convert back to it.
         ImGearColorSpaceIDs id = ctSrc.Value;
         ImGearRasterProcessing.ConvertColorSpace(page1, new ImGearColorSpace(ImGearColorSpaceIDs.HLS), false);

         int w = page1.DIB.Width;

         for (int i = 0; i < page1.DIB.Height; i++)
         {
            Array dest = page1.DIB.GetRaster(i).Content;

            int destOffset = page1.DIB.GetRaster(i).Offset;

            // Any row whose content is not byte[] is cast to ushort[].
            if (dest is byte[])
            {
               for (int j = 0; j < w; j++)
               {
                  byte[] d = (byte[])dest;
                  // Samples are interleaved three per pixel, so pixel j starts 3*j past the row
                  // offset.
                  int p = destOffset + (j * 3);
                  d[p + 1] = ColorizePixel(d, p);
                  // This write must follow the one above, because ColorizePixel reads the old
                  // value of this channel.
                  d[p + 2] = 0;
               }
            }
            else
            {
               for (int j = 0; j < w; j++)
               {
                  ushort[] d = (ushort[])dest;
                  int p = destOffset + (j * 3);
                  d[p + 1] = ColorizePixel(d, p);
                  d[p + 2] = 0;
               }
            }
         }
         ImGearRasterProcessing.ConvertColorSpace(page1, new ImGearColorSpace(id));

      }

      /// <summary>
      /// The control points split the range into gamma.Length - 1 equal segments, and each entry
      /// interpolates linearly within its segment, so gamma needs at least two points. Example:
      /// with three points and 256 colours, num = 2 and scale = 128. For i = 192, z = 1.5, m = 1
      /// and offset 0.5, so the entry lies midway between gamma[1] and gamma[2]. For i = 255, z
      /// stays below 2, so m + 1 stays in range.
      /// </summary>
      public double[] GetColorizationCurve(double[] gamma, int numColors)
      {

         double[] adjust = new double[numColors];

         int num = gamma.Length - 1;
         double scale = numColors * 1.0f / num;

         for (int i = 0; i < numColors; i++)
         {
            double z = i / scale;
            int m = (int)z;
            double offset = z - (int)z;
            adjust[i] = gamma[m] + (gamma[m + 1] - gamma[m]) * offset;
         }
         return adjust;
      }

      public byte ColorizePixel(byte[] a, int i)
      {
         // temp1 and temp2 are the two HLS-to-RGB bounds built from channels 1 and 2, and the
         // curve value at channel 0 picks a point between them. Example: 0.5 and 0.5 give temp2 =
         // 0.75 and temp1 = 0.25; a curve value of 0.5 then yields 0.5, stored as 127.
         double k = a[i + 1] / 255.0f;
         double L = a[i + 2] / 255.0f;
         double temp2 = k <= 0.5 ? k * (1 + L) : k + L - (k * L);
         double temp1 = 2 * k - temp2;

         double src = temp1 + (temp2 - temp1) * curve[(int)a[i]];

         return (byte)(src * 255);
      }

      /// <summary>
      /// Same computation as the byte overload, with samples scaled by 65535.
      /// </summary>
      public ushort ColorizePixel(ushort[] a, int i)
      {
         double k = a[i + 1] / 65535.0f;
         double L = a[i + 2] / 65535.0f;

         double temp2 = k <= 0.5 ? k * (1 + L) : k + L - (k * L);
         double temp1 = 2 * k - temp2;

         double src = temp1 + (temp2 - temp1) * curve[(int)a[i]];

         return (ushort)(src * 65535);
      }
   }
}

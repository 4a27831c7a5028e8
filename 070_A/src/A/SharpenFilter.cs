/*
 * Adjusts each pixel in 8-bit RGB, then converts back to the starting colour space and depths. A
 * clone provides unchanged source samples, while results go to the page itself. For each pixel, a
 * 7 by 7 weighted sum of grey-level differences to its neighbours measures local contrast. The
 * pixel is then scaled by (255 - sum)/255 and by the per-channel factor in w.
 */
namespace A
{
   using System;
   using ImageGear.Processing;
   using ImageGear.Core;

   internal class SharpenFilter
   {
      public SharpenFilter(ImGearRasterPage page, double[] w)
      {
         // Sharpen matrix
         double[,] sharpenMatrix = {
                                      { 252, 253, 247, 246, 247, 253, 252 },
                                      { 249, 211, 164, 161, 164, 211, 249 },
                                      { 239, 152, 119, 139, 119, 152, 239 },
                                      { 227, 123,  98, 0, 98, 123, 227 },
                                      { 226, 113, 61, 58, 61, 113, 226 },
                                      { 240, 171, 101, 85, 101, 171, 240 },
                                      { 251, 244, 228, 220, 228, 244, 251 } };

         // th scales every weight: the loop below turns entry m into (255 - m) * 4 / 2555, so the
         // centre 0 becomes about 0.40 and an outer 252 about 0.005.
         int th = 4;
         ImGearColorSpace colorSpace = page.DIB.ColorSpace;
         int[] channelDepths = page.DIB.ChannelDepths;

         // Convert to RGB
         if (colorSpace.Value != ImGearColorSpaceIDs.RGB)
            ImGearRasterProcessing.ConvertColorSpace(page, new ImGearColorSpace(ImGearColorSpaceIDs.RGB));

         // Depth conversion follows colour conversion and happens before the clone, so both copies
         // hold 8-bit RGB.
         if (channelDepths[0] != 8)
            ImGearRasterProcessing.ChangeChannelDepths(page, new int[] { 8, 8, 8 });

         // init variables
         ImGearRasterPage temppage = (ImGearRasterPage)page.Clone();

         // The offset of row 1 serves as the row stride, applied as y * iTinf to the content array
         // taken from row 0.
         ImGearArrayRef temppage_raster = page.DIB.GetRaster(1);
         int iTinf = temppage_raster.Offset;

         int Iwidth = page.DIB.Width;
         int Iheight = page.DIB.Height;

         byte[] source_temp = (byte[])(temppage.DIB.GetRaster(0)).Content;
         byte[] dest = (byte[])(page.DIB.GetRaster(0)).Content;

         // weights of the sharpen matrix
         for (int my = 0; my < 7; my++)
         {
            for (int mx = 0; mx < 7; mx++)
            {
               sharpenMatrix[my, mx] = 255 - sharpenMatrix[my, mx];
               sharpenMatrix[my, mx] *= th / 2555f;
            }
         }

         // LS is 3, half the window width.
         int LS = (sharpenMatrix).GetLength(0) / 2;

         // bytes
         byte[] buffer = new byte[3];

         // doubles
         double[] RGB_color = new double[3];

         int i;

         for (int y = 0; y < Iheight; y++)
         {
            for (int x = 0; x < Iwidth; x++)
            {
               // read the source pixel

               int baseIndex = y * iTinf + x * 3;

               for (int ICh = 0; ICh < 3; ++ICh)
                  buffer[ICh] = source_temp[ICh + baseIndex];


               RGB_color[0] = RGB_color[1] = RGB_color[2] = 0;
               double blur = 0;

               double GrayValue_Original =
                 buffer[0] * 0.222  + buffer[1] * 0.704  + buffer[2] * 0.071;

               // The window is clipped at the image edges, and trim records that this happened.
               int xmin = x - LS, ymin = y - LS;
               int xmax = x + LS, ymax = y + LS;
               bool trim = false;

               if (xmin < 0)
               {
                  xmin = 0;
                  trim = true;
               }

               if (ymin < 0)
               {
                  ymin = 0;
                  trim = true;
               }

               if (xmax >= Iwidth)
               {
                  xmax = Iwidth - 1;
                  trim = true;
               }

               if (ymax >= Iheight)
               {
                  ymax = Iheight - 1;
                  trim = true;
               }

               for (int ly = ymin; ly <= ymax; ly++)
               {
                  for (int ix = xmin; ix <= xmax; ix++)
                  {
                     int GCB_BaseIndex = ly * iTinf + ix * 3;

                     if (GCB_BaseIndex < 0)
                        GCB_BaseIndex = 0;

                     // get the value of the current base piont
                     double GrayValue_Low =
                        source_temp[GCB_BaseIndex] * 0.222  +
                        source_temp[GCB_BaseIndex + 1] * 0.704  +
                        source_temp[GCB_BaseIndex + 2] * 0.071;


                     // The first matrix index comes from the column offset and the second from the
                     // row offset. Each neighbour adds its absolute grey difference times its
                     // weight, so a uniform area gives 0.
                     blur +=
                          System.Math.Abs(GrayValue_Low - GrayValue_Original)
                          * sharpenMatrix[ix - x + LS, ly - y + LS];

                  } //end for(int ix = xmin; ix <= xmax; ix++)
               } // end  for(int ly = ymin; ly <= ymax; ly++)

               // A clipped window scales blur by (xmax - xmin)(ymax - ymin)/49; at a corner the
               // window spans 0 to 3 both ways, giving 9/49.
               if (trim)
                  blur *=
                     (1f * (xmax - xmin) * (ymax - ymin))
                     / ((LS * 2 + 1) * (LS * 2 + 1));



               // for sharpen
               int ii = y * iTinf + x * 3;

               const int scale = 255;

               // Dividing by 255/(255 - blur) multiplies the sample by (255 - blur)/255. A blur of
               // 25.5 turns 200 into 180, and a blur above 255 gives a negative value, clamped to
               // 0.
               for (int ICh = 0; ICh < 3; ++ICh)
               {
                  double g = (double)scale / (scale - blur);
                  RGB_color[ICh] = source_temp[ICh + ii] / (g);
                  if (RGB_color[ICh] < 0)
                     RGB_color[ICh] = 0;
               }

               for (i = 0; i < 3; i++)
               {
                  if (RGB_color[i] < 0)
                     RGB_color[i] = 0;

                  // The 255 check is made before multiplying by w[i], the factor for this channel.
                  if (RGB_color[i] > 255)
                     dest[i + ii] = 255;
                  else
                     dest[i + ii] = (byte)(RGB_color[i] * w[i]);
               }
            }
         }

         // Convert to original color space
         if (colorSpace.Value != ImGearColorSpaceIDs.RGB)
            ImGearRasterProcessing.ConvertColorSpace(page, colorSpace);

         // Colour space is restored first, then the original channel depths.
         if (channelDepths[0] != 8)
            ImGearRasterProcessing.ChangeChannelDepths(page, channelDepths);

      } // Sharpen()

   }
}

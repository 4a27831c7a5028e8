/*
 * Relights a raster of three bytes per pixel: for each target pixel the values returned by every
 * spotlight's W at the matching source pixel are summed per channel, added to the ambient level
 * and used to scale that source pixel. E accepts a target page of any size and picks source pixels
 * by truncated scaling; D runs it with the source page as target.
 */
namespace A {
  using ImageGear.Core;
  using ImageGear.Processing;

  internal class SpotlightLighting {
    private ImGearRasterPage sourcePage;
    private ImGearSpotlight[] spotlights;
    private double ambientLevel;
    public SpotlightLighting(ImGearRasterPage page, ImGearSpotlight[] lights, double level) {
      this.sourcePage = page;
      this.spotlights = lights;
      this.ambientLevel = level;
    }

    public void D() {
      E(sourcePage);
    }
    public void E(ImGearRasterPage target) {
      int Temp1;
      double[] Temp4 = new double[3];
      int Temp5 = target.DIB.Height;
      int Temp6 = target.DIB.Width;
      // Source-to-target scale: 200 source rows and a 100-row target give 2, so target row 5 reads
      // source row 10.
      double Temp7 = 1f * sourcePage.DIB.Height / Temp5;
      double Temp8 = 1f * sourcePage.DIB.Width / Temp6;

      for (Temp1 = 0; Temp1 < Temp5; Temp1 ++) {
        ImGearArrayRef Temp9 = target.DIB.GetRaster(Temp1);
        ImGearArrayRef Temp10 = sourcePage.DIB.GetRaster((int)(Temp1 * Temp7));
        byte[] Temp11 = Temp9.Content as byte[];
        byte[] Temp12 = Temp10.Content as byte[];
        int Temp13 = Temp9.Offset;
        int Temp14 = Temp10.Offset;

        int Temp15 = (int)(Temp1 * Temp7);
        for (int Temp16 = 0; Temp16 < Temp6; Temp16 ++) {
          Temp4[0] = Temp4[1] = Temp4[2] = 0;

          int Temp17 = (int)(Temp16 * Temp8);
          for (int Temp18 = 0; Temp18 < spotlights.Length; Temp18 ++) {
            double[] Temp19 = spotlights[Temp18].W(Temp17, Temp15);
            for (int Temp20 = 0; Temp20 < 3; Temp20 ++) {
              Temp4[Temp20] += Temp19[Temp20];
            }
          }

          int Temp21 = Temp14 + (int)(Temp16 * Temp8) * 3;
          int Temp22 = Temp13 + Temp16 * 3;

          for (int Temp23 = 0; Temp23 < 3; Temp23 ++) {
            double Temp24 = ambientLevel + Temp4[Temp23];
            // A total of 1 or more scales around -128: 100 with total 1.5 gives 228 * 1.5 - 128 =
            // 214; below 1 the value is simply multiplied. Both are clamped to 0..255.
            double Temp25 = (Temp12[Temp21 + Temp23] + 128) * Temp24 - 128;
            if (Temp24 < 1) {
              Temp25 = Temp12[Temp23 + Temp21] * Temp24;
            }
            if (Temp25 > 255) {
              Temp25 = 255;
            }
            if (Temp25 < 0) {
              Temp25 = 0;
            }
            Temp11[Temp22 + Temp23] = (byte)Temp25;
          }
        }
      }
    }
  }
}

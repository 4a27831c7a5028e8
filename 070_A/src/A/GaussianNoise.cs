/*
 * Precomputes a symmetric table of integer offsets spread like a normal distribution with the
 * given sigma, and GetNoise returns a uniformly chosen entry.
 */
using System;

namespace A
{
   using ImageGear.Core;

   internal class GaussianNoise
   {
      private int[] _noise;
      private static Random _rnd;

      public GaussianNoise(double sigma)
      {
         // A negligible sigma leaves a single entry of 0, so GetNoise then returns 0.
         if ((sigma * sigma) > 1e-12)
         {
            _noise = new int[1025];

            double sq = Math.Sqrt(2 * Math.PI) * sigma;
            double x = 1.0 / sq / ((_noise.Length / 2) + 1);
            double y = x;
            int n;

            // y steps evenly up to the Gaussian peak density 1/sq, and each offset is the distance
            // from the mean at which the density equals y. Low levels therefore give large
            // offsets, and levels near the peak give offsets near 0.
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

         // The Random is static, so every instance draws from the one created by the first
         // constructor.
         if (_rnd == null)
         {
            _rnd = new Random();
         }
      }
      /// <summary>
      /// GetNoise
      /// </summary>
      public int GetNoise()
      {
         return _noise[_rnd.Next(_noise.Length)];
      }
   }
}

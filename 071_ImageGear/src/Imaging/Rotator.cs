/*
 * Rotates raster images held as AlignedDib, either by right angles through exact pixel copies or
 * by an arbitrary angle with resampling. RotateArbitrary turns degrees into a cosine and negated
 * sine, sizes the output (the input size for CLIP, otherwise the bounding box of the rotated
 * corners), builds a fill pixel, and passes source, destination, fill and the rotation pair to one
 * of the three Transform methods. Each Transform walks every destination pixel, maps its offset
 * from the destination centre back into the source by the inverse rotation, and copies or blends
 * source samples, using fill values wherever a sample falls outside. Nearest and bilinear work in
 * 13-bit fixed point (8192 = 1.0), bicubic in doubles. Samples are handled as byte, short or int
 * arrays for 8, 16 or 32 bits per channel, and the copying loops write nothing for other depths.
 */
namespace Imaging
{
  using System;
  using ImageGear.Core;
  using ImageGear.Processing;
  using Annotations.Model;
  
  
  internal class Rotator
  {
    
    /// <summary>
    /// Integer pixel position relative to the image centre; RotateArbitrary rotates four of these
    /// in place within an array to find the output bounding box.
    /// </summary>
    private struct Corner
    {
      
      public int X;
      
      public int Y;
    }

    /// <summary>
    /// VALUE_180 flips the image horizontally, then vertically, and returns the same object it was
    /// given. Any other value builds a new image with width and height swapped: VALUE_90 sends
    /// source pixel (x, y) to destination (height−1−y, x), and every other value sends it to (y,
    /// width−1−x). Example: a 3-wide, 2-high image under VALUE_90 becomes 2 wide and 3 high, and
    /// its bottom source row becomes the destination's left column, read top to bottom.
    /// </summary>
    public static ImGearDIB RotateRightAngle(ImGearDIB aa, ImGearRotationValues ab)
    {
      if (ab == ImGearRotationValues.VALUE_180)
      {
        ImageFlipper.Flip((AlignedDib)aa, ImGearFlipModes.HORIZONTAL);
        ImageFlipper.Flip((AlignedDib)aa, ImGearFlipModes.VERTICAL);
        return aa;
      }
      // The cast throws InvalidCastException if aa is not an AlignedDib.
      AlignedDib aa2 = (AlignedDib)aa;
      int width = aa2.Width;
      int height = aa2.Height;
      int channelCount = aa2.ChannelCount;
      AlignedDib rotated = new AlignedDib(height, width, aa2.ColorSpace, aa2.ChannelDepths, true);
      ImGearDIB.A(rotated, aa2);
      // Moving down one destination row advances an index by this stride, so adding or subtracting
      // it per pixel walks a destination column.
      int num = rotated.GetStride();
      for (int i = 0; i < height; i++)
      {
        int num2;
        int num3;
        int nRet;
        if (ab == ImGearRotationValues.VALUE_90)
        {
          // Source rows are taken bottom-up, so source row height−1−i fills destination column i
          // from the top row downward.
          num2 = aa2.GetRowOffset(height - i - 1);
          num3 = i * channelCount;
          nRet = num;
        }
        else
        {
          num2 = aa2.GetRowOffset(i);
          // Starts at the last destination row in column i and steps upward, so the first pixel of
          // source row i lands at the bottom.
          num3 = num * (width - 1) + i * channelCount;
          nRet = -num;
        }
        // num2 reads the source row sequentially (width × channelCount samples, ignoring row
        // padding), while num3 jumps by nRet once per pixel, so each pixel's channels stay
        // together inside one destination row.
        switch (aa2.BitsPerChannel)
        {
          case 8:
          {
            // Casting through System.Array lets Content be cast to the concrete element array; a
            // mismatch between element type and depth throws at run time.
            byte[] array = (byte[])(System.Array)aa2.GetImage().Content;
            byte[] array2 = (byte[])(System.Array)rotated.GetImage().Content;
            for (int j = 0; j < width; j++)
            {
              for (int k = 0; k < channelCount; k++)
              {
                array2[num3 + k] = array[num2++];
              }
              num3 += nRet;
            }
            break;
          }
          case 16:
          {
            short[] array3 = (short[])(System.Array)aa2.GetImage().Content;
            short[] array4 = (short[])(System.Array)rotated.GetImage().Content;
            for (int l = 0; l < width; l++)
            {
              for (int m = 0; m < channelCount; m++)
              {
                array4[num3 + m] = array3[num2++];
              }
              num3 += nRet;
            }
            break;
          }
          case 32:
          {
            int[] array5 = (int[])(System.Array)aa2.GetImage().Content;
            int[] array6 = (int[])(System.Array)rotated.GetImage().Content;
            for (int n = 0; n < width; n++)
            {
              for (int num4 = 0; num4 < channelCount; num4++)
              {
                array6[num3 + num4] = array5[num2++];
              }
              num3 += nRet;
            }
            break;
          }
        }
      }
      return rotated;
    }

    /// <summary>
    /// Fills ab by inverse mapping: the destination pixel at offset (u, v) from the destination
    /// centre samples the source at x = cx + ad·u − ae·v, y = cy + ae·u + ad·v in 13-bit fixed
    /// point. It copies that pixel's channels, or the first channelCount entries of ac when the
    /// position is outside the source. ad and ae are the fixed-point cosine and negated sine from
    /// RotateArbitrary; ac must hold the same element type as the pixel arrays.
    /// </summary>
    public static void TransformNearest(AlignedDib aa, AlignedDib ab, Array ac, int ad, int ae)
    {
      int num = aa.Width, nHeight = aa.Height, nWidth = ab.Width, num2 = ab.Height;
      // Source centre in 13-bit fixed point (8192 = 1.0), with 4096 added so the later right shift
      // rounds to the nearest pixel instead of truncating. Example: width 5 gives 4*8192/2+4096 =
      // 20480, and 20480>>13 = 2, the middle column.
      int num3 = (num-1) * 8192 / 2 + 4096;
      int num4 = (nHeight-1) * 8192 / 2 + 4096;
      int channelCount = aa.ChannelCount;
      // Destination columns run from −num5 to num7 inclusive, nWidth values in all; width 4 gives
      // −2..1.
      int num5 = nWidth / 2;
      // Destination rows likewise run from −num2/2 to num6; height 5 gives −2..2.
      int num6 = num2 - 1 - num2 / 2;
      int num7 = nWidth - 1 - num5;
      int ma, r, re;
      // The strides are used only to find row starts; within a row, pixels are packed channelCount
      // elements apart.
      int num8 = ab.GetStride();
      int num9 = aa.GetStride();
      byte[] array = null;
      byte[] array2 = null;
      byte[] array3 = null;
      short[] array4 = null;
      short[] array5 = null;
      short[] array6 = null;
      int[] array7 = null;
      int[] array8 = null;
      int[] array9 = null;
      // Only the three arrays matching the depth are set; the others stay null and are never
      // touched.
      switch (aa.BitsPerChannel)
      {
        case 8:
          array = (byte[])aa.Pixels;
          array2 = (byte[])ab.Pixels;
          array3 = (byte[])ac;
          break;
        case 16:
          array4 = (short[])aa.Pixels;
          array5 = (short[])ab.Pixels;
          array6 = (short[])ac;
          break;
        case 32:
          array7 = (int[])aa.Pixels;
          array8 = (int[])ab.Pixels;
          array9 = (int[])ac;
          break;
      }
      // For an even source width, the start shifts by half a row step (ad/2) minus half a column
      // step (ae/2). Example at 0° (ad 8192, ae 0), width 4: num3 = 12288 + 4096 + 4096 = 20480,
      // so u = −2 samples 4096 >> 13 = column 0 and u = 1 samples 28672 >> 13 = column 3.
      if ((num & 1) != 1)
      {
        num3 += ad / 2 - ae / 2;
      }
      if ((nHeight & 1) != 1)
      {
        num4 += ad / 2 + ae / 2;
      }
      for (r = -num2 / 2; r <= num6; r++)
      {
        // Minus one because every write below pre-increments num10; only the first nWidth ×
        // channelCount slots of each row are written.
        int num10 = (r + num2 / 2) * num8 - 1;
        int num11 = -num5 * ad - ae * r + num3;
        int num12 = -num5 * ae + ad * r + num4;
        // Starting one below −num5 and pre-incrementing makes the loop run exactly nWidth times.
        ma = -num5 - 1;
        while (++ma <= num7)
        {
          bool flag = true;
          // The arithmetic shift floors, so a negative position such as −100 gives −1 and is
          // treated as outside rather than rounding to column 0.
          int num13 = num11 >> 13;
          if (num13 >= 0 && num13 < num)
          {
            int num14;
            if ((num14 = num12 >> 13) >= 0 && num14 < nHeight)
            {
              flag = false;
              // Minus one again for the pre-increment in the copy loops.
              int num15 = num9 * num14 + num13 * channelCount - 1;
              switch (aa.BitsPerChannel)
              {
                case 8:
                {
                  re = 0;
                  while (re < channelCount)
                  {
                    array2[++num10] = array[++num15];
                    re++;
                  }
                  break;
                }
                case 16:
                {
                  re = 0;
                  while (re < channelCount)
                  {
                    array5[++num10] = array4[++num15];
                    re++;
                  }
                  break;
                }
                case 32:
                {
                  re = 0;
                  while (re < channelCount)
                  {
                    array8[++num10] = array7[++num15];
                    re++;
                  }
                  break;
                }
              }
            }
          }
          // Uncovered pixels take the fill pixel's channels in order, so fill entry k goes to
          // channel k.
          if (flag)
          {
            switch (aa.BitsPerChannel)
            {
              case 8:
              {
                re = 0;
                while (re < channelCount)
                {
                  array2[++num10] = array3[re];
                  re++;
                }
                break;
              }
              case 16:
              {
                re = 0;
                while (re < channelCount)
                {
                  array5[++num10] = array6[re];
                  re++;
                }
                break;
              }
              case 32:
              {
                re = 0;
                while (re < channelCount)
                {
                  array8[++num10] = array9[re];
                  re++;
                }
                break;
              }
            }
          }
          // One destination step along a row moves the source position by one rotated unit vector.
          num11 += ad;
          num12 += ae;
        }
      }
    }

    /// <summary>
    /// Same inverse mapping as TransformNearest, but blends the four source pixels around each
    /// sample point, weighted by the 13-bit fractional parts. Neighbours outside the source are
    /// read from the fill pixel ac, so edge pixels mix source and fill values.
    /// </summary>
    public static void TransformBilinear(AlignedDib aa, AlignedDib ab, Array ac, int ad, int ae)
    {
      int num = aa.Width, nHeight = aa.Height, nWidth = ab.Width, num2 = ab.Height;
      // Unlike the nearest-neighbour variant, no 4096 rounding term: the fractional part is kept
      // as the interpolation weight.
      int num3 = (num-1) * 8192 / 2;
      int num4 = (nHeight-1) * 8192 / 2;
      int channelCount = aa.ChannelCount;
      int num5 = nWidth / 2;
      int num6 = num2 - 1 - num2 / 2;
      int num7 = nWidth - 1 - num5;
      int ma, r, re;
      int num8 = ab.GetStride();
      int num9 = aa.GetStride();
      byte[] array = null;
      byte[] array2 = null;
      byte[] array3 = null;
      short[] array4 = null;
      short[] array5 = null;
      short[] array6 = null;
      int[] array7 = null;
      int[] array8 = null;
      int[] array9 = null;
      switch (aa.BitsPerChannel)
      {
        case 8:
          array = (byte[])aa.Pixels;
          array2 = (byte[])ab.Pixels;
          array3 = (byte[])ac;
          break;
        case 16:
          array4 = (short[])aa.Pixels;
          array5 = (short[])ab.Pixels;
          array6 = (short[])ac;
          break;
        case 32:
          array7 = (int[])aa.Pixels;
          array8 = (int[])ab.Pixels;
          array9 = (int[])ac;
          break;
      }
      // The sample position for the first column of the centre row is computed once; each row then
      // offsets it by (−ae·r, ad·r).
      int num10 = -num5 * ad + num3;
      int num11 = -num5 * ae + num4;
      if ((num & 1) != 1)
      {
        num10 += ad / 2 - ae / 2;
      }
      if ((nHeight & 1) != 1)
      {
        num11 += ad / 2 + ae / 2;
      }
      bool signed = aa.Signed;
      for (r = -num2 / 2; r <= num6; r++)
      {
        // No minus one here: the writes below post-increment num12.
        int num12 = (r + num2 / 2) * num8;
        int num13 = num10 - ae * r;
        int num14 = num11 + ad * r;
        for (ma = -num5; ma <= num7; ma++, num13 += ad, num14 += ae)
        {
          // Clearing the low 13 bits floors even negative values in two's complement, so num17 and
          // num18 are fractions in 0..8191. Example: −3000 & −8192 = −8192, giving pixel −1 with
          // fraction 5192.
          int num15 = num13 & -8192;
          int num16 = num14 & -8192;
          int num17 = num13 - num15;
          int num18 = num14 - num16;
          num15 >>= 13;
          num16 >>= 13;
          int num19;
          if (num17 < 0)
          {
            num19 = num15 - 1;
            num17 = -num17;
          }
          else
          {
            // num19 and num20 are the neighbouring column and row that the fractions weight
            // toward.
            num19 = num15 + 1;
          }
          int num20;
          if (num18 < 0)
          {
            num20 = num16 - 1;
            num18 = -num18;
          }
          else
          {
            num20 = num16 + 1;
          }
          // −1 marks a neighbour outside the source; a valid offset points at that pixel's first
          // channel.
          int num21 = -1;
          int num22 = -1;
          int num23 = -1;
          int num24 = -1;
          if (num16 >= 0 && num16 < nHeight)
          {
            if (num15 >= 0 && num15 < num)
            {
              num21 = num16 * num9 + num15 * channelCount;
            }
            if (num19 >= 0 && num19 < num)
            {
              num22 = num16 * num9 + num19 * channelCount;
            }
          }
          if (num20 >= 0 && num20 < nHeight)
          {
            if (num15 >= 0 && num15 < num)
            {
              num23 = num20 * num9 + num15 * channelCount;
            }
            if (num19 >= 0 && num19 < num)
            {
              num24 = num20 * num9 + num19 * channelCount;
            }
          }
          // num25 and num26 are the complementary weights 1 − fx and 1 − fy in fixed point.
          int num25 = 8192 - num17;
          int num26 = 8192 - num18;
          // The four products are rescaled to 13 bits. Example: fx 2048 (0.25), fy 4096 (0.5)
          // gives 3072, 1024, 3072 and 1024, summing to 8192; truncation only lowers the sum,
          // never raises it.
          int num27 = num25 * num26 >> 13;
          int num28 = num17 * num26 >> 13;
          int num29 = num25 * num18 >> 13;
          int num30 = num17 * num18 >> 13;
          switch (aa.BitsPerChannel)
          {
            case 8:
            {
              byte[] array10;
              // A missing neighbour reads the fill array from index 0, advancing per channel like
              // the others, so fill channel k stands in for source channel k.
              if (num21 < 0)
              {
                array10 = array3;
                num21 = 0;
              }
              else
              {
                array10 = array;
              }
              byte[] array11;
              if (num22 < 0)
              {
                array11 = array3;
                num22 = 0;
              }
              else
              {
                array11 = array;
              }
              byte[] array12;
              if (num23 < 0)
              {
                array12 = array3;
                num23 = 0;
              }
              else
              {
                array12 = array;
              }
              byte[] array13;
              if (num24 < 0)
              {
                array13 = array3;
                num24 = 0;
              }
              else
              {
                array13 = array;
              }
              re = 0;
              while (re < channelCount)
              {
                // Because the weights sum to at most 8192, the shifted result stays within 0..255
                // before the byte cast.
                array2[num12++] = (byte)(array10[num21++] * num27 + array11[num22++] * num28 + array12[num23++] * num29 + array13[num24++] * num30 >> 13);
                re++;
              }
              break;
            }
            case 16:
            {
              short[] array14;
              if (num21 < 0)
              {
                array14 = array6;
                num21 = 0;
              }
              else
              {
                array14 = array4;
              }
              short[] array15;
              if (num22 < 0)
              {
                array15 = array6;
                num22 = 0;
              }
              else
              {
                array15 = array4;
              }
              short[] array16;
              if (num23 < 0)
              {
                array16 = array6;
                num23 = 0;
              }
              else
              {
                array16 = array4;
              }
              short[] array17;
              if (num24 < 0)
              {
                array17 = array6;
                num24 = 0;
              }
              else
              {
                array17 = array4;
              }
              re = 0;
              while (re < channelCount)
              {
                if (signed)
                {
                  array5[num12++] = (short)(array14[num21++] * num27 + array15[num22++] * num28 + array16[num23++] * num29 + array17[num24++] * num30 >> 13);
                }
                else
                {
                  // Casting to ushort reads samples as 0..65535 instead of negative; 65535 × 8192
                  // still fits in an int.
                  array5[num12++] = (short)((ushort)array14[num21++] * num27 + (ushort)array15[num22++] * num28 + (ushort)array16[num23++] * num29 + (ushort)array17[num24++] * num30 >> 13);
                }
                re++;
              }
              break;
            }
            case 32:
            {
              int[] array18;
              if (num21 < 0)
              {
                array18 = array9;
                num21 = 0;
              }
              else
              {
                array18 = array7;
              }
              int[] array19;
              if (num22 < 0)
              {
                array19 = array9;
                num22 = 0;
              }
              else
              {
                array19 = array7;
              }
              int[] array20;
              if (num23 < 0)
              {
                array20 = array9;
                num23 = 0;
              }
              else
              {
                array20 = array7;
              }
              int[] array21;
              if (num24 < 0)
              {
                array21 = array9;
                num24 = 0;
              }
              else
              {
                array21 = array7;
              }
              // A 32-bit sample times an 8192-scale weight would overflow int, so the weights
              // become doubles in 0..1 and the sum is truncated back to int.
              double num31 = (double)num27 / 8192.0;
              double num32 = (double)num28 / 8192.0;
              double num33 = (double)num29 / 8192.0;
              double num34 = (double)num30 / 8192.0;
              re = 0;
              while (re < channelCount)
              {
                if (signed)
                {
                  array8[num12++] = (int)((double)array18[num21++] * num31 + (double)array19[num22++] * num32 + (double)array20[num23++] * num33 + (double)array21[num24++] * num34);
                }
                else
                {
                  // Casting to uint reads samples as unsigned before they are weighted.
                  array8[num12++] = (int)((uint)array18[num21++] * num31 + (uint)array19[num22++] * num32 + (uint)array20[num23++] * num33 + (uint)array21[num24++] * num34);
                }
                re++;
              }
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Same inverse mapping and fill handling as TransformBilinear, but positions and steps are
    /// doubles (ad and ae are the plain cosine and negated sine). Each axis blends only its two
    /// neighbours, following the cubic curve 3t² − 2t³ instead of t.
    /// </summary>
    public static void TransformBicubic(AlignedDib aa, AlignedDib ab, Array ac, double ad, double ae)
    {
      int num = aa.Width, nHeight = aa.Height, nWidth = ab.Width, num2 = ab.Height;
      // Integer division: width 4 gives a centre column of 1, width 5 gives 2.
      int num3 = (num - 1) / 2;
      int num4 = (nHeight - 1) / 2;
      int channelCount = aa.ChannelCount;
      int num5 = nWidth / 2;
      int num6 = num2 - 1 - num2 / 2;
      int num7 = nWidth - 1 - num5;
      int ma, r, re;
      int num8 = ab.GetStride();
      int num9 = aa.GetStride();
      byte[] array = null;
      byte[] array2 = null;
      byte[] array3 = null;
      short[] array4 = null;
      short[] array5 = null;
      short[] array6 = null;
      int[] array7 = null;
      int[] array8 = null;
      int[] array9 = null;
      switch (aa.BitsPerChannel)
      {
        case 8:
          array = (byte[])aa.Pixels;
          array2 = (byte[])ab.Pixels;
          array3 = (byte[])ac;
          break;
        case 16:
          array4 = (short[])aa.Pixels;
          array5 = (short[])ab.Pixels;
          array6 = (short[])ac;
          break;
        case 32:
          array7 = (int[])aa.Pixels;
          array8 = (int[])ab.Pixels;
          array9 = (int[])ac;
          break;
      }
      double num10 = (double)(-num5) * ad + (double)num3;
      double num11 = (double)(-num5) * ae + (double)num4;
      if ((num & 1) != 1)
      {
        // The extra 0.5 plays the part of the 4096 rounding term in the nearest-neighbour variant
        // for even sizes.
        num10 += 0.5 + ad / 2.0 - ae / 2.0;
      }
      if ((nHeight & 1) != 1)
      {
        num11 += 0.5 + ad / 2.0 + ae / 2.0;
      }
      bool signed = aa.Signed;
      for (r = -num2 / 2; r <= num6; r++)
      {
        int num12 = (r + num2 / 2) * num8;
        double num13 = num10 - ae * (double)r;
        double num14 = num11 + ad * (double)r;
        for (ma = -num5; ma <= num7; ma++, num13 += ad, num14 += ae)
        {
          // The int cast truncates toward zero, so for negative positions the fraction is
          // negative; the branches below then pick the neighbour on the other side and make the
          // fraction positive. Example: x = −0.3 gives num15 = 0, num19 = −1 (outside, so fill)
          // and num17 = 0.3.
          int num15 = (int)num13;
          int num16 = (int)num14;
          double num17 = num13 - (double)num15;
          double num18 = num14 - (double)num16;
          int num19;
          if (num17 < 0.0)
          {
            num19 = num15 - 1;
            num17 = -num17;
          }
          else
          {
            num19 = num15 + 1;
          }
          int num20;
          if (num18 < 0.0)
          {
            num20 = num16 - 1;
            num18 = -num18;
          }
          else
          {
            num20 = num16 + 1;
          }
          int num21 = -1;
          int num22 = -1;
          int num23 = -1;
          int num24 = -1;
          if (num16 >= 0 && num16 < nHeight)
          {
            if (num15 >= 0 && num15 < num)
            {
              num21 = num16 * num9 + num15 * channelCount;
            }
            if (num19 >= 0 && num19 < num)
            {
              num22 = num16 * num9 + num19 * channelCount;
            }
          }
          if (num20 >= 0 && num20 < nHeight)
          {
            if (num15 >= 0 && num15 < num)
            {
              num23 = num20 * num9 + num15 * channelCount;
            }
            if (num19 >= 0 && num19 < num)
            {
              num24 = num20 * num9 + num19 * channelCount;
            }
          }
          // t²(2t − 3) equals −(3t² − 2t³); t = 0.5 gives −0.5 and t = 0.25 gives −0.15625.
          double num25 = num17 * num17 * (num17 * 2.0 - 3.0);
          double num26 = num18 * num18 * (num18 * 2.0 - 3.0);
          switch (aa.BitsPerChannel)
          {
            case 8:
            {
              byte[] array10;
              if (num21 < 0)
              {
                array10 = array3;
                num21 = 0;
              }
              else
              {
                array10 = array;
              }
              byte[] array11;
              if (num22 < 0)
              {
                array11 = array3;
                num22 = 0;
              }
              else
              {
                array11 = array;
              }
              byte[] array12;
              if (num23 < 0)
              {
                array12 = array3;
                num23 = 0;
              }
              else
              {
                array12 = array;
              }
              byte[] array13;
              if (num24 < 0)
              {
                array13 = array3;
                num24 = 0;
              }
              else
              {
                array13 = array;
              }
              re = 0;
              while (re < channelCount)
              {
                // a − (b − a)·num25 equals a + (b − a)(3t² − 2t³), so t = 0.25 yields a +
                // 0.15625(b − a), nearer a than a linear blend would be.
                double value = (double)array10[num21] - (double)(array11[num22] - array10[num21]) * num25;
                double value2 = (double)array12[num23] - (double)(array13[num24] - array12[num23]) * num25;
                // The two horizontal results are blended vertically by the same curve in y, then
                // truncated toward zero by the cast.
                array2[num12] = (byte)(value - (value2 - value) * num26);
                re++;
                num12++;
                num21++;
                num22++;
                num23++;
                num24++;
              }
              break;
            }
            case 16:
            {
              short[] array14;
              if (num21 < 0)
              {
                array14 = array6;
                num21 = 0;
              }
              else
              {
                array14 = array4;
              }
              short[] array15;
              if (num22 < 0)
              {
                array15 = array6;
                num22 = 0;
              }
              else
              {
                array15 = array4;
              }
              short[] array16;
              if (num23 < 0)
              {
                array16 = array6;
                num23 = 0;
              }
              else
              {
                array16 = array4;
              }
              short[] array17;
              if (num24 < 0)
              {
                array17 = array6;
                num24 = 0;
              }
              else
              {
                array17 = array4;
              }
              re = 0;
              while (re < channelCount)
              {
                double value;
                double value2;
                if (signed)
                {
                  value = (double)array14[num21] - (double)(array15[num22] - array14[num21]) * num25;
                  value2 = (double)array16[num23] - (double)(array17[num24] - array16[num23]) * num25;
                }
                else
                {
                  // Unsigned 16-bit data is read through ushort so that high values blend as large
                  // positives.
                  value = (double)(ushort)array14[num21] - (double)((ushort)array15[num22] - (ushort)array14[num21]) * num25;
                  value2 = (double)(ushort)array16[num23] - (double)((ushort)array17[num24] - (ushort)array16[num23]) * num25;
                }
                array5[num12] = (short)(value - (value2 - value) * num26);
                re++;
                num12++;
                num21++;
                num22++;
                num23++;
                num24++;
              }
              break;
            }
            case 32:
            {
              int[] array18;
              if (num21 < 0)
              {
                array18 = array9;
                num21 = 0;
              }
              else
              {
                array18 = array7;
              }
              int[] array19;
              if (num22 < 0)
              {
                array19 = array9;
                num22 = 0;
              }
              else
              {
                array19 = array7;
              }
              int[] array20;
              if (num23 < 0)
              {
                array20 = array9;
                num23 = 0;
              }
              else
              {
                array20 = array7;
              }
              int[] array21;
              if (num24 < 0)
              {
                array21 = array9;
                num24 = 0;
              }
              else
              {
                array21 = array7;
              }
              re = 0;
              while (re < channelCount)
              {
                double value;
                double value2;
                if (signed)
                {
                  value = (double)array18[num21] - (double)(array19[num22] - array18[num21]) * num25;
                  value2 = (double)array20[num23] - (double)(array21[num24] - array20[num23]) * num25;
                }
                else
                {
                  // For unsigned data, each sample is converted to double before the difference is
                  // taken.
                  value = (double)(uint)array18[num21] - ((double)(uint)array19[num22] - (double)(uint)array18[num21]) * num25;
                  value2 = (double)(uint)array20[num23] - ((double)(uint)array21[num24] - (double)(uint)array20[num23]) * num25;
                }
                array8[num12] = (int)(value - (value2 - value) * num26);
                re++;
                num12++;
                num21++;
                num22++;
                num23++;
                num24++;
              }
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Rotates aa by ab degrees into a newly allocated image. CLIP keeps the input size; any other
    /// mode fits the bounding box of the rotated corners. ad supplies the fill pixel and ae picks
    /// the resampler; an ae other than NONE, BILINEAR or BICUBIC returns the new image without
    /// transforming anything into it.
    /// </summary>
    public static ImGearDIB RotateArbitrary(ImGearDIB aa, double ab, ImGearRotationModes ac, ImGearPixel ad, ImGearInterpolations ae)
    {
      AlignedDib aa2 = (AlignedDib)aa;
      int width = aa2.Width;
      int height = aa2.Height;
      // Degrees to radians (π/180).
      double num = ab * 0.017453292519943295;
      double num2 = Math.Cos(num);
      double num3 = -Math.Sin(num);
      // Half sizes locate the centre that corner offsets are measured from.
      int num4 = width / 2;
      int num5 = height / 2;
      int channelCount2 = aa2.ChannelCount;
      int bitsPerChannel = aa2.BitsPerChannel;
      int width2;
      int height2;
      if (ac == ImGearRotationModes.CLIP)
      {
        width2 = width;
        height2 = height;
      }
      else
      {
        // Minimum and maximum trackers start at ±size so that the first corner replaces them.
        int num6 = width;
        int num7 = height;
        int num8 = -width;
        int num9 = -height;
        // The four corner pixels, as offsets from the centre, in the order top-left, bottom-left,
        // bottom-right, top-right.
        Corner[] array = new Corner[4];
        array[0].X = -num4;
        array[0].Y = -num5;
        array[1].X = -num4;
        array[1].Y = height - 1 - num5;
        array[2].X = width - 1 - num4;
        array[2].Y = height - 1 - num5;
        array[3].X = width - 1 - num4;
        array[3].Y = -num5;
        for (int i = 0; i < 4; i++)
        {
          int x = array[i].X;
          int y = array[i].Y;
          // With num3 = −sin, this computes x' = cos·x − sin·y and y' = sin·x + cos·y.
          double num10 = num2 * (double)x + num3 * (double)y;
          double num11 = -num3 * (double)x + num2 * (double)y;
          // The int cast truncates, so adding ±0.5 first rounds half away from zero.
          if (num10 < 0.0)
          {
            num10 -= 0.5;
          }
          else
          {
            num10 += 0.5;
          }
          if (num11 < 0.0)
          {
            num11 -= 0.5;
          }
          else
          {
            num11 += 0.5;
          }
          array[i].X = (int)num10;
          array[i].Y = (int)num11;
        }
        for (int i = 0; i < 4; i++)
        {
          if (num6 > array[i].X)
          {
            num6 = array[i].X;
          }
          if (num8 < array[i].X)
          {
            num8 = array[i].X;
          }
          if (num7 > array[i].Y)
          {
            num7 = array[i].Y;
          }
          if (num9 < array[i].Y)
          {
            num9 = array[i].Y;
          }
        }
        // Inclusive span, so add one. Example: 4×2 at 90° rotates the corners to x' in 0..1 and y'
        // in −2..1, giving a 2×4 output.
        width2 = num8 - num6 + 1;
        height2 = num9 - num7 + 1;
      }
      AlignedDib rotated = new AlignedDib(width2, height2, aa2.ColorSpace, aa2.ChannelDepths, true);
      ImGearDIB.A(rotated, aa2);
      byte[] array2 = null;
      short[] array3 = null;
      int[] array4 = null;
      Array array5 = null;
      // True when the masked colour-space ID is CMYK.
      bool flag = (aa2.ColorSpace.Value & ImGearColorSpaceIDs.ColorMask) == ImGearColorSpaceIDs.CMYK;
      switch (bitsPerChannel)
      {
        case 8:
        {
          array2 = new byte[channelCount2];
          // Caller's channel values are truncated to the element type. Without a pixel the fill is
          // all zeros, except for 8-bit CMYK, where the fourth channel is set to 255.
          if (ad != null)
          {
            for (int i = 0; i < channelCount2; i++)
            {
              array2[i] = (byte)ad[i];
            }
          }
          else if (flag)
          {
            array2[3] = byte.MaxValue;
          }
          array5 = array2;
          break;
        }
        case 16:
        {
          array3 = new short[channelCount2];
          if (ad != null)
          {
            for (int i = 0; i < channelCount2; i++)
            {
              array3[i] = (short)ad[i];
            }
          }
          array5 = array3;
          break;
        }
        case 32:
        {
          array4 = new int[channelCount2];
          if (ad != null)
          {
            for (int i = 0; i < channelCount2; i++)
            {
              array4[i] = ad[i];
            }
          }
          array5 = array4;
          break;
        }
      }
      // Cosine and negated sine in 13-bit fixed point, rounded half away from zero. Example: 30°
      // gives 0.8660 × 8192 = 7094.48, which becomes 7094, and −0.5 × 8192, which becomes −4096.
      int nSinA = (num2 >= 0.0) ? ((int)(num2 * 8192.0 + 0.5)) : ((int)(num2 * 8192.0 - 0.5));
      int nSinB = (num3 >= 0.0) ? ((int)(num3 * 8192.0 + 0.5)) : ((int)(num3 * 8192.0 - 0.5));
      if (ae == ImGearInterpolations.NONE)
      {
        Rotator.TransformNearest(aa2, rotated, array5, nSinA, nSinB);
      }
      else
      {
        if (ae == ImGearInterpolations.BILINEAR)
        {
          Rotator.TransformBilinear(aa2, rotated, array5, nSinA, nSinB);
        }
        else
        {
          if (ae == ImGearInterpolations.BICUBIC)
          {
            // Bicubic takes the unrounded double values rather than the fixed-point pair.
            Rotator.TransformBicubic(aa2, rotated, array5, num2, num3);
          }
        }
      }
      return rotated;
    }
  }
}

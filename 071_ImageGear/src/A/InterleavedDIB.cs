/*
 * Stores a multi-channel image as one flat array in which each row takes rowStride elements and
 * each pixel's channel samples sit side by side. The element type is byte, short or int for 8, 16
 * or 32 bits per channel. The constructor fixes rowStride, and the accessors address a pixel at
 * row * rowStride + x * channel count. They copy contiguous spans with Array.Copy, and step by the
 * stride to walk columns and lines. Pixels, rows, columns, lines and areas move between this
 * buffer and ImGearPixel or ImGearPixelArray objects, and out-of-range input is reported through
 * ImGearException.ThrowError.
 */
using A;
using ImageGear.Core;
using System;

namespace A
{
  internal class InterleavedDIB : ImGearDIB
  {
    /// <summary>
    /// Flat buffer of Height rows of rowStride elements each; null until AllocateImage runs with a
    /// supported depth.
    /// </summary>
    public Array ImageData;
    /// <summary>
    /// Row length in array elements, not bytes, including padding that brings each row to a
    /// multiple of 32 bits.
    /// </summary>
    private int rowStride;

    public InterleavedDIB(int width, int height, ImGearColorSpace colorSpace, int[] channelDepths, bool allocate)
      : base(width, height, colorSpace, channelDepths)
    {
      // channelDepths must hold at least one depth per color and alpha channel; extra entries are
      // accepted.
      if (channelDepths.Length < colorSpace.ColorChannelCount + colorSpace.AlphaChannelCount)
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Parameter ColorSpace has an invalid value \"{0}\". Correct this error and retry.", (object) (int) colorSpace.Value);
      // Computed once here, so width, channel count and depth are treated as fixed afterward.
      this.rowStride = InterleavedDIB.CalculateRowStride(this.Width, this.ChannelDepths.Length, this.BitsPerChannel);
      if (!allocate)
        return;
      this.AllocateImage();
    }

    public override bool IsEmpty()
    {
      return this.ImageData == null;
    }

    public int GetRowStride()
    {
      return this.rowStride;
    }

    public static int CalculateRowStride(int width, int channelCount, int bitsPerChannel)
    {
      // Bits per row are rounded up to a multiple of 32 and divided by the sample size, giving the
      // stride in elements. For width 3 with 3 channels, 8 bits gives 72 bits, rounded to 96, so
      // 12 bytes; 16 bits gives 144, rounded to 160, so 10 shorts. A depth of 0 returns 0 rather
      // than dividing by zero.
      return bitsPerChannel == 0 ? 0 : (width * bitsPerChannel * channelCount + 31 & -32) / bitsPerChannel;
    }

    public int GetImageSize()
    {
      // Multiplied as long so a product above int.MaxValue is caught instead of wrapping.
      long num = (long) this.Height * (long) this.rowStride;
      if (num > (long) int.MaxValue)
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Image too big, result size description would not fit a single System.Array.");
      return (int) num;
    }

    public int GetRowOffset(int row)
    {
      return this.GetRowStride() * row;
    }

    public override ImGearArrayRef GetImage()
    {
      return new ImGearArrayRef(this.ImageData);
    }

    public override ImGearArrayRef GetRaster(int row)
    {
      // The reference covers the whole buffer with the row start as its offset, so callers index
      // from that offset and later rows stay reachable in the same array.
      return new ImGearArrayRef(this.ImageData, row * this.GetRowStride());
    }

    public override ImGearPixel GetPixelCopy(int XPos, int YPos)
    {
      int length = this.m_ChannelDepths.Length;
      ImGearPixel imGearPixel = new ImGearPixel(length, this.BitsPerChannel);
      // A pixel's channel samples are adjacent, so one Array.Copy of channel-count elements fills
      // the pixel.
      if (!this.IsEmpty() && XPos >= 0 && (XPos < this.m_Width && YPos >= 0) && YPos < this.m_Height)
        Array.Copy(this.ImageData, this.GetRowOffset(YPos) + XPos * length, (Array) imGearPixel.Samples, 0, length);
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      return imGearPixel;
    }

    public override void UpdatePixelFrom(int XPos, int YPos, ImGearPixel Pixel)
    {
      int length = this.m_ChannelDepths.Length;
      // The pixel must match both the channel count and the bits per channel before its samples
      // are copied in.
      if (XPos >= 0 && XPos < this.m_Width && (YPos >= 0 && YPos < this.m_Height) && (Pixel.ChannelCount == length && Pixel.BitsPerChannel == this.BitsPerChannel))
        Array.Copy((Array) Pixel.Samples, 0, this.ImageData, this.GetRowOffset(YPos) + XPos * length, length);
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
    }

    public override ImGearPixelArray GetRowCopy(int XPos, int YPos, int PointCount)
    {
      int length = this.m_ChannelDepths.Length;
      if (XPos < 0)
        XPos = 0;
      // A request running past the right edge is shortened to end at the last column.
      if (XPos + PointCount > this.m_Width)
        PointCount = this.m_Width - XPos;
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(PointCount, length, this.BitsPerChannel);
      // A row outside the image or a count of zero or less is reported as an invalid parameter.
      if (YPos >= 0 && YPos < this.m_Height && PointCount > 0)
      {
        ImGearArrayRef raster = this.GetRaster(YPos);
        Array.Copy(raster.Content, raster.Offset + XPos * length, (Array) imGearPixelArray.A, 0, PointCount * length);
      }
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      return imGearPixelArray;
    }

    public override void UpdateRowFrom(int XPos, int YPos, ImGearPixelArray PixArray)
    {
      int length = this.m_ChannelDepths.Length;
      int num1 = this.BitsPerChannel;
      int num2 = PixArray.PixelCount;
      if (XPos < 0)
        XPos = 0;
      if (XPos + num2 > this.m_Width)
        num2 = this.m_Width - XPos;
      if (YPos >= 0 && YPos < this.m_Height && num2 > 0)
      {
        ImGearArrayRef raster = this.GetRaster(YPos);
        int num3 = raster.Offset + XPos * length;
        // Matching array types allow one bulk copy; otherwise each sample is cast to the buffer's
        // element type picked by BitsPerChannel.
        if (raster.Content.GetType() == PixArray.A.GetType())
        {
          Array.Copy((Array) PixArray.A, 0, raster.Content, num3, num2 * length);
        }
        else
        {
          if (num1 == 8)
          {
            byte[] content = (byte[]) raster.Content;
            for (int index1 = 0; index1 < num2; ++index1)
            {
              for (int index2 = 0; index2 < length; ++index2)
                content[num3++] = (byte) PixArray[index1, index2];
            }
          }
          else if (num1 == 16)
          {
            short[] content = (short[]) raster.Content;
            for (int index3 = 0; index3 < num2; ++index3)
            {
              for (int index4 = 0; index4 < length; ++index4)
                content[num3++] = (short) PixArray[index3, index4];
            }
          }
          else
          {
            int[] content = (int[]) raster.Content;
            for (int index5 = 0; index5 < num2; ++index5)
            {
              for (int index6 = 0; index6 < length; ++index6)
                content[num3++] = PixArray[index5, index6];
            }
          }
        }
      }
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
    }

    public override ImGearPixelArray GetColumnCopy(int XPos, int YPos, int PointCount)
    {
      int length = this.m_ChannelDepths.Length;
      int bitsPerChannel = this.BitsPerChannel;
      // Row length in bytes, padded to 4 bytes and divided by the sample size in bytes, gives the
      // same element stride as CalculateRowStride for 8, 16 and 32 bits; e.g. width 3, 3 channels,
      // 16 bits: 160 bits, 20 bytes, 10 elements.
      int num = (this.Width * this.ChannelCount * this.BitsPerChannel + 31 & -32) >> 3;
      int index1 = num / (this.BitsPerChannel / 8);
      if (YPos < 0)
        YPos = 0;
      // The column is cut at the bottom edge, so at most Height - YPos samples are read.
      if (YPos + PointCount > this.Height)
        PointCount = this.Height - YPos;
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(PointCount, length, this.BitsPerChannel);
      if (XPos >= 0 && XPos < this.Width && PointCount > 0)
      {
        ImGearArrayRef raster = this.GetRaster(YPos);
        int index2 = index1;
        // Starts at the pixel in row YPos; each step adds one stride to move down a row within the
        // same column.
        int index3 = raster.Offset + XPos * length;
        int index4 = 0;
        if (bitsPerChannel == 8)
        {
          byte[] content = (byte[]) raster.Content;
          byte[] a = (byte[]) imGearPixelArray.A;
          for (int index5 = 0; index5 < PointCount; ++index5)
          {
            for (int index6 = 0; index6 < length; ++index6)
              a[index4++] = content[index3 + index6];
            index3 += index2;
          }
        }
        else if (bitsPerChannel == 16)
        {
          short[] content = (short[]) raster.Content;
          short[] a = (short[]) imGearPixelArray.A;
          for (int index7 = 0; index7 < PointCount; ++index7)
          {
            for (int index8 = 0; index8 < length; ++index8)
              a[index4++] = content[index3 + index8];
            index3 += index2;
          }
        }
        else
        {
          int[] content = (int[]) raster.Content;
          int[] a = (int[]) imGearPixelArray.A;
          for (int index9 = 0; index9 < PointCount; ++index9)
          {
            for (int index10 = 0; index10 < length; ++index10)
              a[index4++] = content[index3 + index10];
            index3 += index2;
          }
        }
      }
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      return imGearPixelArray;
    }

    public override void UpdateColumnFrom(int XPos, int YPos, ImGearPixelArray PixArray)
    {
      int length = this.ChannelDepths.Length;
      int num1 = this.BitsPerChannel;
      int num2 = PixArray.PixelCount;
      if (YPos < 0)
        YPos = 0;
      if (YPos + num2 > this.Height)
        num2 = this.Height - YPos;
      if (XPos >= 0 && XPos < this.Width && num2 > 0)
      {
        ImGearArrayRef raster = this.GetRaster(YPos);
        // The absolute offset from GetRowOffset equals raster.Offset, since GetRaster passes the
        // whole buffer.
        int num3 = this.GetRowOffset(YPos) + XPos * length;
        int num4 = this.GetRowStride();
        int index1 = 0;
        if (num1 == 8)
        {
          byte[] content = (byte[]) raster.Content;
          byte[] a = (byte[]) PixArray.A;
          for (int index2 = 0; index2 < num2; ++index2)
          {
            for (int index3 = 0; index3 < length; ++index3)
              content[num3 + index3] = a[index1++];
            num3 += num4;
          }
        }
        else if (num1 == 16)
        {
          short[] content = (short[]) raster.Content;
          short[] a = (short[]) PixArray.A;
          for (int index4 = 0; index4 < num2; ++index4)
          {
            for (int index5 = 0; index5 < length; ++index5)
              content[num3 + index5] = a[index1++];
            num3 += num4;
          }
        }
        else
        {
          int[] content = (int[]) raster.Content;
          int[] a = (int[]) PixArray.A;
          for (int index6 = 0; index6 < num2; ++index6)
          {
            for (int index7 = 0; index7 < length; ++index7)
              content[num3 + index7] = a[index1++];
            num3 += num4;
          }
        }
      }
      else
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
    }

    public override ImGearPixelArray GetLineCopy(int x1, int y1, int x2, int y2)
    {
      // Both endpoints must lie inside the image.
      if (x1 < 0 || x1 >= this.Width || (y1 < 0 || y1 >= this.Height || (x2 < 0 || x2 >= this.Width)) || (y2 < 0 || y2 >= this.Height))
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      int length = this.ChannelDepths.Length;
      int bitsPerChannel = this.BitsPerChannel;
      int num1 = 0;
      int num2 = 0;
      int num3 = x2 - x1;
      int num4 = y2 - y1;
      int num5 = num3 > 0 ? 1 : (num3 == 0 ? 0 : -1);
      int num6 = num4 > 0 ? 1 : (num4 == 0 ? 0 : -1);
      if (num3 < 0)
        num3 = -num3;
      if (num4 < 0)
        num4 = -num4;
      // The line takes as many samples as its longer axis spans, max(|dx|,|dy|), starting at (x1,
      // y1); a zero-length line yields an empty array.
      int num7 = num3 > num4 ? num3 : num4;
      int num8 = 0;
      int num9 = this.GetRowStride();
      int num10 = length;
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(num7, length, bitsPerChannel);
      ImGearArrayRef raster1 = this.GetRaster(y1);
      int offset = raster1.Offset;
      // For a mostly horizontal line x moves every step and the accumulator of |dy| moves one row
      // when it exceeds the longer span; e.g. (0,0) to (4,2) gives four samples at (0,0), (1,0),
      // (2,0), (3,1).
      if (num3 > num4)
      {
        for (int index = 0; index < num7; ++index)
        {
          Array.Copy(raster1.Content, offset + x1 * num10, (Array) imGearPixelArray.A, num8, num10);
          num8 += num10;
          x1 += num5;
          num2 += num4;
          if (num2 > num7)
          {
            num2 -= num7;
            // A row move shifts the offset by one stride in the line's vertical direction, so the
            // same raster array serves every row.
            offset += num6 * num9;
          }
        }
      }
      else
      {
        for (int index = 0; index < num7; ++index)
        {
          Array.Copy(raster1.Content, offset + x1 * num10, (Array) imGearPixelArray.A, num8, num10);
          num8 += num10;
          offset += num6 * num9;
          num1 += num3;
          // For a steep line each step moves one row, and x moves when the accumulator of |dx|
          // reaches the longer span.
          if (num1 >= num7)
          {
            num1 -= num7;
            x1 += num5;
          }
        }
      }
      return imGearPixelArray;
    }

    public override void UpdateLineFrom(int x1, int y1, int x2, int y2, ImGearPixelArray PixArray)
    {
      if (x1 < 0 || x1 >= this.Width || (y1 < 0 || y1 >= this.Height || (x2 < 0 || x2 >= this.Width)) || (y2 < 0 || y2 >= this.Height))
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      int length = this.ChannelDepths.Length;
      int num2 = 0;
      int num3 = 0;
      int num4 = x2 - x1;
      int num5 = y2 - y1;
      int num6 = num4 > 0 ? 1 : (num4 == 0 ? 0 : -1);
      int num7 = num5 > 0 ? 1 : (num5 == 0 ? 0 : -1);
      if (num4 < 0)
        num4 = -num4;
      if (num5 < 0)
        num5 = -num5;
      int num8 = num4 > num5 ? num4 : num5;
      int num9 = 0;
      int num10 = this.GetRowStride();
      int num11 = length;
      // Same walk as GetLineCopy, with samples taken from PixArray in order and copied into the
      // buffer.
      ImGearArrayRef raster = this.GetRaster(y1);
      int offset = raster.Offset;
      if (num4 > num5)
      {
        for (int index = 0; index < num8; ++index)
        {
          Array.Copy((Array) PixArray.A, num9, raster.Content, offset + x1 * num11, num11);
          num9 += num11;
          x1 += num6;
          num3 += num5;
          if (num3 > num8)
          {
            num3 -= num8;
            offset += num7 * num10;
          }
        }
      }
      else
      {
        for (int index = 0; index < num8; ++index)
        {
          Array.Copy((Array) PixArray.A, num9, raster.Content, offset + x1 * num11, num11);
          num9 += num11;
          offset += num7 * num10;
          num2 += num4;
          if (num2 >= num8)
          {
            num2 -= num8;
            x1 += num6;
          }
        }
      }
    }

    public override ImGearPixelArray GetAreaCopy(int x1, int y1, int x2, int y2)
    {
      // The corners are ordered and then clamped to the image, so a rectangle partly outside
      // is cut to the overlap.
      int num1;
      int length = this.ChannelDepths.Length;
      if (x2 < x1)
      {
        int num2 = x2;
        x2 = x1;
        x1 = num2;
      }
      if (y2 < y1)
      {
        num1 = y2;
        y2 = y1;
        y1 = num1;
      }
      if (x1 < 0)
        x1 = 0;
      if (y1 < 0)
        y1 = 0;
      if (x2 >= this.Width)
        x2 = this.Width - 1;
      if (y2 >= this.Height)
        y2 = this.Height - 1;
      int num3 = x2 - x1 + 1;
      int num4 = num3 * length;
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(num3 * (y2 - y1 + 1), length, this.BitsPerChannel);
      int num5 = 0;
      for (num1 = y1; num1 <= y2; ++num1)
      {
        ImGearArrayRef raster = this.GetRaster(num1);
        int index = raster.Offset + x1 * length;
        // Within a row the selected pixels and their channels are contiguous, so each row is one
        // copy of width times channel count elements.
        Array.Copy(raster.Content, index, (Array) imGearPixelArray.A, num5, num4);
        num5 += num4;
      }
      return imGearPixelArray;
    }

    public override void UpdateAreaFrom(int x1, int y1, int x2, int y2, ImGearPixelArray PixArray)
    {
      if (x2 < x1)
      {
        int num = x2;
        x2 = x1;
        x1 = num;
      }
      if (y2 < y1)
      {
        int num = y2;
        y2 = y1;
        y1 = num;
      }
      // Unlike GetAreaCopy, the ordered corners are not clamped; any corner outside the image is
      // reported as an error.
      if (x1 < 0 || x1 >= this.Width || (x2 < 0 || x2 >= this.Width) || (y1 < 0 || y1 >= this.Height || y2 < 0 || y2 >= this.Height))
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE);
      int length = this.ChannelDepths.Length;
      int num1 = 0;
      int num2 = (x2 - x1 + 1) * length;
      for (int index1 = y1; index1 <= y2; ++index1)
      {
        ImGearArrayRef raster = this.GetRaster(index1);
        int index2 = raster.Offset + x1 * length;
        // PixArray is read as consecutive rows of (x2 - x1 + 1) pixels, top to bottom.
        Array.Copy((Array) PixArray.A, num1, raster.Content, index2, num2);
        num1 += num2;
      }
    }

    public override void AllocateImage()
    {
      // Depths other than 8, 16 and 32 leave ImageData null, so IsEmpty stays true.
      this.ImageData = (Array) null;
      switch (this.BitsPerChannel)
      {
        case 8:
          // GetImageSize checks that Height times stride fits an int before the array is created.
          this.ImageData = (Array) new byte[this.GetImageSize()];
          break;
        case 16:
          this.ImageData = (Array) new short[this.GetImageSize()];
          break;
        case 32:
          this.ImageData = (Array) new int[this.GetImageSize()];
          break;
      }
    }

    protected override void CopyImageTo(ImGearDIB dib)
    {
      if (this.IsEmpty() || dib.IsEmpty())
        return;
      // Copies the whole buffer from index 0, so the target must already hold an array of
      // compatible type and at least the same length.
      this.ImageData.CopyTo(((InterleavedDIB) dib).ImageData, 0);
    }
  }
}

/*
 * Stores a 1-bit image as one run-length array per image row. The first entry of each array is the
 * count of used entries, and the entries after it are ascending x positions where the pixel value
 * flips; the entry at row[0]-3 is read as the row's end. GetValue finds one pixel by binary
 * search, and ExtractRow walks runs into an ImGearPixelArray. SetValue writes a single pixel and
 * MergeRow writes a span; each edits the row or installs a new array for it. The pixel, row,
 * column, line and area accessors are all built on these four.
 */
using A;
using ImageGear.Core;
using System;

namespace A
{
  internal class BilevelRunLengthDIB : ImGearDIB
  {
    /// <summary>
    /// Pixels before the first transition have this value. So does every pixel of a row that
    /// RunLengthRows.IsEmpty reports as empty.
    /// </summary>
    public static readonly int BackgroundValue = 1;
    /// <summary>
    /// Pixels from an odd-indexed transition up to the next transition take this value, and
    /// background resumes at each even-indexed one, so a run's value follows from its transition
    /// index parity alone.
    /// </summary>
    public static readonly int ForegroundValue = 0;
    /// <summary>
    /// One channel of one bit, passed to the base constructor and used as the channel count of each
    /// pixel and pixel array this class creates.
    /// </summary>
    public static readonly int[] BilevelChannelDepths = new int[1]
    {
      1
    };
    /// <summary>
    /// One entry per image row. Rows that RunLengthRows.IsEmpty reports as empty are read as all
    /// background.
    /// </summary>
    public int[][] Rows;

    /// <summary>The rows under the short name the format filters use.</summary>
    public int[][] D
    {
      get { return this.Rows; }
    }

    public BilevelRunLengthDIB(int width, int height, ImGearColorSpace colorSpace, bool allocate)
      : base(width, height, colorSpace, BilevelRunLengthDIB.BilevelChannelDepths)
    {
      if (!ImGearColorSpace.D(colorSpace))
        ImGearException.ThrowError(ImGearErrorCodes.PARAMETER_HAS_INVALID_VALUE, "Parameter ColorSpace has an invalid value \"{0}\". Correct this error and retry.", (object) (int) colorSpace.Value);
      // With allocate false, Rows stays null and IsEmpty reports true until AllocateImage is
      // called.
      if (!allocate)
        return;
      this.AllocateImage();
    }

    public override bool IsEmpty()
    {
      // Only the missing outer array counts as empty; rows that are null or empty do not make the
      // image empty.
      return this.Rows == null;
    }

    public override void AllocateImage()
    {
      // Only the outer array is created, so each row entry starts null until SetValue, MergeRow,
      // ExpandEmptyRows or a direct assignment fills it.
      this.Rows = new int[this.m_Height][];
    }

    protected override void CopyImageTo(ImGearDIB dib)
    {
      // Each row goes through RunLengthRows.Copy rather than being assigned, so the two images do not
      // share row arrays that SetValue or MergeRow may later replace.
      BilevelRunLengthDIB target = (BilevelRunLengthDIB) dib;
      if (this.IsEmpty() || target.IsEmpty())
        return;
      for (int index = 0; index < this.m_Height; ++index)
        target.Rows[index] = Imaging.RunLengthRows.Copy(this.Rows[index]);
    }

    public override ImGearArrayRef GetImage()
    {
      return new ImGearArrayRef((Array) this.Rows);
    }

    public override ImGearArrayRef GetRaster(int row)
    {
      // Returns the stored run-length array of that row, not unpacked pixels, so callers see the
      // transition format.
      return new ImGearArrayRef((Array) this.Rows[row]);
    }

    public override ImGearPixel GetPixelCopy(int xPos, int yPos)
    {
      this.L(xPos, yPos);
      return new ImGearPixel(BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel)
      {
        [0] = this.GetValue(xPos, yPos)
      };
    }

    public override void UpdatePixelFrom(int xPos, int yPos, ImGearPixel pixel)
    {
      this.L(xPos, yPos);
      this.SetValue(xPos, yPos, pixel[0]);
    }

    public override ImGearPixelArray GetRowCopy(int xPos, int yPos, int pixelsQty)
    {
      this.L(xPos, yPos);
      // The count is cut at the right edge; e.g. width 10, xPos 8, pixelsQty 5 gives 2 pixels, and
      // a zero or negative result yields an empty array.
      pixelsQty = Math.Min(pixelsQty, this.m_Width - xPos);
      if (0 >= pixelsQty)
        return new ImGearPixelArray(0, BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      ImGearPixelArray pixels = new ImGearPixelArray(pixelsQty, BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      this.ExtractRow(this.Rows[yPos], xPos, xPos + pixelsQty, pixels, 0);
      return pixels;
    }

    public override void UpdateRowFrom(int xPos, int yPos, ImGearPixelArray pixels)
    {
      this.L(xPos, yPos);
      // As in GetRowCopy, pixels past the right edge are ignored, and a zero or negative count
      // leaves the row untouched.
      int newPixelCount = Math.Min(pixels.PixelCount, this.m_Width - xPos);
      if (0 >= newPixelCount)
        return;
      // MergeRow returns a new array, so the row is replaced rather than edited in place.
      this.Rows[yPos] = this.MergeRow(this.Rows[yPos], xPos, pixels, 0, newPixelCount);
    }

    public override ImGearPixelArray GetColumnCopy(int xPos, int yPos, int pixelsQty)
    {
      this.L(xPos, yPos);
      pixelsQty = Math.Min(pixelsQty, this.m_Height - yPos);
      if (0 >= pixelsQty)
        return new ImGearPixelArray(0, BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(pixelsQty, BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      int index1 = 0;
      // Each sample is its own binary search in its own row, since runs are stored per row only.
      for (int index2 = yPos; index1 < pixelsQty; ++index2)
      {
        imGearPixelArray[index1, 0] = this.GetValue(this.Rows[index2], xPos);
        ++index1;
      }
      return imGearPixelArray;
    }

    public override void UpdateColumnFrom(int xPos, int yPos, ImGearPixelArray pixels)
    {
      this.L(xPos, yPos);
      int num = Math.Min(pixels.PixelCount, this.m_Height - yPos);
      if (0 >= num)
        return;
      int index = 0;
      while (index < num)
      {
        // Each sample goes through SetValue, which may replace that row's array; yPos advances
        // with index so pixels[index] lands in row yPos + index.
        this.SetValue(xPos, yPos, pixels[index, 0]);
        ++index;
        ++yPos;
      }
    }

    public override ImGearPixelArray GetLineCopy(int xStart, int yStart, int xEnd, int yEnd)
    {
      this.L(xStart, yStart);
      this.L(xEnd, yEnd);
      int num1 = xEnd - xStart;
      int num2 = yEnd - yStart;
      int num3 = Math.Sign(num1);
      int num4 = Math.Sign(num2);
      // Both endpoints are counted, so the line holds max(|dx|,|dy|)+1 samples.
      int num5 = Math.Abs(num1) + 1;
      int num6 = Math.Abs(num2) + 1;
      ImGearPixelArray imGearPixelArray = new ImGearPixelArray(Math.Max(num5, num6), BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      // For a mostly horizontal line x moves every step and y moves when the accumulator of num6
      // reaches num5; e.g. (0,0) to (4,2): num5=5, num6=3, visiting (0,0),(1,0),(2,1),(3,1),(4,2).
      if (num6 <= num5)
      {
        int xPos = xStart;
        int yPos = yStart;
        int num7 = 0;
        for (int index = 0; index < num5; ++index)
        {
          imGearPixelArray[index, 0] = this.GetValue(xPos, yPos);
          if (num5 <= (num7 += num6))
          {
            num7 -= num5;
            yPos += num4;
          }
          xPos += num3;
        }
      }
      else
      {
        int xPos = xStart;
        int yPos = yStart;
        int num7 = 0;
        // The steep case swaps the roles: y moves every step and x moves when the accumulator of
        // num5 reaches num6.
        for (int index = 0; index < num6; ++index)
        {
          imGearPixelArray[index, 0] = this.GetValue(xPos, yPos);
          if (num6 <= (num7 += num5))
          {
            num7 -= num6;
            xPos += num3;
          }
          yPos += num4;
        }
      }
      return imGearPixelArray;
    }

    public override void UpdateLineFrom(
      int xStart,
      int yStart,
      int xEnd,
      int yEnd,
      ImGearPixelArray pixels)
    {
      this.L(xStart, yStart);
      this.L(xEnd, yEnd);
      int num1 = xEnd - xStart;
      int num2 = yEnd - yStart;
      int num3 = Math.Sign(num1);
      int num4 = Math.Sign(num2);
      int num5 = Math.Abs(num1) + 1;
      int num6 = Math.Abs(num2) + 1;
      if (num6 <= num5)
      {
        int xPos = xStart;
        int yPos = yStart;
        // No more points are written than pixels holds.
        if (num5 > pixels.PixelCount)
          num5 = pixels.PixelCount;
        int num7 = 0;
        for (int index = 0; index < num5; ++index)
        {
          this.SetValue(xPos, yPos, pixels[index, 0]);
          if (num5 <= (num7 += num6))
          {
            num7 -= num5;
            yPos += num4;
          }
          xPos += num3;
        }
      }
      else
      {
        int xPos = xStart;
        int yPos = yStart;
        if (num6 > pixels.PixelCount)
          num6 = pixels.PixelCount;
        int num7 = 0;
        for (int index = 0; index < num6; ++index)
        {
          this.SetValue(xPos, yPos, pixels[index, 0]);
          if (num6 <= (num7 += num5))
          {
            num7 -= num6;
            xPos += num3;
          }
          yPos += num4;
        }
      }
    }

    public override ImGearPixelArray GetAreaCopy(int xStart, int yStart, int xEnd, int yEnd)
    {
      // Corners are put in order first, so either pair of opposite corners gives the same
      // rectangle; both ends are inclusive.
      if (xEnd < xStart)
      {
        int num = xEnd;
        xEnd = xStart;
        xStart = num;
      }
      if (yEnd < yStart)
      {
        int num = yEnd;
        yEnd = yStart;
        yStart = num;
      }
      this.L(xStart, yStart);
      this.L(xEnd, yEnd);
      int num1 = xEnd - xStart + 1;
      int num2 = yEnd - yStart + 1;
      ImGearPixelArray pixels = new ImGearPixelArray(num1 * num2, BilevelRunLengthDIB.BilevelChannelDepths.Length, this.BitsPerChannel);
      int num3 = 0;
      for (int index1 = yStart; index1 <= yEnd; ++index1)
      {
        // ExtractRow takes an exclusive end, hence xEnd + 1; each image row fills the next num1
        // slots of the output.
        this.ExtractRow(this.Rows[index1], xStart, xEnd + 1, pixels, num3);
        num3 += num1;
      }
      return pixels;
    }

    public override void UpdateAreaFrom(int xStart, int yStart, int xEnd, int yEnd, ImGearPixelArray pixels)
    {
      if (xEnd < xStart)
      {
        int num = xEnd;
        xEnd = xStart;
        xStart = num;
      }
      if (yEnd < yStart)
      {
        int num = yEnd;
        yEnd = yStart;
        yStart = num;
      }
      this.L(xStart, yStart);
      this.L(xEnd, yEnd);
      int newPixelCount = xEnd - xStart + 1;
      int index1 = yStart;
      int num1 = 0;
      while (index1 <= yEnd)
      {
        // Each image row reads its own slice of pixels, starting at its index within the area
        // times the area width.
        this.Rows[index1] = this.MergeRow(this.Rows[index1], xStart, pixels, num1, newPixelCount);
        ++index1;
        num1 += newPixelCount;
      }
    }

    public int GetValue(int x, int y)
    {
      return this.GetValue(this.Rows[y], x);
    }

    public int GetValue(int[] row, int x)
    {
      if (Imaging.RunLengthRows.IsEmpty(row))
        return BilevelRunLengthDIB.BackgroundValue;
      // Binary search between index 0 (before any transition) and row[0]-3 for the last transition
      // not above x; that index's parity is the value. With row {6,5,6,10,10,10}, x=7 settles on
      // index 2 and returns 1, x=5 hits index 1 and returns 0, and x=3 ends on index 0 and returns
      // 1.
      int num1 = 0;
      int num2 = row[0] - 3;
      while (1 < num2 - num1)
      {
        int index = (num1 + num2) / 2;
        if (x == row[index])
          return (index + 1) % 2;
        if (x < row[index])
          num2 = index;
        else
          num1 = index;
      }
      return (num1 + 1) % 2;
    }

    public void SetValue(int x, int y, int value)
    {
      int[] row = this.Rows[y];
      // An empty row is all background, so writing background changes nothing; writing foreground
      // creates a row with the single run [x, x+1) followed by the width three times.
      if (Imaging.RunLengthRows.IsEmpty(row))
      {
        if (BilevelRunLengthDIB.ForegroundValue != value)
          return;
        this.Rows[y] = new int[6]
        {
          6,
          x,
          x + 1,
          this.m_Width,
          this.m_Width,
          this.m_Width
        };
      }
      else
      {
        // Linear scan to the first transition at or after x.
        int index1 = 1;
        while (row[index1] < x)
          ++index1;
        // Pixel x lies in the run closed by row[index1], whose value is index1%2, unless a run
        // starts exactly at x, which flips the parity; flag is true when x is background now.
        bool flag = ((uint) index1 & 1U) > 0U;
        if (row[index1] == x)
          flag = !flag;
        if ((flag ? BilevelRunLengthDIB.BackgroundValue : BilevelRunLengthDIB.ForegroundValue) == value)
          return;
        int num1 = row[row[0] - 3];
        int newLength = row[0];
        // The case decides the new length. If x starts a run, that transition shifts right, or it
        // is dropped together with the next one when the run was one pixel long. If x ends a run,
        // the next transition shifts left. If x is inside a run, x and x+1 are inserted. The row's
        // end entry is never moved, so edits that would move it become a single removal or insert
        // instead.
        if (row[index1] == x)
        {
          if (row[index1] + 1 == row[index1 + 1])
          {
            --newLength;
            if (row[index1 + 1] != num1)
              --newLength;
          }
          else
            ++row[index1];
        }
        else if (x == row[index1] - 1)
        {
          if (row[index1] == num1)
            ++newLength;
          else
            --row[index1];
        }
        else
        {
          ++newLength;
          ++newLength;
        }
        // A shifted transition is edited in place and keeps the length, so no new array is built.
        if (newLength == row[0])
          return;
        // Copies entries before index1, applies the removal or insertion chosen above, then copies
        // the rest including the end entries; e.g. row {6,5,6,10,10,10} with SetValue(5, y, 1)
        // drops the one-pixel run and its closing 6, giving {4,10,10,10}.
        int[] newRow = new int[newLength];
        Array.Copy((Array) row, 0, (Array) newRow, 0, index1);
        int index2 = index1;
        if (x == row[index1])
        {
          ++index1;
          if (row[index1] != num1)
            ++index1;
        }
        else if (x == row[index1] - 1)
        {
          if (row[index1] == num1)
            newRow[index2++] = x;
        }
        else
        {
          newRow[index2++] = x;
          newRow[index2++] = x + 1;
        }
        Array.Copy((Array) row, index1, (Array) newRow, index2, row[0] - index1);
        newRow[0] = newLength;
        this.Rows[y] = newRow;
      }
    }

    public void ExpandEmptyRows()
    {
      for (int index = 0; index < this.m_Height; ++index)
      {
        // Rows that RunLengthRows.IsEmpty reports as empty are replaced by RunLengthRows.CreateBlank,
        // so later code can index transitions without a null or empty check.
        if (Imaging.RunLengthRows.IsEmpty(this.Rows[index]))
          this.Rows[index] = Imaging.RunLengthRows.CreateBlank(this.m_Width);
      }
    }

    /// <summary>
    /// Returns a new row equal to row with the low bits of pixels[offset..offset+count) written at
    /// x..x+count-1, leaving the input array unchanged. It copies the old transitions before x and
    /// adds one at x if the first new bit differs from the old value there. Then it adds the
    /// transitions inside the span, settles the boundary after it, and copies the rest.
    /// </summary>
    public int[] MergeRow(int[] row, int x, ImGearPixelArray pixels, int offset, int count)
    {
      int index1 = 1;
      int num1 = 1;
      if (Imaging.RunLengthRows.IsEmpty(row))
        row = Imaging.RunLengthRows.CreateBlank(this.m_Width);
      // Sized for the worst case of every old entry kept plus one transition per new pixel and a
      // few at the span edges; trimmed before returning.
      int[] numArray1 = new int[row.Length + count + 4];
      while (row[index1] < x)
        numArray1[num1++] = row[index1++];
      int num2 = pixels[offset, 0] & 1;
      // index1 is the first transition at or after x, so its parity is the old value of the pixel
      // just before x, or background at the row start.
      int num3 = index1 & 1;
      if (num2 != num3)
        numArray1[num1++] = x;
      this.AppendTransitions(pixels, offset, count, numArray1, x, ref num1);
      int num4 = x + count - 1;
      // Old transitions inside the span are skipped; index1 now points past num4, and its parity
      // is the old value of pixel num4.
      while (row[index1] <= num4)
        ++index1;
      // Skipped when the span reaches the row end, where no boundary transition is needed.
      if (x + count < row[row[0] - 3])
      {
        int num5 = offset + count - 1;
        int num6 = index1 & 1;
        int num7 = pixels[num5, 0] & 1;
        if (num6 != num7)
        {
          // When the last new bit differs from the old value, the old value resumes at num4+1 and
          // needs a transition unless an old transition already sits there, in which case that one
          // is dropped; e.g. row {6,5,6,10,10,10}, x=4, samples 0,0,0 gives {6,4,7,10,10,10}.
          if (num4 + 1 != row[index1])
            numArray1[num1++] = num4 + 1;
          else
            ++index1;
        }
      }
      // The remaining transitions and end entries are copied unchanged.
      while (index1 < row[0])
        numArray1[num1++] = row[index1++];
      numArray1[0] = num1;
      int[] numArray2 = new int[num1];
      Array.Copy((Array) numArray1, 0, (Array) numArray2, 0, num1);
      return numArray2;
    }

    private void AppendTransitions(
      ImGearPixelArray pixels,
      int start,
      int count,
      int[] target,
      int position,
      ref int targetIndex)
    {
      // Starts from the first sample's bit, so only changes inside the span emit transitions, each
      // at the x where the new bit begins; the caller settles the edge at position itself.
      int num1 = pixels[start, 0] & 1;
      int num2 = start + count;
      int index = start;
      while (index < num2)
      {
        int num3 = pixels[index, 0] & 1;
        if (num3 != num1)
        {
          num1 = num3;
          target[targetIndex++] = position;
        }
        ++index;
        ++position;
      }
    }

    private void ExtractRow(int[] row, int start, int end, ImGearPixelArray target, int targetIndex)
    {
      if (Imaging.RunLengthRows.IsEmpty(row))
      {
        // An empty row writes background into end - start slots.
        while (start++ < end)
          target[targetIndex++, 0] = BilevelRunLengthDIB.BackgroundValue;
      }
      else
      {
        // Finds the first transition past start, then fills each run's part of [start, end) with
        // index1%2, moving run by run until a transition at or beyond end has been passed.
        int index1 = 1;
        while (row[index1] <= start)
          ++index1;
        do
        {
          int num1 = index1 % 2;
          int num2 = Math.Min(end, row[index1]);
          for (int index2 = start; index2 < num2; ++index2)
            target[targetIndex++, 0] = num1;
          start = row[index1];
        }
        while (row[index1++] < end);
      }
    }

    public static int ToBit(int value)
    {
      // Keeps the low bit, the same reduction MergeRow and AppendTransitions apply to samples.
      return value & 1;
    }

    private static int[] InsertGap(int[] row, int index, int count)
    {
      // Grows the array when it lacks room for count more used entries, leaving a gap of count
      // entries at index; row[0] is then raised by count.
      if (row.Length < row[0] + count)
      {
        int[] newRow = new int[row[0] + count];
        Array.Copy((Array) row, 0, (Array) newRow, 0, index);
        Array.Copy((Array) row, index, (Array) newRow, index + count, row[0] - index);
        row = newRow;
      }
      else
        Array.Copy((Array) row, index, (Array) row, index + count, row[0] - count);
      row[0] += count;
      return row;
    }
  }
}

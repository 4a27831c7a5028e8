/*
 * Decodes PackBits run-length data from a stream into byte buffers. Each signed header byte starts
 * either a literal run copied from the input or a replicate run that repeats the next byte,
 * depending on whether the header's high bit equals base field C. DB carries the bytes of a run
 * that crosses the requested count over to the next call, while DecodeClamped cuts runs at the
 * count. The constructor can sample rows first to decide whether runs cross row boundaries.
 */
using System;

namespace A
{
  internal class PackBitsDecoder : KZ
  {
    private bool spansRows;
    private int pendingCount;
    private byte[] pending;

    /// <summary>
    /// With detect false no sampling happens, and runs are treated as not spanning rows.
    /// </summary>
    public PackBitsDecoder(bool detect, YDB source, int rows, int rowLength)
      : base(false)
    {
      this.spansRows = detect ? this.DetectSpanningRows(source, rows, rowLength) : false;
    }

    public bool SpansRows
    {
      get
      {
        return this.spansRows;
      }
    }

    /// <summary>
    /// Accepts every header, so the decode loops here end only when the requested count is reached.
    /// </summary>
    public override bool FB(sbyte header, long position)
    {
      return true;
    }

    /// <summary>
    /// Replicate run length: header -3 gives 4 copies.
    /// </summary>
    public override int HB(sbyte header)
    {
      return -header + 1;
    }

    public override void EB()
    {
    }

    /// <summary>
    /// Literal run length: header 3 gives 4 bytes.
    /// </summary>
    public override int GB(sbyte header)
    {
      return header + 1;
    }

    /// <summary>
    /// Bytes left over from a run that crossed the previous call's count are emitted first. A run
    /// that would pass count is cut at count and the remainder kept in pending. For a replicate run
    /// when rows do not span, the cut part is counted again, so pendingCount becomes the whole run
    /// length.
    /// </summary>
    public override void DB(YDB source, byte[] buffer, int offset, int count)
    {
      long start = source.GB;
      this.EB();
      int length = 0;
      if (this.pendingCount != 0)
      {
        Array.Copy((Array) this.pending, 0, (Array) buffer, offset, this.pendingCount);
        length += this.pendingCount;
        this.pendingCount = 0;
      }
      while (length < count)
      {
        sbyte header = (sbyte) source.LB();
        if (!this.FB(header, source.GB - start))
          break;
        int run;
        if ((header & 128) == this.C)
        {
          run = this.GB(header);
          if (length + run > count)
          {
            this.pendingCount = length + run - count;
            run = count - length;
          }
          source.MB(buffer, offset + length, run);
          if (this.pendingCount != 0)
          {
            this.EnsurePendingBuffer();
            source.MB(this.pending, 0, this.pendingCount);
          }
        }
        else
        {
          run = this.HB(header);
          if (length + run > count)
          {
            this.pendingCount = length + run - count;
            run = count - length;
            if (!this.spansRows)
              this.pendingCount += run;
          }
          byte value = source.LB();
          UAB.O(buffer, offset + length, run, value);
          if (this.pendingCount != 0)
          {
            this.EnsurePendingBuffer();
            UAB.O(this.pending, 0, this.pendingCount, value);
          }
        }
        length += run;
      }
    }

    /// <summary>
    /// Decodes up to count with no carry-over, and a literal run is truncated at count. A replicate
    /// run that overruns with two or fewer bytes left fills them with the last replicate value (0
    /// if none yet) and steps the source back one byte. Otherwise the run is rewritten to end at
    /// count: length 10 and count 16 give header -5 and a run of 6.
    /// </summary>
    public void DecodeClamped(YDB source, byte[] buffer, int offset, int count)
    {
      byte value = 0;
      long start = source.GB;
      this.EB();
      int length = 0;
      while (length < count)
      {
        sbyte header = (sbyte) source.LB();
        if (!this.FB(header, source.GB - start))
          break;
        int run;
        if ((header & 128) == this.C)
        {
          run = this.GB(header);
          if (length + run > count)
            run = count - length;
          source.MB(buffer, offset + length, run);
        }
        else
        {
          run = this.HB(header);
          if (length + run <= count)
          {
            value = source.LB();
            UAB.O(buffer, offset + length, run, value);
          }
          else if (length >= count - 2)
          {
            UAB.O(buffer, offset + length, count - length, value);
            length = count;
            source.OB(-1L, UDB.B);
          }
          else
          {
            header = (sbyte) (length - count + 1);
            run = this.HB(header);
            value = source.LB();
            UAB.O(buffer, offset + length, run, value);
          }
        }
        length += run;
      }
    }

    /// <summary>
    /// Measures up to ten consecutive rows from the current position and restores that position
    /// afterward. Three or more rows decoding past rowLength mark the data as spanning rows.
    /// </summary>
    private bool DetectSpanningRows(YDB source, int rows, int rowLength)
    {
      long start = source.GB;
      int limit = Math.Min(10, rows);
      int overruns = 0;
      for (int index = 0; index < limit; ++index)
      {
        overruns += this.MeasureRow(source, rowLength) - rowLength > 0 ? 1 : 0;
        if (overruns >= 3)
          break;
      }
      source.OB(start, UDB.A);
      return overruns >= 3;
    }

    /// <summary>
    /// Walks headers without writing output, skipping the literal bytes or the single replicate
    /// value. It returns the decoded byte count, which can exceed rowLength when the last run
    /// overruns, and leaves the stream after that run.
    /// </summary>
    private int MeasureRow(YDB source, int rowLength)
    {
      long start = source.GB;
      this.EB();
      int index = 0;
      while (index < rowLength)
      {
        sbyte header = (sbyte) source.LB();
        if (!this.FB(header, source.GB - start))
          break;
        int run;
        if ((header & 128) == this.C)
        {
          run = this.GB(header);
          source.OB((long) run, UDB.B);
        }
        else
        {
          run = this.HB(header);
          source.OB(1L, UDB.B);
        }
        index += run;
      }
      return index;
    }

    /// <summary>
    /// Sizes pending exactly on first use and to twice pendingCount when it is too small. Old
    /// contents are discarded, and both callers refill pending right after.
    /// </summary>
    private void EnsurePendingBuffer()
    {
      if (this.pending == null)
        this.pending = new byte[this.pendingCount];
      else if (this.pending.Length < this.pendingCount)
        this.pending = new byte[this.pendingCount * 2];
    }
  }
}

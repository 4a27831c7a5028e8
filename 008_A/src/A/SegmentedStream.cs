/*
 * Presents a list of (offset, length) segments of another YDB stream as one contiguous read-only
 * stream. Position is logical and starts at 0. Each read maps it to a physical offset through
 * Locate, seeks the inner stream there and reads. Length is the sum of the segment lengths, fixed
 * at construction, and writes and setting JB do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace A
{
  internal class SegmentedStream : YDB
  {
    private readonly YDB inner;
    private readonly IList<KeyValuePair<long, int>> segments;
    private readonly int length;
    private long position;

    /// <summary>
    /// Segment lengths are summed into an int, so the total must fit in int range.
    /// </summary>
    public SegmentedStream(IList<KeyValuePair<long, int>> segments, YDB source)
      : base(source.BC)
    {
      this.inner = source;
      this.segments = segments;
      this.position = 0L;
      this.length = 0;
      using (IEnumerator<KeyValuePair<long, int>> enumerator = this.segments.GetEnumerator())
      {
        while (enumerator.MoveNext())
          this.length += enumerator.Current.Value;
      }
    }

    internal override void EB()
    {
    }

    public override Stream FB
    {
      get
      {
        return this.inner.FB;
      }
    }

    public override long GB
    {
      get
      {
        return this.position;
      }
      set
      {
        this.position = value;
      }
    }

    public override long JB
    {
      get
      {
        return (long) this.length;
      }
      set
      {
      }
    }

    /// <summary>
    /// Reports whether the logical length reaches end, letting a caller check that a value fits
    /// before reading it.
    /// </summary>
    public override bool KB(long end)
    {
      return (long) this.length >= end;
    }

    /// <summary>
    /// Only moves the logical position. The inner stream is seeked at each read.
    /// </summary>
    public override long OB(long offset, UDB origin)
    {
      switch (origin)
      {
        case UDB.A:
          this.position = offset;
          break;
        case UDB.B:
          this.position += offset;
          break;
        case UDB.C:
          this.position = this.JB + offset;
          break;
      }
      return this.position;
    }

    public override void HB()
    {
      this.inner.HB();
    }

    /// <summary>
    /// Reads one byte at the mapped location without checking available, and advances the logical
    /// position by one.
    /// </summary>
    public override byte LB()
    {
      int available;
      long location = this.Locate(out available);
      this.inner.OB(location, UDB.A);
      byte value = this.inner.LB();
      ++this.position;
      return value;
    }

    public override void MB(byte[] buffer, int offset, int count)
    {
      this.NB(buffer, offset, count);
    }

    /// <summary>
    /// Reads across segment boundaries one piece at a time, stops early at the logical end, and
    /// returns the number of bytes copied.
    /// </summary>
    public override int NB(byte[] buffer, int offset, int count)
    {
      int total = 0;
      while (count > 0)
      {
        int available;
        long location = this.Locate(out available);
        if (available <= 0)
          break;
        this.inner.OB(location, UDB.A);
        int chunk = Math.Min(available, count);
        this.inner.MB(buffer, offset, chunk);
        this.position += (long) chunk;
        total += chunk;
        offset += chunk;
        count -= chunk;
      }
      return total;
    }

    public override void IB(byte[] buffer, int offset, int count)
    {
    }

    /// <summary>
    /// Walks the segments, adding up their lengths, until it reaches the one containing position.
    /// For example, segments (100, 50) and (400, 30) with position 60 map to 410 with 20 bytes
    /// available. Past the end it returns 0 with available 0.
    /// </summary>
    private long Locate(out int available)
    {
      long start = 0L;
      using (IEnumerator<KeyValuePair<long, int>> enumerator = this.segments.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          KeyValuePair<long, int> current = enumerator.Current;
          if (this.position < start + (long) current.Value)
          {
            long key = current.Key + this.position - start;
            available = (int) (current.Key + (long) current.Value - key);
            return key;
          }
          start += (long) current.Value;
        }
      }
      available = 0;
      return 0L;
    }
  }
}

/*
 * Enumerates a NativeObjectArray by index and records array.M() at construction. MoveNext and
 * Reset throw InvalidOperationException once M() returns a different value. Dispose drops the
 * array reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ImageGear.Formats.PDF;
using ImageGear.Formats.PDF.Forms.Internal;

namespace A
{
  internal class SUC<T0, T1> : IEnumerator<T0>, IDisposable, IEnumerator where T0 : ImGearPDFObject where T1 : ImGearPDFObject
  {
    private readonly int version;
    private NativeObjectArray<T0, T1> array;
    private int index;

    public SUC(NativeObjectArray<T0, T1> array)
    {
      this.index = -1;
      this.array = array;
      this.version = array.M();
    }

    public T0 Current
    {
      get
      {
        // Out of range, which includes the starting index -1 before MoveNext and positions past
        // the end, this yields default(T0), which is null for these reference types.
        return this.index >= 0 && this.index < this.array.Count ? this.array[this.index] : default (T0);
      }
    }

    object IEnumerator.Current
    {
      get
      {
        return (object) this.Current;
      }
    }

    private void CheckVersion()
    {
      if (this.version != this.array.M())
        throw new InvalidOperationException(CVC.B(32125));
    }

    public bool MoveNext()
    {
      this.CheckVersion();
      // The index still advances past the end: with Count 2, three calls return true, true, then
      // false at index 2.
      int num = this.index + 1;
      this.index = num;
      return num < this.array.Count;
    }

    public void Reset()
    {
      this.CheckVersion();
      this.index = -1;
    }

    public void Dispose()
    {
      if (this.array == null)
        return;
      this.array = (NativeObjectArray<T0, T1>) null;
    }
  }
}

/*
 * Holds two native pointers, an integer and a private short.
 */
using System;

namespace A
{
  internal struct MRC
  {
    public IntPtr A;
    public IntPtr B;
    public int C;
    private short reserved;
  }
}

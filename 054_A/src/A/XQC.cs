/*
 * Flags enumeration with three combinable bits: A is 1, B 2, C 4.
 */
using System;

namespace A
{
  [Flags]
  internal enum XQC
  {
    A = 1,
    B = 2,
    C = 4,
  }
}

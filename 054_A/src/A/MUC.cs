/*
 * Flags enumeration with two combinable bits: A is 1, B is 2.
 */
using System;

namespace A
{
  [Flags]
  internal enum MUC
  {
    A = 1,
    B = 2,
  }
}

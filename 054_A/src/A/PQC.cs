/*
 * Enumeration of five members, A through E, implicitly valued zero to four.
 */
namespace A
{
  internal enum PQC
  {
    A,
    B,
    C,
    D,
    E,
  }
}

/*
 * Enumeration with three members, A, B and C, valued zero to two.
 */
namespace A
{
  internal enum WQC
  {
    A = 0,
    B = 1,
    C = 2,
  }
}

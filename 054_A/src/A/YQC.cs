/*
 * Enumeration with three members, A, B and C, implicitly valued zero to two.
 */
namespace A
{
  internal enum YQC
  {
    A,
    B,
    C,
  }
}

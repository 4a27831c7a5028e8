/*
 * Enumeration with two members: A is zero and B is one.
 */
namespace A
{
  internal enum OQC
  {
    A = 0,
    B = 1,
  }
}

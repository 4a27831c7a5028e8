/*
 * Enumeration whose F shares value zero with A, so they compare equal.
 */
namespace A
{
  internal enum VQC
  {
    A = 0,
    B = 1,
    C = 2,
    D = 3,
    E = 4,
    F = 0,
  }
}

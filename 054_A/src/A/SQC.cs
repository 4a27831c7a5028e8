/*
 * Five single-bit values from 1 to 16, without the Flags attribute.
 */
namespace A
{
  internal enum SQC
  {
    A = 1,
    B = 2,
    C = 4,
    D = 8,
    E = 16, // 0x0010
  }
}

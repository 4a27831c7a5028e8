/*
 * Declares an enumeration whose only member, A, has value zero.
 */
namespace A
{
  internal enum BTC
  {
    A = 0,
  }
}

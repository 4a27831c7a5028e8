/*
 * Four members, A to D, take implicit values 0, 1, 2 and 3.
 */
namespace A;

internal enum YLD
{
	A,
	B,
	C,
	D
}

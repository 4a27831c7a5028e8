/*
 * A is 0 and B is 1; C through E jump to 11, 12 and 13.
 */
namespace A;

internal enum ZAD
{
	A,
	B = 1,
	C = 11,
	D = 12,
	E = 13
}

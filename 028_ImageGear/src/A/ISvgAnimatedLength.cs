/*
 * Exposes two read-only KAD getters, B and C, of one type.
 */
namespace A;

internal interface ISvgAnimatedLength
{
	KAD B { get; }

	KAD C { get; }
}

/*
 * Exposes two read-only PAD getters, C and D, of one type.
 */
namespace A;

internal interface ISvgAnimatedNumberList
{
	PAD C { get; }

	PAD D { get; }
}

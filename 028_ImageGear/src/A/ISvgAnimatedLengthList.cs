/*
 * Exposes two read-only LAD getters, C and D, of one type.
 */
namespace A;

internal interface ISvgAnimatedLengthList
{
	LAD C { get; }

	LAD D { get; }
}

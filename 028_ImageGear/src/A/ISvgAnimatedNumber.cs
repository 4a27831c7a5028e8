/*
 * Pairs a settable double C with a read-only double D.
 */
namespace A;

internal interface ISvgAnimatedNumber
{
	double C { get; set; }

	double D { get; }
}

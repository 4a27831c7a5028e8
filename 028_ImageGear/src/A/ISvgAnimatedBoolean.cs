/*
 * Pairs a settable bool C with a read-only bool D.
 */
namespace A;

internal interface ISvgAnimatedBoolean
{
	bool C { get; set; }

	bool D { get; }
}

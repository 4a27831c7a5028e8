/*
 * Declares three read-only RAD getters plus LH, which tests one string.
 */
namespace A;

internal interface ISvgTests
{
	RAD IH { get; }

	RAD JH { get; }

	RAD KH { get; }

	bool LH(string A);
}

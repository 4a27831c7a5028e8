/*
 * Declares a point list: one uint getter, six methods returning ISvgPoint, and two void methods.
 */
namespace A;

internal interface ISvgPointList
{
	uint H { get; }

	void I();

	ISvgPoint J(ISvgPoint A);

	ISvgPoint K(uint A);

	ISvgPoint L(ISvgPoint A, uint B);

	ISvgPoint M(ISvgPoint A, uint B);

	ISvgPoint N(uint A);

	ISvgPoint O(ISvgPoint A);

	void P(string A);
}

/*
 * An angle contract: a ZAD getter, three settable values, and two methods.
 */
namespace A;

internal interface ISvgAngle
{
	ZAD C { get; }

	double D { get; set; }

	double E { get; set; }

	string F { get; set; }

	void G(ZAD A, double B);

	void H(ZAD A);
}

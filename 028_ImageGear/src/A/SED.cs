/*
 * Extends KED with four settable doubles: Q, R, X and Y.
 */
namespace A;

internal interface SED : KED
{
	double Q { get; set; }

	double R { get; set; }

	double X { get; set; }

	double Y { get; set; }
}

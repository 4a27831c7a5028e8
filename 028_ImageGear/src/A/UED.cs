/*
 * Extends KED with two settable doubles, Q and R.
 */
namespace A;

internal interface UED : KED
{
	double Q { get; set; }

	double R { get; set; }
}

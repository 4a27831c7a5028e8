/*
 * Extends KED with two settable doubles, Q and R.
 */
namespace A;

internal interface ZED : KED
{
	double Q { get; set; }

	double R { get; set; }
}

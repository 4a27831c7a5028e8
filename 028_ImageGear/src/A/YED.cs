/*
 * Extends KED with one settable double Q, the same shape as XED.
 */
namespace A;

internal interface YED : KED
{
	double Q { get; set; }
}

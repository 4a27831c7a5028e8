/*
 * Extends KED with a single settable double Q.
 */
namespace A;

internal interface XED : KED
{
	double Q { get; set; }
}

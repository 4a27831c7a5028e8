/*
 * Declares one read-write RBD property TH; ISvgViewSpec and WAD inherit it.
 */
namespace A;

internal interface YAD
{
	RBD TH { get; set; }
}

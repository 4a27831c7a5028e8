/*
 * Extends IMD with a single read-write string T.
 */
namespace A;

internal interface ZLD : IMD
{
	string T { get; set; }
}

/*
 * Declares a BAD getter, a KMD getter, and HH, which maps a string to an OMD.
 */
namespace A;

internal interface ISvgStylable
{
	BAD FH { get; }

	KMD GH { get; }

	OMD HH(string A);
}

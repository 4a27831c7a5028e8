/*
 * Adds one CCD getter, one EAD getter and four string getters to YAD and HAD.
 */
namespace A;

internal interface ISvgViewSpec : YAD, HAD
{
	CCD MH { get; }

	EAD OH { get; }

	string PH { get; }

	string QH { get; }

	string RH { get; }

	string SH { get; }
}

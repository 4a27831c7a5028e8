/*
 * Its single method A takes two strings and returns an MMD.
 */
namespace A;

internal interface SMD
{
	MMD A(string A, string B);
}

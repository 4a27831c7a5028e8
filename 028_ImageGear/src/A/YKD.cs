namespace A;

/// <summary>
/// LG returns a ZKD for a string key, while MG tests a pair of strings.
/// </summary>
internal interface YKD
{
	ZKD LG(string A);

	bool MG(string A, string B);
}

namespace A;

/// <summary>
/// LG returns an IEvent for a string key, while MG tests a pair of strings.
/// </summary>
internal interface IDocumentEvent
{
	IEvent LG(string A);

	bool MG(string A, string B);
}

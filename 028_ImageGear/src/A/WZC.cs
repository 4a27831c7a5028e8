namespace A;

/// <summary>
/// B and C have the same type, and only the name separates them.
/// </summary>
internal interface WZC
{
	KAD B { get; }

	KAD C { get; }
}

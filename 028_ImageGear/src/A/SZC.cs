namespace A;

/// <summary>
/// Both members are the same RZC type, so nothing but the name tells C and D apart.
/// </summary>
internal interface SZC
{
	RZC C { get; }

	RZC D { get; }
}

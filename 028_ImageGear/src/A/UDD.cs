namespace A;

/// <summary>
/// QK also appears in WCD and YCD with the same type.
/// </summary>
internal interface UDD : EAD, OYC, UYC, QYC, VYC, WDD, SAD
{
	YZC LM { get; }

	YZC MM { get; }

	VZC NM { get; }

	YZC OM { get; }

	UZC PM { get; }

	UZC QK { get; }
}

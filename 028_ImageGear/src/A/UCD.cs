namespace A;

/// <summary>
/// This has the same bases as SCD but exposes five WZC getters instead of four.
/// </summary>
internal interface UCD : RCD, EAD, OYC, UYC, QYC, VYC, VAD, GAD, SAD
{
	WZC KK { get; }

	WZC LK { get; }

	WZC MK { get; }

	WZC NK { get; }

	WZC OK { get; }
}

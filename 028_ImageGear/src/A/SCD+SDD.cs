namespace A;

/// <summary>
/// This inherits nine interfaces; a class implementing it must satisfy all of them plus the four
/// WZC getters.
/// </summary>
internal interface SCD : RCD, EAD, OYC, UYC, QYC, VYC, VAD, GAD, SAD
{
	WZC DK { get; }

	WZC EK { get; }

	WZC FK { get; }

	WZC GK { get; }
}

/// <summary>
/// This shares the first five bases with SCD but adds only YZC getters, so one type can be used for
/// both.
/// </summary>
internal interface SDD : EAD, OYC, UYC, QYC, VYC
{
	YZC OG { get; }

	YZC PG { get; }

	YZC EM { get; }

	YZC HM { get; }

	YZC IM { get; }

	YZC JM { get; }

	YZC GM { get; }

	YZC KM { get; }
}

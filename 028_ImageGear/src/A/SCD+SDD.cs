namespace A;

/// <summary>
/// This inherits nine interfaces; a class implementing it must satisfy all of them plus the four
/// ISvgAnimatedLength getters.
/// </summary>
internal interface SCD : RCD, EAD, OYC, UYC, QYC, VYC, ISvgUriReference, GAD, ISvgStylable
{
	ISvgAnimatedLength DK { get; }

	ISvgAnimatedLength EK { get; }

	ISvgAnimatedLength FK { get; }

	ISvgAnimatedLength GK { get; }
}

/// <summary>
/// This shares the first five bases with SCD but adds only ISvgAnimatedNumber getters, so one type can be used for
/// both.
/// </summary>
internal interface SDD : EAD, OYC, UYC, QYC, VYC
{
	ISvgAnimatedNumber OG { get; }

	ISvgAnimatedNumber PG { get; }

	ISvgAnimatedNumber EM { get; }

	ISvgAnimatedNumber HM { get; }

	ISvgAnimatedNumber IM { get; }

	ISvgAnimatedNumber JM { get; }

	ISvgAnimatedNumber GM { get; }

	ISvgAnimatedNumber KM { get; }
}

namespace A;

/// <summary>
/// This has the same bases as SCD but exposes five ISvgAnimatedLength getters instead of four.
/// </summary>
internal interface UCD : RCD, EAD, OYC, UYC, QYC, VYC, ISvgUriReference, GAD, ISvgStylable
{
	ISvgAnimatedLength KK { get; }

	ISvgAnimatedLength LK { get; }

	ISvgAnimatedLength MK { get; }

	ISvgAnimatedLength NK { get; }

	ISvgAnimatedLength OK { get; }
}

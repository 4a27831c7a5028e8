namespace A;

/// <summary>
/// This also mixes in YAD, which brings the settable TH.
/// </summary>
internal interface WAD : EAD, OYC, UYC, QYC, VYC, GAD, HAD, YAD
{
	RAD OH { get; }
}

/// <summary>
/// This is one of several pairs of same-typed C and D getters, like ISvgAnimatedPreserveAspectRatio, ISvgAnimatedLengthList and ISvgAnimatedNumberList.
/// </summary>
internal interface ISvgAnimatedTransformList
{
	CCD C { get; }

	CCD D { get; }
}

/// <summary>
/// This does not derive from ISvgFilterPrimitiveStandardAttributes or ISvgStylable, unlike the neighbouring interfaces.
/// </summary>
internal interface WCD : EAD, OYC, UYC, QYC, VYC
{
	ISvgAnimatedEnumeration QK { get; }

	ISvgAnimatedNumberList RK { get; }

	ISvgAnimatedNumber SK { get; }

	ISvgAnimatedNumber TK { get; }

	ISvgAnimatedNumber UK { get; }

	ISvgAnimatedNumber VK { get; }

	ISvgAnimatedNumber PK { get; }
}

/// <summary>
/// Every interface deriving from this one gets the OG, PG, AI, BI and VM getters and the ISvgStylable
/// members.
/// </summary>
internal interface ISvgFilterPrimitiveStandardAttributes : ISvgStylable
{
	ISvgAnimatedLength OG { get; }

	ISvgAnimatedLength PG { get; }

	ISvgAnimatedLength AI { get; }

	ISvgAnimatedLength BI { get; }

	ISvgAnimatedLength VM { get; }
}

internal interface WED : KED
{
	double Q { get; set; }

	double R { get; set; }
}

/// <summary>
/// OG and PG are ISvgAnimatedLengthList here, unlike the ISvgAnimatedLength of ISvgFilterPrimitiveStandardAttributes.
/// </summary>
internal interface ISvgTextPositioningElement : ISvgTextContentElement, EAD, OYC, UYC, QYC, VYC, ISvgTests, JAD, GAD, ISvgStylable, BLD
{
	ISvgAnimatedLengthList OG { get; }

	ISvgAnimatedLengthList PG { get; }

	ISvgAnimatedLengthList CM { get; }

	ISvgAnimatedLengthList DM { get; }

	ISvgAnimatedNumberList YO { get; }
}

/// <summary>
/// B is implied as 2 and there is no zero member, so default(EventPhase) has no name.
/// </summary>
internal enum EventPhase
{
	A = 1,
	B,
	C = 3
}

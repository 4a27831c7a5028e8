namespace A;

/// <summary>
/// This has the same base list as TBD minus ISvgTransformable and NAD.
/// </summary>
internal interface UBD : EAD, OYC, UYC, QYC, VYC, ISvgTests, JAD, GAD, ISvgStylable
{
	ISvgAnimatedEnumeration YH { get; }

	ISvgAnimatedEnumeration ZH { get; }

	ISvgAnimatedLength OG { get; }

	ISvgAnimatedLength PG { get; }

	ISvgAnimatedLength AI { get; }

	ISvgAnimatedLength BI { get; }
}

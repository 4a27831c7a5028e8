namespace A;

/// <summary>
/// Listing NAD as a base is redundant because ISvgTransformable already derives from NAD, but C# accepts the
/// repetition.
/// </summary>
internal interface TBD : EAD, OYC, UYC, QYC, VYC, ISvgTests, JAD, GAD, ISvgStylable, ISvgTransformable, NAD
{
	ISvgAnimatedEnumeration XH { get; }
}

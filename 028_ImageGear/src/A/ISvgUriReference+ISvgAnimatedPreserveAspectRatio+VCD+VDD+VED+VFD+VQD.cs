namespace A;

/// <summary>
/// NH is also reachable through every interface that lists ISvgUriReference as a base.
/// </summary>
internal interface ISvgUriReference
{
	BAD NH { get; }
}

internal interface ISvgAnimatedPreserveAspectRatio
{
	ACD C { get; }

	ACD D { get; }
}

/// <summary>
/// PK has the same name and type as in WCD.
/// </summary>
internal interface VCD : EAD, OYC, UYC, QYC, VYC, ISvgStylable
{
	ISvgAnimatedNumber PK { get; }
}

/// <summary>
/// This declares OG, PG, AI and BI itself instead of inheriting them from ISvgFilterPrimitiveStandardAttributes.
/// </summary>
internal interface VDD : EAD, OYC, UYC, QYC, VYC, ISvgUriReference, JAD, GAD, ISvgStylable
{
	ISvgAnimatedEnumeration QM { get; }

	ISvgAnimatedEnumeration RM { get; }

	ISvgAnimatedLength OG { get; }

	ISvgAnimatedLength PG { get; }

	ISvgAnimatedLength AI { get; }

	ISvgAnimatedLength BI { get; }

	ISvgAnimatedInteger SM { get; }

	ISvgAnimatedInteger TM { get; }

	/// <summary>
	/// The two ulong arguments are passed in order, and nothing here limits their range.
	/// </summary>
	void UM(ulong A, ulong B);
}

internal interface VED : KED
{
	double Q { get; set; }

	double R { get; set; }
}

/// <summary>
/// ISvgTextContentElement already brings in most of these bases; repeating them adds only ISvgUriReference.
/// </summary>
internal interface VFD : ISvgUriReference, ISvgTextContentElement, EAD, OYC, UYC, QYC, VYC, ISvgTests, JAD, GAD, ISvgStylable, BLD
{
	ISvgAnimatedLength VO { get; }

	ISvgAnimatedEnumeration WO { get; }

	ISvgAnimatedEnumeration XO { get; }
}

/// <summary>
/// H is an array reference, so copying this struct makes both copies share the same characters. A
/// default instance has H set to null.
/// </summary>
internal struct VQD
{
	public int A;

	public float B;

	public float C;

	public int D;

	public int E;

	public float F;

	public float G;

	public char[] H;
}

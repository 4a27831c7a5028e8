namespace A;

/// <summary>
/// OG, PG, AI and BI match the names in ISvgFilterPrimitiveStandardAttributes, so a type implementing both exposes one set of these
/// getters.
/// </summary>
internal interface TCD : EAD, OYC, UYC, QYC, VYC, ISvgUriReference, ISvgTests, JAD, GAD, ISvgStylable, HAD
{
	ISvgAnimatedEnumeration HK { get; }

	ISvgAnimatedEnumeration IK { get; }

	ISvgAnimatedTransformList JK { get; }

	ISvgAnimatedLength OG { get; }

	ISvgAnimatedLength PG { get; }

	ISvgAnimatedLength AI { get; }

	ISvgAnimatedLength BI { get; }
}

internal interface TDD : EAD, OYC, UYC, QYC, VYC, ISvgFilterPrimitiveStandardAttributes, ISvgStylable
{
	BAD WK { get; }
}

/// <summary>
/// This declares the same four doubles as SED; the two stay separate types even though their shape
/// is identical.
/// </summary>
internal interface TED : KED
{
	double Q { get; set; }

	double R { get; set; }

	double X { get; set; }

	double Y { get; set; }
}

/// <summary>
/// Counts and positions are long here, while OO, NO and SO return float, so large values lose
/// precision.
/// </summary>
internal interface ISvgTextContentElement : EAD, OYC, UYC, QYC, VYC, ISvgTests, JAD, GAD, ISvgStylable, BLD
{
	ISvgAnimatedLength KO { get; }

	ISvgAnimatedEnumeration LO { get; }

	long MO();

	float NO();

	float OO(long A, long B);

	ISvgPoint PO(long A);

	ISvgPoint QO(long A);

	QAD RO(long A);

	float SO(long A);

	long TO(ISvgPoint A);

	void UO(long A, long B);
}

/// <summary>
/// A and B both have the value 1, so they cannot be told apart at run time. A switch cannot list
/// both, and the name printed for 1 may be either.
/// </summary>
internal enum TKD : ushort
{
	/// <summary>
	/// Zero has no name, so default(TKD) matches none of the members.
	/// </summary>
	A = 1,
	B = 1,
	C = 2,
	D = 3
}

/// <summary>
/// GH has the same name and type as in ISvgStylable, so one property can implement both.
/// </summary>
internal interface TMD
{
	KMD GH { get; }
}

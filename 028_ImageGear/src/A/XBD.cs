namespace A;

/// <summary>
/// Every operation returns an XBD instead of changing this one in place by signature; whether the
/// instance is new is up to the implementation.
/// </summary>
internal interface XBD
{
	double I { get; set; }

	double J { get; set; }

	double K { get; set; }

	double L { get; set; }

	double M { get; set; }

	double N { get; set; }

	/// <summary>
	/// O is read-only and is not tied to any setter here.
	/// </summary>
	bool O { get; }

	/// <summary>
	/// P combines this value with another XBD, and the order of the two operands may matter.
	/// </summary>
	XBD P(XBD A);

	XBD Q();

	XBD R(double A, double B);

	XBD S(double A);

	XBD T(double A, double B);

	XBD U(double A);

	XBD V(double A, double B);

	XBD W();

	XBD X();

	XBD Y(double A);

	XBD Z(double A);
}

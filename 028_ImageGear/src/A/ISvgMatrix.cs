namespace A;

/// <summary>
/// Every operation returns an ISvgMatrix instead of changing this one in place by signature; whether the
/// instance is new is up to the implementation.
/// </summary>
internal interface ISvgMatrix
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
	/// P combines this value with another ISvgMatrix, and the order of the two operands may matter.
	/// </summary>
	ISvgMatrix P(ISvgMatrix A);

	ISvgMatrix Q();

	ISvgMatrix R(double A, double B);

	ISvgMatrix S(double A);

	ISvgMatrix T(double A, double B);

	ISvgMatrix U(double A);

	ISvgMatrix V(double A, double B);

	ISvgMatrix W();

	ISvgMatrix X();

	ISvgMatrix Y(double A);

	ISvgMatrix Z(double A);
}

namespace A;

/// <summary>
/// E maps this value through an ISvgMatrix and returns a YBD.
/// </summary>
internal interface YBD
{
	double C { get; set; }

	double D { get; set; }

	YBD E(ISvgMatrix A);
}

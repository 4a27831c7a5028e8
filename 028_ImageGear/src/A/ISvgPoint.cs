namespace A;

/// <summary>
/// E maps this value through an ISvgMatrix and returns an ISvgPoint.
/// </summary>
internal interface ISvgPoint
{
	double C { get; set; }

	double D { get; set; }

	ISvgPoint E(ISvgMatrix A);
}

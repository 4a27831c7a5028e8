namespace A;

/// <summary>
/// Both members are the same ISvgAngle type, so nothing but the name tells C and D apart.
/// </summary>
internal interface ISvgAnimatedAngle
{
	ISvgAngle C { get; }

	ISvgAngle D { get; }
}

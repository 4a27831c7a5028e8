namespace A;

/// <summary>
/// This adds a single ISvgAnimatedTransformList getter to NAD.
/// </summary>
internal interface UAD : NAD
{
	ISvgAnimatedTransformList MH { get; }
}

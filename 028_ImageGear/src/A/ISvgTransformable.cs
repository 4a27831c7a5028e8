namespace A;

/// <summary>
/// This adds a single ISvgAnimatedTransformList getter to NAD.
/// </summary>
internal interface ISvgTransformable : NAD
{
	ISvgAnimatedTransformList MH { get; }
}

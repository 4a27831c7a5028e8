namespace A;

/// <summary>
/// This is the long counterpart of ISvgAnimatedNumber: A is writable, B is read-only.
/// </summary>
internal interface ISvgAnimatedInteger
{
	long A { get; set; }

	long B { get; }
}

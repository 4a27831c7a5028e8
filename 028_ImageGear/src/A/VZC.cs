namespace A;

/// <summary>
/// This is the long counterpart of ISvgAnimatedNumber: A is writable, B is read-only.
/// </summary>
internal interface VZC
{
	long A { get; set; }

	long B { get; }
}

namespace A;

/// <summary>
/// This is the ushort counterpart of ISvgAnimatedNumber and ISvgAnimatedInteger: C is writable, D is read-only.
/// </summary>
internal interface ISvgAnimatedEnumeration
{
	ushort C { get; set; }

	ushort D { get; }
}

namespace A;

internal interface XCD : EAD, OYC, UYC, QYC, VYC, WDD, ISvgStylable
{
	BAD WK { get; }

	BAD XK { get; }

	ISvgAnimatedEnumeration YK { get; }
}

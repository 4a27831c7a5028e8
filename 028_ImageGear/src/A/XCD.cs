namespace A;

internal interface XCD : EAD, OYC, UYC, QYC, VYC, WDD, SAD
{
	BAD WK { get; }

	BAD XK { get; }

	ISvgAnimatedEnumeration YK { get; }
}

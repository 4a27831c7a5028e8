namespace A;

internal interface ZCD : EAD, OYC, UYC, QYC, VYC, WDD, ISvgStylable
{
	BAD WK { get; }
}

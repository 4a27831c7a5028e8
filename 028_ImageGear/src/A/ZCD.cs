namespace A;

internal interface ZCD : EAD, OYC, UYC, QYC, VYC, WDD, SAD
{
	BAD WK { get; }
}

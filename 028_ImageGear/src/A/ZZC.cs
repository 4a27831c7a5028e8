namespace A;

internal interface ZZC
{
	PAD C { get; }

	PAD D { get; }
}

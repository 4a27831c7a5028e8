namespace A;

internal interface XZC
{
	LAD C { get; }

	LAD D { get; }
}

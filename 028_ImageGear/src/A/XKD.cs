namespace A;

internal interface XKD : ZKD
{
	bool HB { get; }

	bool IB { get; }

	void JB(BLD A, ushort B);
}

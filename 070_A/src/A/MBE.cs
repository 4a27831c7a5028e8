/*
 * Pairs two LBE blob lists, A and B, which NBE.B initializes together.
 */
using ImageGear.Core;

namespace A {
internal class MBE
{
	public MBE()
	{
	}

	public LBE A;
	public LBE B;
}
}

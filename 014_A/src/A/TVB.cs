using App.Core;

namespace A
{
	/// <summary>
	/// The CCITT Group 3/4 code tables of the fax decoder GWB and the encoders in HWB, under the names
	/// they use: the core's App.Core.Placeholder holds them. D/E (white) and B/C (black) decode runs
	/// and give the bit position after a code, A decodes the two-dimensional modes, F masks a bit
	/// position; J (white) and K (black) list the codes, G, H and I the horizontal, pass and
	/// vertical mode codes.
	/// </summary>
	internal static class TVB
	{
		internal static readonly int[,] A = Placeholder.A;
		internal static readonly short[,] B = Placeholder.bom;
		internal static readonly byte[,] C = Placeholder.bon;
		internal static readonly short[,] D = Placeholder.a;
		internal static readonly byte[,] E = Placeholder.boo;
		internal static readonly byte[] F = Placeholder.bop;
		internal static readonly short[] G = Placeholder.boq;
		internal static readonly short[] H = Placeholder.bor;
		internal static readonly short[,] I = Placeholder.B;
		internal static readonly short[,] J = Placeholder.b;
		internal static readonly short[,] K = Placeholder.C;
	}
}

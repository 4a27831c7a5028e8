/*
 * Declares 25 members, each returning int except U, which returns nint; all but J, K, W and X take
 * an nint first, several hand back values through ref parameters, and Y also takes a
 * WorkerDocumentType.
 */
using System;
using ImageGear.Formats.Office;

namespace A
{
	internal interface MNC
	{
		int A(nint A, double B);

		int B(nint A, double B);

		int C(nint A, int B);

		int D(nint A, bool B);

		int E(nint A, int B);

		int F(nint A, int B);

		int G(nint A, int B);

		int H(nint A, int B);

		int I(nint A, bool B);

		int J(string A, ref nint B, long C);

		int K(byte[] A, int B, ref nint C, long D);

		int L(nint A, ref nint B);

		int M(nint A, ref nint B);

		int N(nint A, int B);

		int O(nint A);

		int P(nint A, ref short B);

		int Q(nint A, int B, ref double C, ref double D);

		int R(nint A, int B, ref bool C);

		int S(nint A, int B, ref nint C);

		int T(nint A, int B, ref nint C);

		nint U(nint A);

		int V(nint A, ref int B, ref int C, ref int D, ref int E, ref int F, ref int G);

		int W(string A);

		int X();

		int Y(nint A, string B, WorkerDocumentType C);
	}
}

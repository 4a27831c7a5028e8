/*
 * Holds named integer and floating-point constants for use elsewhere in namespace A. The class
 * keeps no state, and its constructor does nothing.
 */
namespace A {
//////////////////////////////////////////////////////////////////////////////////////////
/// Internal constants.
//////////////////////////////////////////////////////////////////////////////////////////
internal class OBE
{
	public const int A = 0;
	public const int B = 1;
	public const int C = 2;
	public const int D = 3;
	public const int E = 255;
	public const int F = 3;
	public const int G = 3;
	public const int H = 1;
	public const int I = 20;
	public const int J = 6;
	public const int K = 2;
	public const int L = 5;
	public const int M = 5;
	public const double N = 1.1;
	public const double O = 2.0;
	public const int P = 5;
	public const int Q = 2;
	public const int R = 2;

	public OBE()
	{
	}
}
}

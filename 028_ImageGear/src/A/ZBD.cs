namespace A;

/// <summary>
/// H is a read-only uint, and K, N, L and M take uint arguments that are never negative.
/// </summary>
internal interface ZBD
{
	uint H { get; }

	void I();

	YBD J(YBD A);

	YBD K(uint A);

	YBD L(YBD A, uint B);

	YBD M(YBD A, uint B);

	YBD N(uint A);

	YBD O(YBD A);

	void P(string A);
}

namespace A
{
	/// <summary>
	/// Hands out the web clients of the licensing service connector: B makes one, C cancels all,
	/// D cancels and releases all, E waits up to a timeout (ms) until none is busy.
	/// </summary>
	internal interface OBB
	{
		FCB B();

		void C();

		void D();

		bool E(int timeout);
	}
}

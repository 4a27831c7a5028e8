namespace A
{
	/// <summary>
	/// The release kind a licence certificate carries, as the single digit it is written with.
	/// </summary>
	internal enum JBB
	{
		A,
		B,
		C
	}
}

namespace A
{
	/// <summary>
	/// Hidden-string lookup of the vector and CAD code. The encrypted string data is not in the repository, so
	/// each lookup returns a stable token made of its number.
	/// </summary>
	internal static class KSD
	{
		internal static string B(int id)
		{
			return "#" + id;
		}
	}

	/// <summary>KSD under the other short-name scheme's spelling, used by the CAD code.</summary>
	internal static class ISD
	{
		internal static string B(int id)
		{
			return KSD.B(id);
		}
	}
}

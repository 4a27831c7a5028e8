namespace A
{
	/// <summary>
	/// Hidden-string lookup of the OCR part. The encrypted string data is not in the repository, so
	/// each lookup returns a stable token made of its number.
	/// </summary>
	internal static class BVD
	{
		internal static string B(int id)
		{
			return "#" + id;
		}
	}
}

namespace A
{
	/// <summary>
	/// Hidden-string lookup of the camera RAW formats. The encrypted string data is not in the
	/// repository, so each lookup returns a stable token made of its number.
	/// </summary>
	internal static class BUB
	{
		internal static string B(int id)
		{
			return "#" + id;
		}
	}
}

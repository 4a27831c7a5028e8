namespace ImageGear.Formats.CAD
{
	/// <summary>
	/// Hidden-string lookup of the CAD code. The encrypted string data is not in the repository, so each lookup
	/// returns a stable token made of its number.
	/// </summary>
	internal static class StringResources
	{
		internal static string Get(int id)
		{
			return "#" + id;
		}
	}

	/// <summary>
	/// The CAD code's resource strings. Their data is not in the repository, so each returns a stable token made of
	/// its own name.
	/// </summary>
	internal static class DefaultFormatsResources
	{
		internal static string WRONG_ARRAY_LENGTH { get { return "DefaultFormatsResources.WRONG_ARRAY_LENGTH"; } }
		internal static string WRONG_LIGHT_DIRECTION { get { return "DefaultFormatsResources.WRONG_LIGHT_DIRECTION"; } }
		internal static string FEATURE_IS_UNAVAILABLE { get { return "DefaultFormatsResources.FEATURE_IS_UNAVAILABLE"; } }
	}
}

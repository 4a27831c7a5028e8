using System.IO;

namespace A
{
	/// <summary>
	/// Hidden-string lookup of the metadata part. The encrypted string data is not in the repository:
	/// B returns a stable token made of its number, and H (which loads the string table resource)
	/// returns an empty table.
	/// </summary>
	internal static class MVC
	{
		internal static string B(int id)
		{
			return "#" + id;
		}

		internal static byte[] H(Stream resource)
		{
			return new byte[0];
		}
	}
}

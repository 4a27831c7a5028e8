using System.IO;

namespace A
{
	/// <summary>
	/// Hidden-string lookup of the metadata part. The encrypted string data is not in the repository:
	/// B returns a stable token made of its number, and H (which loads the string table resource)
	/// returns a blank table, in which every entry has length 0 and reads as an empty string.
	/// </summary>
	internal static class MVC
	{
		private const int BlankTableLength = 65536;

		internal static string B(int id)
		{
			return "#" + id;
		}

		internal static byte[] H(Stream resource)
		{
			return new byte[BlankTableLength];
		}
	}
}

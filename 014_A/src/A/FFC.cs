using System.IO;

namespace A
{
	/// <summary>
	/// Loads GFC's string table. The encrypted string resource is not in the repository, so H returns
	/// a blank table, in which every entry has length 0 and GFC.B reads it as an empty string.
	/// </summary>
	internal static class FFC
	{
		private const int BlankTableLength = 65536;

		internal static byte[] H(Stream resource)
		{
			return new byte[BlankTableLength];
		}
	}
}

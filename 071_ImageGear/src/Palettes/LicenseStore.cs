using System.IO;

namespace Palettes
{
	/// <summary>
	/// The file system as the licence file locator sees it.
	/// </summary>
	internal class LicenseStore : App.ByteConversion.x
	{
		public bool A(string path)
		{
			return File.Exists(path);
		}

		public string B(string path)
		{
			return File.ReadAllText(path);
		}
	}
}

using System;
using System.IO;

namespace Palettes
{
	/// <summary>
	/// The file system as the licence file locator sees it; a setting is an environment variable, empty when unset.
	/// </summary>
	internal class LicenseStore : App.ByteConversion.x
	{
		public bool A(string path)
		{
			return File.Exists(path);
		}

		public string A(string[] paths)
		{
			return Path.Combine(paths);
		}

		public string B(string path)
		{
			return File.ReadAllText(path);
		}

		public string a(string key)
		{
			return Environment.GetEnvironmentVariable(key) ?? string.Empty;
		}
	}
}

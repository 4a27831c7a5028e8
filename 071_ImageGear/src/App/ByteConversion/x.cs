namespace App.ByteConversion
{
	/// <summary>
	/// File access the licence file locator goes through: A tells whether a file exists and joins path parts,
	/// B reads a file's text, a reads the directory a setting names (empty when unset).
	/// </summary>
	internal interface x
	{
		bool A(string path);

		string A(string[] paths);

		string B(string path);

		string a(string key);
	}
}

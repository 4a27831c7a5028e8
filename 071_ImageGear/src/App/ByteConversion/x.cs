namespace App.ByteConversion
{
	/// <summary>
	/// File access the licence file locator goes through: A tells whether a file exists, B reads its text.
	/// </summary>
	internal interface x
	{
		bool A(string path);

		string B(string path);
	}
}

namespace App.Core
{
	/// <summary>
	/// Read and write parameters a format handler makes in CreateLoadState and hands to its own
	/// load and save methods. Each format derives its own (bitmap, GIF, PNG, JPEG, TIFF, ICO
	/// options) with the values it reads from its parameter collection; the base carries none.
	/// </summary>
	internal class LoadParameters
	{
	}
}

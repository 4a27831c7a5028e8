/*
 * Plain holder pairing a name with two integers, an index and an offset.
 */
namespace App.Pdf
{
	internal class ResourceInfo
	{
		public string Name { get; set; }

		public int Index { get; set; }

		public int Offset { get; set; }
	}
}

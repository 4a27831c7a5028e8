namespace A
{
	/// <summary>
	/// Base of the bitmap descriptor YDB. Nothing reads a descriptor through this base.
	/// </summary>
	internal abstract class XDB
	{
	}
}

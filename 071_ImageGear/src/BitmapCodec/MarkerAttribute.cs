using System;

namespace BitmapCodec
{
	/// <summary>
	/// Marks a property accessor as a plain field read. It carries no data and nothing reads it at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = false)]
	internal sealed class MarkerAttribute : Attribute
	{
	}
}

using System;

namespace ImageGear.ART
{
	/// <summary>Names of the drawings marks keep in their records; each is a stable token of its own name.</summary>
	internal static class ARTRes
	{
		internal const string strIMAGE_ORIENTATION_DRAWING = "ARTRes.strIMAGE_ORIENTATION_DRAWING";
	}
}

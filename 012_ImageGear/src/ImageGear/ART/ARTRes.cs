using System;

namespace ImageGear.ART
{
	/// <summary>Names of the drawings marks keep in their records, and the marks' messages; each is a stable token of its own name.</summary>
	internal static class ARTRes
	{
		internal const string strIMAGE_ORIENTATION_DRAWING = "ARTRes.strIMAGE_ORIENTATION_DRAWING";
		internal const string strWARNING_WRONG_ART_STREAM_AT_DESERIALIZATION = "ARTRes.strWARNING_WRONG_ART_STREAM_AT_DESERIALIZATION";
		internal const string strIMGEAR_IS_NOT_FOUND = "ARTRes.strIMGEAR_IS_NOT_FOUND";
		internal const string strIMGEAR_IS_NOT_FOUND_FONT = "ARTRes.strIMGEAR_IS_NOT_FOUND_FONT";
	}
}

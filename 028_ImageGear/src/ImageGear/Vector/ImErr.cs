using System;
using ImageGear.Core;

namespace ImageGear.Vector
{
	/// <summary>The vector engine's error state.</summary>
	internal static class ImErr
	{
		/// <summary>
		/// Raises the engine's pending error, if there is one, as an ImGearException carrying the engine's code and
		/// the given text; with no pending error it returns.
		/// </summary>
		internal static void THROW(string text)
		{
			int code = ImVct.IMGEAR_VCT_GetLastError();
			if (code != 0)
				ImGearException.ThrowError((ImGearErrorCodes)code, text);
		}
	}
}

using System;
using ImageGear.Core;

namespace A
{
	/// <summary>
	/// Decryption of password-protected NotateXpress content (layer text, embedded images). No code here
	/// shows the algorithm, so both forms refuse: they throw FEATURE_NOT_SUPPORTED, and protected content
	/// is not read. Nothing is decrypted.
	/// </summary>
	internal static class ND
	{
		/// <summary>Text protected with a password: refused.</summary>
		internal static string B(string text, string password)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FEATURE_NOT_SUPPORTED, "ND.B");
			return text;
		}

		/// <summary>Data protected under a name, decrypted in place: refused.</summary>
		internal static void B(byte[] data, string name)
		{
			ImGearException.ThrowError(ImGearErrorCodes.FEATURE_NOT_SUPPORTED, "ND.B");
		}
	}
}

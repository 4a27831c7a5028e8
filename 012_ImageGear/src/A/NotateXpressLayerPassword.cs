using System;

namespace A
{
	/// <summary>
	/// Password protection of NotateXpress layers. No code here shows how the stored password value is
	/// formed or how layer text is encrypted, so nothing is read from it: no display name comes from it,
	/// no password is accepted (the loader skips the layer, as for a wrong password), and decryption
	/// refuses like ND.
	/// </summary>
	internal static class NotateXpressLayerPassword
	{
		internal static string GetDisplayName(string storedPassword)
		{
			return null;
		}

		internal static bool Verify(string storedPassword, string password)
		{
			return false;
		}

		internal static string Decrypt(string text, string password)
		{
			return ND.B(text, password);
		}
	}
}

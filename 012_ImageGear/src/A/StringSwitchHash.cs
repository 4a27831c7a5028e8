namespace A
{
	/// <summary>
	/// The 32-bit FNV-1a hash of a string, which switch statements on strings compare first.
	/// </summary>
	internal static class StringSwitchHash
	{
		internal static uint C(string s)
		{
			uint hash = 2166136261u;
			if (s != null)
			{
				for (int i = 0; i < s.Length; i++)
					hash = (s[i] ^ hash) * 16777619u;
			}
			return hash;
		}
	}
}

/*
 * Hashes a string with 32-bit FNV-1a over its chars, and null gives 0.
 */
namespace A
{
	internal sealed class StringHash
	{
		internal static uint Fnv1a(string text)
		{
			uint hash = 0u;
			if (text != null)
			{
				// An empty string skips the loop and returns this offset basis unchanged.
				hash = 2166136261u;
				for (int i = 0; i < text.Length; i++)
				{
					// The whole 16-bit char is XORed in, not single bytes, and the product wraps
					// modulo 2^32.
					hash = ((uint)text[i] ^ hash) * 16777619u;
				}
			}
			return hash;
		}
	}
}

/*
 * Computes a 32-bit FNV-1a hash by XORing each UTF-16 char into the state and then multiplying by
 * the FNV prime, wrapping modulo 2^32.
 */
using System.Runtime.CompilerServices;

namespace Annotations.Attributes
{
    internal sealed class StringHasher
    {
        internal static uint Fnv1aHash(string text)
        {
            // Null text hashes to 0, while empty text returns the offset basis unchanged.
            uint num = 0U;
            if (text != null)
            {
                num = 2166136261U;
                for (int i = 0; i < text.Length; i++)
                {
                    num = (uint)((text[i] ^ num) * 16777619U);
                }
            }
            return num;
        }
    }
}

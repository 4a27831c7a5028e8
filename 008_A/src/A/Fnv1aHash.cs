/*
 * Computes a 32-bit FNV-1a style hash over a string's UTF-16 chars, XOR then wrapping multiply;
 * null yields zero.
 */
namespace A
{
    internal sealed class Fnv1aHash
    {
        internal static uint Compute(string text)
        {
            uint num = 0;
            if (text != null)
            {
                num = 0x811c9dc5;
                for (int i = 0; i < text.Length; i++)
                {
                    num = (text[i] ^ num) * 0x1000193;
                }
            }
            return num;
        }
    }
}

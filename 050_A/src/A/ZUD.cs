/*
 * Computes the 32-bit FNV-1a hash over UTF-16 code units, returning 0 for null input.
 */
namespace A
{
    internal sealed class ZUD
    {
        internal static uint C(string value)
        {
            uint num = 0u;
            if (value != null)
            {
                num = 2166136261u;
                for (int i = 0; i < value.Length; i++)
                {
                    num = ((uint)value[i] ^ num) * 16777619u;
                }
            }
            return num;
        }
    }
}

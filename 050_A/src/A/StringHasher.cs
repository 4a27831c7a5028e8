/*
 * Computes the 32-bit FNV-1a hash over a string's UTF-16 units, wrapping on overflow; null gives
 * 0, an empty string the offset basis.
 */
namespace A {
    internal sealed class StringHasher {
        internal static uint Hash(string text) {
            uint num = 0;
            if (text != null) {
                num = 2166136261U;
                for (int index = 0; index < text.Length; ++index)
                    num = ((uint)text[index] ^ num) * 16777619U;
            }
            return num;
        }
    }
}

/*
 * Computes a 32-bit FNV-1a hash of a string, and returns 0 for null.
 */
namespace ImageGear.Formats.Advanced {
	internal sealed class StringHash {
		internal static uint Compute(string text) {
			uint hash = default;
			if (text != null) {
				hash = 2166136261u;
				int i = 0;
				while (i < text.Length) {
					// Each UTF-16 char is XORed in whole rather than byte by byte, and the
					// multiply wraps modulo 2^32 when unchecked.
					hash = (text[i] ^ hash) * 16777619u;
					i++;
				}
			}
			return hash;
		}
	}
}

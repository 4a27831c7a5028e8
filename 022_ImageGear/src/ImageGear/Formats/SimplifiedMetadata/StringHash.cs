using System;

namespace ImageGear.Formats.SimplifiedMetadata
{
	// Determine what the hash code is based on
	internal sealed class StringHash
	{
		#region Static methods

		/// <summary>
		/// A null string hashes to 0, and an empty string hashes to the offset basis 2166136261.
		/// The loop works on UTF-16 code units, not bytes, so for non-ASCII text the result differs
		/// from a byte-wise FNV-1a. The multiplication wraps modulo 2^32 in the default unchecked
		/// context.
		/// </summary>
		internal static UInt32 ComputeHash(String s)
		{
            UInt32 hash = 0;
			// The following is the 32-bit FNV-1a algorithm
			if (s != null)
			{
                hash = 2166136261; // This magic number must be initially set in FNV-1a
				for (int i = 0; i < s.Length; i++)
                    hash = ((UInt32)s[i] ^ hash) * 16777619;
			}
			return hash;
		}
		#endregion
	}
}

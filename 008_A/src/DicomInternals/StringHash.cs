/*
 * Hashes a string's UTF-16 code units by xor then multiply, wrapping modulo 2^32; null returns 0.
 */
using ImageGear.Formats.DICOM;
using System;

namespace DicomInternals
{
    sealed class StringHash
    {
        internal static UInt32 Compute(String text)
        {
            UInt32 result = 0;

            if (text != null)
            {
                result = 2166136261u;

                for (int i = 0; i < text.Length; ++i)
                {
                    result ^= text[i];
                    result *= 16777619u;
                }
            }

            return result;
        }
    }
}

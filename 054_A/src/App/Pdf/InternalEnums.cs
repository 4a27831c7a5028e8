/*
 * Two flag sets whose members are single bits, so values combine with bitwise OR and are tested
 * with a mask. Access.Read | Access.Write gives 3, and Attributes leaves bits 8 through 2048
 * unnamed.
 */
using System;

namespace App.Pdf
{
    [Flags]
    internal enum Attributes : int
    {
        Attribute1 = 1,
        Attribute2 = 2,
        Attribute4 = 4,
        Attribute4096 = 4096,
        Attribute8192 = 8192,
        Attribute16384 = 16384,
        Attribute32768 = 32768,
        Attribute65536 = 65536,
        Attribute131072 = 131072,
        Attribute262144 = 262144,
        Attribute524288 = 524288,
        Attribute1048576 = 1048576,
        Attribute2097152 = 2097152,
        Attribute4194304 = 4194304,
        Attribute8388608 = 8388608,
        Attribute16777216 = 16777216,
        Attribute33554432 = 33554432,
        /// <summary>
        /// Shares bit 33554432 with the member above, so either name sets the same bit and a stored
        /// value cannot show which name was used.
        /// </summary>
        Attribute33554432Alt = 33554432,
        Attribute67108864 = 67108864,
    }

    [Flags]
    internal enum Access : int
    {
        Read = 1,
        Write = 2,
    }
}

/*
 * Sequential layout fixes the field order in memory, so reordering or adding fields changes the
 * layout that interop code sees; the two IntPtr fields are 4 or 8 bytes depending on the process.
 */
using System;
using System.Runtime.InteropServices;

namespace Core
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct BufferInfo
    {
        public IntPtr Offset;

        public IntPtr Length;

        public int Count;

        private short reserved;
    }
}

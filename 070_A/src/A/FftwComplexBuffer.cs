/*
 * Owns a block of native FFTW 2 memory holding Count complex values, each two doubles or 16 bytes,
 * and frees that block in its finalizer.
 */
using System;
using System.Runtime.InteropServices;

namespace A
{
    // Used for FFTW 2.0.
    //
    internal class FftwComplexBuffer
    {
        private IntPtr pointer;
        private int count;

        public FftwComplexBuffer(int length)
        {
            count = length;
            this.pointer = Fftw2Native.Malloc(count * 16);
        }

        public FftwComplexBuffer(double[] interleaved)
        {
            // Integer division drops a trailing element, so a length-5 array fills two complex
            // values.
            count = interleaved.Length / 2;
            this.pointer = Fftw2Native.Malloc(count * 16);
            Marshal.Copy(interleaved, 0, this.pointer, count * 2);
        }

        public IntPtr Pointer
        {
            get { return pointer; }
        }

        public int Count
        {
            get { return count; }
        }

        /// <summary>
        /// Copies Count * 2 doubles, so target must have at least that many elements.
        /// </summary>
        public void CopyTo(double[] target)
        {
            Marshal.Copy(this.pointer, target, 0, Count * 2);
        }

        ~FftwComplexBuffer()
        {
            Fftw2Native.Free(pointer);
        }
    }
}

/*
 * Declares P/Invoke entry points into the native FFTW 2 library for allocating and freeing memory
 * and for creating, running and destroying two-dimensional complex plans. A plan from
 * CreatePlanSpecific is bound to the given pointers and strides, runs through ExecuteOne and is
 * released with DestroyPlan; memory from Malloc goes back through Free.
 */
using System;

namespace A
{
    // P/Invokes for FFTW 2.
    // http://www.fftw.org/fftw2_doc/
    //
    internal class Fftw2Native
    {
        internal const String _fftw2dll = "fftw2.dll";
        internal const String pref = null;

        [System.Runtime.InteropServices.DllImport(_fftw2dll, EntryPoint = "fftw_malloc", ExactSpelling = true)]
        public static extern IntPtr Malloc(int size);

        [System.Runtime.InteropServices.DllImport(_fftw2dll, EntryPoint = "fftw_free", ExactSpelling = true)]
        public static extern void Free(IntPtr pointer);

        [System.Runtime.InteropServices.DllImport(_fftw2dll, EntryPoint = "fftwnd_destroy_plan", ExactSpelling = true)]
        public static extern void DestroyPlan(IntPtr plan);

        [System.Runtime.InteropServices.DllImport(_fftw2dll, EntryPoint = "fftwnd_one", ExactSpelling = true)]
        public static extern void ExecuteOne(IntPtr plan, IntPtr input, IntPtr output);

        [System.Runtime.InteropServices.DllImport(_fftw2dll, EntryPoint = "fftw2d_create_plan_specific", ExactSpelling = true)]
        public static extern IntPtr CreatePlanSpecific(int rows, int columns, FftwSign direction, TransformFlags flags, IntPtr input, int inputStride, IntPtr output, int outputStride);
    }
}

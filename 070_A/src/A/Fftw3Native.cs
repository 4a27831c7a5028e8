/*
 * Declares P/Invoke entry points into the native FFTW 3 library. PlanDft2D binds its input and
 * output arrays when the plan is made, so Execute takes only the plan; plans are released with
 * DestroyPlan and Malloc memory with Free.
 */
using System;

namespace A
{
    // P/Invokes for FFTW 3.
    // http://www.fftw.org/doc/
    //
    internal class Fftw3Native
    {
        /// <summary>
        /// ExactSpelling makes the runtime look up each entry point by exactly the name given, with
        /// no suffixed variants.
        /// </summary>
        internal const String _fftw3dll = "fftw3.dll";
        internal const String pref = null;

        [System.Runtime.InteropServices.DllImport(_fftw3dll, EntryPoint = "fftw_malloc", ExactSpelling = true)]
        public extern static IntPtr Malloc(int size);

        [System.Runtime.InteropServices.DllImport(_fftw3dll, EntryPoint = "fftw_free", ExactSpelling = true)]
        public extern static void Free(IntPtr pointer);

        [System.Runtime.InteropServices.DllImport(_fftw3dll, EntryPoint = "fftw_destroy_plan", ExactSpelling = true)]
        public extern static void DestroyPlan(IntPtr plan);

        [System.Runtime.InteropServices.DllImport(_fftw3dll, EntryPoint = "fftw_execute", ExactSpelling = true)]
        public extern static void Execute(IntPtr plan);

        [System.Runtime.InteropServices.DllImport(_fftw3dll, EntryPoint = "fftw_plan_dft_2d", ExactSpelling = true)]
        public extern static IntPtr PlanDft2D(int rows, int columns, IntPtr input, IntPtr output, FftwSign sign, TransformFlags flags);
    }
}

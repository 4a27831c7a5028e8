/*
 * Wraps an FFTW 2 plan handle: Create builds it for a pair of buffers, Execute runs it on them,
 * and the finalizer destroys it. Plan creation and destruction take the same static lock, so two
 * threads never run them at once.
 */
using System;
using Object = System.Object;

namespace A
{
    // Used for FFTW 2.0.
    //
    internal class FftwPlan
    {
        private IntPtr handle;

        public FftwPlan()
        {
        }

        private static readonly Object planLock = new Object();

        public IntPtr Handle
        {
            get { return handle; }
        }

        public void Execute(FftwComplexBuffer input, FftwComplexBuffer output)
        {
            Fftw2Native.ExecuteOne(this.handle, input.Pointer, output.Pointer);
            // Keeps the plan and both buffers reachable until the native call returns, so their
            // finalizers cannot destroy the plan or free the memory while it is in use.
            GC.KeepAlive(this);
            GC.KeepAlive(input);
            GC.KeepAlive(output);
        }

        ~FftwPlan()
        {
            lock (planLock)
            {
                Fftw2Native.DestroyPlan(handle);
            }
        }

        // Factory.
        public static FftwPlan Create(int rows, int columns, FftwComplexBuffer input, FftwComplexBuffer output, FftwSign direction, TransformFlags flags)
        {
            FftwPlan plan = new FftwPlan();

            Object sync = FftwPlan.planLock; // complex FFT is not reentrant

            System.Threading.Monitor.Enter(sync);

            try
            {
                // Strides of 1 mean input and output are contiguous arrays of complex values.
                plan.handle = Fftw2Native.CreatePlanSpecific(rows, columns, direction, flags, input.Pointer, 1, output.Pointer, 1);
            }
            finally
            {
                System.Threading.Monitor.Exit(sync);
            }

            return plan;
        }
    }
}

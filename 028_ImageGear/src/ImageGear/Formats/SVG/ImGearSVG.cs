using System;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Threading;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Vector;

namespace ImageGear.Formats.SVG
{
    /// <summary>
    ///	ImGearSVG encapsulates the functionality
    ///	necessary to create a supported SVG 1.0/1.1 Basic format.
    /// Supports also SVG Tiny v1.2.
    /// </summary>
    public static class ImGearSVG
    {
        /// <summary>
        /// The field is volatile so the lock-free read at the return sees the thread stored by
        /// another caller.
        /// </summary>
        private static volatile Thread UIThread;
        private static object _uithreadSyncRoot = new object();

        internal static Thread Dispatcher_UIThread
        {
            get
            {
                lock (_uithreadSyncRoot)
                {
                    if (UIThread == null)
                    {
                        var thread = new Thread(_Dispatcher_UIThreadProc);
                        // The field is assigned before the dispatcher is ready, but readers wait
                        // on the lock until startup finishes.
                        UIThread = thread;
                        // WPF dispatchers require a single-threaded apartment. Making it a
                        // background thread means the pump does not keep the process alive.
                        thread.SetApartmentState(ApartmentState.STA);
                        thread.IsBackground = true;
                        thread.Start();

                        // This spins until the thread has created its dispatcher, which happens
                        // inside Dispatcher.Run.
                        while ((!thread.IsAlive) || Dispatcher.FromThread(thread) == null)
                        {
                            Thread.Sleep(1);
                        }

                        Dispatcher dispatcher = Dispatcher.FromThread(thread);

                        // Unfortunately Dispatcher.FromThread may return a non-null pointer.
                        // We should check that the dispatcher has been THOROUGHLY started up,
                        // so we invoke a simple task on this thread and wait for the correct 
                        // return value. If the dispatcher just started, we won't get 
                        // the correct result and will have to wait and try again.

                        bool loop;
                        int  iCounter = 0;

                        do
                        {
                            bool? invokeResult = (bool?)dispatcher.Invoke(DispatcherPriority.Normal, (Func<bool?>)delegate()
                                {
                                    return true;
                                });
                            iCounter++;

                            // After 100 attempts the loop gives up and returns the thread even if
                            // the dispatcher never answered.
                            loop = (invokeResult != true) && (iCounter < 100); // Added timeout after approx 100 ms.

                            if (loop)
                                Thread.Sleep(1);
                        } while (loop);
                    }
                }
                return UIThread;
            }
        }

        /// <summary>
        /// CreateSvgFormat: Creates a supported W3C SVG v1.1 format.  This static
        /// function creates a new instance of the SVG 1.0/1.1 Basic format (with extended v1.2 capabilities)
        /// class and returns an IImGearFormat interface pointer to that format.
        /// This interface pointer can then be used with the
        /// ImGearFileFormat class.
        /// </summary>
        /// <returns>An IImGearFormat interface pointer to a SVG 1.0/1.1 format object.</returns>
        public static IImGearFormat CreateSvgFormat()
        {
            return new global::A.ImGearSvgFormat();
        }

        private static void _Dispatcher_UIThreadProc()
        {
            // Creates a message pump tied to the ThreadProc thread.
            Dispatcher.Run();
        }

        private static void _VerifyLicense()
        {
            ImGearLicense.J(ImGearLicenseFeature.RT_VECTOR_SVG_WPF, global::A.KSD.B(36913)); 
        }
    }
}

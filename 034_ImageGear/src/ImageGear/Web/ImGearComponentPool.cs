namespace ImageGear.Web
{
    using System.Collections.Generic;
    using System.Threading;
    using ImageGear.Core;

    /// <summary>
    /// The pool of image components the service renders with. At most <see cref="MaximumPoolSize"/> exist;
    /// a request finding all of them busy waits for one to come back.
    /// </summary>
    internal sealed class ImGearComponentPool
    {
        private static ImGearComponentPool _current;

        private readonly object _sync = new object();
        private readonly Stack<ImGearComponent> _idle = new Stack<ImGearComponent>();
        private int _created;

        private ImGearComponentPool()
        {
        }

        /// <summary>The most components the pool makes (the ImGearDefaultLicense setting).</summary>
        internal static int MaximumPoolSize = 4;

        internal static TraceLogger Tracer
        {
            get { return TraceLogger.Instance; }
        }

        /// <summary>Starts a new, empty pool and makes it the one <see cref="Get"/> takes from.</summary>
        internal static ImGearComponentPool CreatePool()
        {
            _current = new ImGearComponentPool();
            return _current;
        }

        /// <summary>
        /// Takes an idle component, or makes one while fewer than <see cref="MaximumPoolSize"/> exist, else waits
        /// for one to be handed back. <paramref name="signature"/> numbers the request in the log.
        /// </summary>
        internal static ImGearComponent Get(ImGearInitAndLicenseFlags licenseFlags, long signature)
        {
            ImGearComponentPool pool = _current;
            lock (pool._sync)
            {
                while (pool._idle.Count == 0 && pool._created >= MaximumPoolSize)
                    Monitor.Wait(pool._sync);
                if (pool._idle.Count > 0)
                {
                    ImGearComponent idle = pool._idle.Pop();
                    idle.req.ThreadIdentity = (int)signature;
                    return idle;
                }
                pool._created++;
            }

            AccImageComponent component = new AccImageComponent();
            // The licence settings of appSettings (FFE) are applied before the core is asked.
            global::A.FFE.I();
            component.IsControlLicensed = ImGearLicense.IsLicensed();
            Tracer.Verbose("Pooled instance {0} created ({1})", signature, licenseFlags);
            return new ImGearComponent(component, (int)signature);
        }

        /// <summary>Puts the component back for the next request.</summary>
        internal static bool Return(ImGearComponent component)
        {
            ImGearComponentPool pool = _current;
            lock (pool._sync)
            {
                pool._idle.Push(component);
                Monitor.Pulse(pool._sync);
            }
            return true;
        }
    }
}

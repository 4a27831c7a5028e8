/*
 * Wraps one shared System.Diagnostics.TraceSource, named by a StringTable lookup, behind a lazily
 * created singleton reached through the `_` property. The Error, Critical, Warning, Info and
 * Verbose helpers all funnel into WriteEvent, which formats the message and writes it under the
 * same lock used for creation. A failure while writing is rethrown as a configuration or HTTP 500
 * exception rather than swallowed. ShouldTrace lets callers test the source's switch level before
 * building costly messages.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Web;

namespace ImageGear.Web
{
    class ImGearTraceSource
    {
        /// <summary>
        /// Static, yet assigned by the private constructor, so it is set when the singleton is
        /// first built through `_`.
        /// </summary>
        static System.Diagnostics.TraceSource ts;
        static ImGearTraceSource _Instance = null;
        private ImGearTraceSource()
        {
            ts = new TraceSource(StringTable.Get(15511));
        }
        private static object syncRoot = new object();
        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once an instance exists, and
        /// the inner test stops two threads that both saw null from each building one.
        /// </summary>
        internal static ImGearTraceSource _
        {
            get
            {
                if (_Instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_Instance == null)
                        {
                            _Instance = new ImGearTraceSource();
                        }
                    }
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Writes happen under syncRoot, so events and flushes from different threads do not
        /// interleave. A format string that does not match arg throws at the Format call, before
        /// the try, so that error is not converted below.
        /// </summary>
        internal void WriteEvent(TraceEventType type, int ID, string msg, params object[] arg)
        {
            // Example: ("{0} pages", 3) becomes "3 pages".
            if (arg.Length != 0)    //format string if arguments are present otherwise treat msg as simple string
                msg = string.Format(msg, arg);

            lock (syncRoot)
            {
                try
                {
                    // Critical, Error, Verbose and Warning are written with their ID; Information
                    // goes through TraceInformation, which takes no ID; other event types write
                    // nothing. Each written event is flushed at once.
                    switch (type)
                    {
                        case TraceEventType.Critical:
                            ts.TraceEvent(type, ID, msg);
                            ts.Flush();
                            break;
                        case TraceEventType.Error:
                            ts.TraceEvent(type, ID, msg);
                            ts.Flush();
                            break;
                        case TraceEventType.Information:
                            ts.TraceInformation(msg);
                            ts.Flush();
                            break;
                        case TraceEventType.Start:
                            break;
                        case TraceEventType.Stop:
                            break;
                        case TraceEventType.Suspend:
                            break;
                        case TraceEventType.Transfer:
                            break;
                        case TraceEventType.Verbose:
                            ts.TraceEvent(type, ID, msg);
                            ts.Flush();
                            break;
                        case TraceEventType.Warning:
                            ts.TraceEvent(type, ID, msg);
                            ts.Flush();
                            break;
                        default:
                            break;
                    }
                }
                catch
                {
                    //we needn't log trace messages, but shouldn't swallow exceptions to indicate issue to deployment
                    if (ts != null)
                    {
                        // Any exception from tracing or flushing lands here and is reported as a
                        // configuration error while a trace source exists.
                        string strMessage = StringTable.Get(15425);
                        throw new ConfigurationErrorsException(strMessage);
                    }
                    else{
                        // Without a trace source the failure is reported as an HTTP 500 exception
                        // instead.
                        string strMessage = StringTable.Get(15482);
                        throw new HttpException((int)System.Net.HttpStatusCode.InternalServerError, strMessage);
                    }
                }
            }
        }
        internal void Error(int ID, string msg, params object[] arg)
        {
            WriteEvent(TraceEventType.Error, ID, msg, arg);
        }
        internal void Critical(int ID, string msg, params object[] arg)
        {
            WriteEvent(TraceEventType.Critical, ID, msg, arg);
        }
        internal void Warning(int ID, string msg, params object[] arg)
        {
            WriteEvent(TraceEventType.Warning, ID, msg, arg);
        }
        /// <summary>
        /// Info and Verbose always log with event ID 0.
        /// </summary>
        internal void Info(string msg, params object[] arg)
        {
            WriteEvent(TraceEventType.Information, 0, msg, arg);
        }
        internal void Verbose(string msg, params object[] arg)
        {
            WriteEvent(TraceEventType.Verbose, 0, msg, arg);
        }

        internal void Start(int ID, string msg, params object[] arg)
        {
        }
        internal void Stop(int ID, string msg, params object[] arg)
        {
        }
        internal void Suspend(int ID, string msg, params object[] arg)
        {
        }

        internal void TraceDebugInfo(string tracemessage, params object[] arg)
        {
        }
        internal void TraceErrorInfo(string tracemessage, params object[] arg)
        {
        }

        /// <summary>
        /// Returns true when the configured switch level contains every flag of the given level, i.e.
        /// the switch admits it.
        /// </summary>
        internal bool ShouldTrace(SourceLevels level)
        {
            //check if the configuration source level would trace debug information
            if ((ts.Switch.Level & level) == level)
                return true;

            // Reached when any requested bit is missing; for example a Warning switch holds the
            // Critical, Error and Warning bits, so ShouldTrace(SourceLevels.Error) is true and
            // ShouldTrace(SourceLevels.Information) is false.
            return false;
        }
    }
}

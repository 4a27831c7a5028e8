/*
 * Writes diagnostic messages through one shared TraceSource, named by table entry 87, behind a
 * lazily created singleton. Instance builds the object once under a lock, and the constructor is
 * what assigns the static source. The level helpers all go through Trace, which formats the
 * message, writes it under the same lock and flushes it. IsEnabled checks a level against the
 * source's switch.
 */
using A;
using System;
using System.Web;
using System.Diagnostics;
using System.Configuration;

namespace A
{
    internal class TraceLogger
    {
        private static TraceSource traceSource;
        private static TraceLogger instance;

        private TraceLogger()
        {
            traceSource = new TraceSource(StringTable.Get(87));
        }

        private static object syncRoot = new object();

        internal static TraceLogger Instance
        {
            get
            {
                // The outer test skips the lock once the instance exists. The inner test stops two
                // threads that both saw null from each building an instance.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new TraceLogger();
                        }
                    }
                }

                return instance;
            }
        }

        internal void Trace(TraceEventType eventType, int id, string format, params object[] args)
        {
            // The message is formatted only when arguments are passed, so text with braces and no
            // arguments is written literally. Formatting happens outside the try, so a
            // FormatException reaches the caller unwrapped.
            if (args.Length > 0)
            {
                format = string.Format(format, args);
            }

            // Sharing syncRoot with Instance serializes writes from all threads to the single
            // source.
            lock (TraceLogger.syncRoot)
            {
                try
                {
                    // Only these five event types are written; any other value, such as Start or
                    // Stop, matches no case and logs nothing. Each write is flushed immediately so
                    // the entry reaches the listeners at once.
                    switch (eventType)
                    {
                        case TraceEventType.Critical:
                            {
                                TraceLogger.traceSource.TraceEvent(eventType, id, format);
                                TraceLogger.traceSource.Flush();
                                break;
                            }
                        case TraceEventType.Error:
                            {
                                TraceLogger.traceSource.TraceEvent(eventType, id, format);
                                TraceLogger.traceSource.Flush();
                                break;
                            }
                        case TraceEventType.Information:
                            {
                                // TraceInformation takes no id, so the caller's id is dropped.
                                TraceLogger.traceSource.TraceInformation(format);
                                TraceLogger.traceSource.Flush();
                                break;
                            }
                        case TraceEventType.Warning:
                            {
                                TraceLogger.traceSource.TraceEvent(eventType, id, format);
                                TraceLogger.traceSource.Flush();
                                break;
                            }
                        case TraceEventType.Verbose:
                            {
                                // Verbose messages also go through TraceInformation, so they are
                                // recorded as Information rather than Verbose.
                                TraceLogger.traceSource.TraceInformation(format);
                                TraceLogger.traceSource.Flush();
                                break;
                            }

                    }
                }
                catch
                {
                    // Any failure while writing or flushing is replaced by one of two exceptions,
                    // chosen by whether the source exists. A present source gives a configuration
                    // error with entry 1; a missing source gives an HTTP 500 with entry 58. The
                    // original exception is not kept.
                    if (TraceLogger.traceSource != null)
                        throw new ConfigurationErrorsException(StringTable.Get(1));
                    else
                        throw new HttpException(500, StringTable.Get(58));
                }
            }
        }

        internal void Error(int id, string format, params object[] args)
        {
            Trace(TraceEventType.Error, id, format, args);
        }

        internal void Critical(int id, string format, params object[] args)
        {
            Trace(TraceEventType.Critical, id, format, args);
        }

        internal void Warning(int id, string format, params object[] args)
        {
            Trace(TraceEventType.Warning, id, format, args);
        }

        internal void Information(string format, params object[] args)
        {
            Trace(TraceEventType.Information, 0, format, args);
        }

        internal void Verbose(string format, params object[] args)
        {
            Trace(TraceEventType.Verbose, 0, format, args);
        }

        internal void DebugError(int id, string format, params object[] args)
        {
        }

        internal void DebugCritical(int id, string format, params object[] args)
        {
        }

        internal void DebugWarning(int id, string format, params object[] args)
        {
        }

        internal void DebugInformation(string format, params object[] args)
        {
        }

        internal void DebugVerbose(string format, params object[] args)
        {
        }

        internal bool IsEnabled(SourceLevels level)
        {
            // The level counts as enabled when the switch value holds all its flags, e.g. switch
            // Warning (7) enables Error (3) but not Information (15), and All enables every level.
            if ((TraceLogger.traceSource.Switch.Level & level) != level)
            {
                return false;
            }

            return true;
        }
    }
}

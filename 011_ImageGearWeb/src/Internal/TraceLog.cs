/*
 * Wraps one process-wide TraceSource behind a lazily created singleton; callers go through
 * Instance and call a level method such as Error or Information, which funnel into Log. One lock
 * object guards both creation and every write, so trace output from many threads is serialized and
 * flushed after each event.
 */
using System;
using System.Web;
using System.Diagnostics;
using System.Configuration;
namespace ImageGear.Web.Internal
{
	internal class TraceLog
	{
		static private TraceSource ts;
		static private TraceLog trace = null;
		private TraceLog()
		{
			ts = new TraceSource(StringTranslate.Decode(15736));
		}

		static private object SyncLock = new object();
		static internal TraceLog Instance
		{
			get
			{
				// Checked again inside the lock so two threads racing here still create only one
				// instance, and with it only one TraceSource.
				if (null == trace)
				{
					lock (SyncLock)
					{
						if (null == trace)
						{
							trace = new TraceLog();
						}
					}
				}
				return trace;
			}
		}
		internal void Log(TraceEventType type, int id, string format, params object[] args)
		{
			// The text is formatted only when arguments are passed, so a message containing braces
			// but no arguments is written as is.
			if (args.Length != 0)
			{
				format = String.Format(format, args);
			}
			lock (SyncLock)
			{
				try
				{
					switch (type)
					{
						case TraceEventType.Critical:
							ts.TraceEvent(type, id, format);
							ts.Flush();
							break;
						case TraceEventType.Error:
							ts.TraceEvent(type, id, format);
							ts.Flush();
							break;
						// Information and Verbose go through TraceInformation, which logs at
						// Information level and drops the id.
						case TraceEventType.Information:
							ts.TraceInformation(format);
							ts.Flush();
							break;
						case TraceEventType.Warning:
							ts.TraceEvent(type, id, format);
							ts.Flush();
							break;
						case TraceEventType.Verbose:
							ts.TraceInformation(format);
							ts.Flush();
							break;
					}
					return;
				}
				catch
				{
					// Any failure while tracing surfaces as a ConfigurationErrorsException when
					// the source exists, otherwise as an HTTP 500 error.
					if (ts != null)
						throw new ConfigurationErrorsException(StringTranslate.Decode(15650));
					else
						throw new HttpException(500, StringTranslate.Decode(15707));
				}
			}
		}
		internal void Error(int id, string format, params object[] args)
		{
			Log(TraceEventType.Error, id, format, args);
		}

		internal void Critical(int id, string format, params object[] args)
		{
			Log(TraceEventType.Critical, id, format, args);
		}

		internal void Warning(int id, string format, params object[] args)
		{
			Log(TraceEventType.Warning, id, format, args);
		}

		internal void Information(string format, params object[] args)
		{
			Log(TraceEventType.Information, 0, format, args);
		}

		internal void Verbose(string format, params object[] args)
		{
			Log(TraceEventType.Verbose, 0, format, args);
		}
		internal void Unknown(int id, string format, params object[] args)
		{
		}
		internal void TC(int id, string format, params object[] args)
		{
		}
		internal void Debug(int id, string format, params object[] args)
		{
		}
		internal void DebugVerbose(string format, params object[] args)
		{
		}
		internal void DebugInformation(string format, params object[] args)
		{
		}
		internal bool InformationEnabled(SourceLevels level)
		{
			// SourceLevels.All is -1, so it fails the >= test and needs its own check; with
			// Warning (7) as the switch level, asking for Error (3) returns true.
			if (ts.Switch.Level == SourceLevels.All || ts.Switch.Level >= level)
				return true;
			else
				return false;
		}
	}
}

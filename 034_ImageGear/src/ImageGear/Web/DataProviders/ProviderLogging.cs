namespace ImageGear.Web.DataProviders
{
    using System.Diagnostics;

    // The data providers log under several names (DataProviderTrace, Logger, IGSecurityTrace, LogMessage); every
    // one writes to the assembly's TraceLogger. Message keys name resource strings whose data is not in the
    // repository: a key is written as a token made of its name.

    /// <summary>The providers' trace: Write logs an error with an id, TraceEvent an event (information unless a
    /// type is given).</summary>
    internal sealed class DataProviderTrace
    {
        internal static readonly DataProviderTrace Default = new DataProviderTrace();

        private DataProviderTrace()
        {
        }

        internal void Write(int id, string message, params object[] args)
        {
            TraceLogger.Instance.Error(id, message, args);
        }

        internal void TraceEvent(TraceEventType eventType, string message)
        {
            TraceLogger.Instance.Write(eventType, 0, message);
        }

        /// <summary>An information event.</summary>
        internal void TraceEvent(string message)
        {
            TraceLogger.Instance.Information(message);
        }

        internal bool ShouldTrace(SourceLevels level)
        {
            return TraceLogger.Instance.IsEnabled(level);
        }
    }

    /// <summary>Kinds of provider log entries.</summary>
    internal enum KnownEvents
    {
        Information,
        Warning,
        Error,
        FailureAudit,
        ConfigurationWarning,
        ConfigurationError,
    }

    /// <summary>The providers' message log: entries by kind, or by message key (Error, Warn, Fatal).</summary>
    internal sealed class Logger
    {
        internal static readonly Logger Instance = new Logger();

        /// <summary>The provider messages, by key.</summary>
        internal static class Messages
        {
            internal static string GetString(string key)
            {
                return "Logger." + key;
            }
        }

        private Logger()
        {
        }

        internal void Log(KnownEvents kind, string message)
        {
            switch (kind)
            {
                case KnownEvents.Information:
                    TraceLogger.Instance.Information(message);
                    break;
                case KnownEvents.Warning:
                case KnownEvents.ConfigurationWarning:
                case KnownEvents.FailureAudit:
                    TraceLogger.Instance.Warning(0, message);
                    break;
                default:
                    TraceLogger.Instance.Error(0, message);
                    break;
            }
        }

        internal static void Error(string key, params object[] args)
        {
            TraceLogger.Instance.Error(0, Messages.GetString(key), args);
        }

        internal static void Warn(string key, params object[] args)
        {
            TraceLogger.Instance.Warning(0, Messages.GetString(key), args);
        }

        internal static void Fatal(string key, params object[] args)
        {
            TraceLogger.Instance.Critical(0, Messages.GetString(key), args);
        }
    }

    /// <summary>Message keys of the markup file art connection (tokens of their names).</summary>
    internal static class LogEntryMessages
    {
        internal const string MarkupFileArtDataConnection_List_List_Exception = "LogEntryMessages.MarkupFileArtDataConnection_List_List_Exception";
        internal const string MarkupFileArtDataConnection_Write_UpdateMarkupIndex_Exception = "LogEntryMessages.MarkupFileArtDataConnection_Write_UpdateMarkupIndex_Exception";
    }

    /// <summary>The trace of the markup SQL connection.</summary>
    internal sealed class IGSecurityTrace
    {
        internal enum Level
        {
            Information,
            Warning,
            Error,
        }

        internal static readonly IGSecurityTrace Default = new IGSecurityTrace();

        private IGSecurityTrace()
        {
        }

        internal void WriteLine(Level level, string message)
        {
            TraceLogger.Instance.Write(level == Level.Error ? TraceEventType.Error : level == Level.Warning ? TraceEventType.Warning : TraceEventType.Information, 0, message);
        }
    }

    /// <summary>Levels of the markup SQL provider's configuration messages (<see cref="MarkupImageDataProvider.LogMessage"/>).</summary>
    internal static class Info
    {
        internal enum eLevel
        {
            Information,
            Warning,
            ErrorConfigurationMissing,
            ErrorConfigurationIncorrect,
            ErrorConfigurationPropertyInvalid,
        }
    }
}

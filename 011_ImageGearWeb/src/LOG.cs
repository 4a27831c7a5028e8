namespace ImageGear.Web
{
    using System.Diagnostics;

    /// <summary>
    /// The renderer's logger under the names AccImageComponent calls it by (iLOG, LogEnabled, LogError,
    /// LogInformation, LogVerbose): every call goes to <see cref="ImGearTraceSource"/>.
    /// </summary>
    internal sealed class LOG
    {
        internal static readonly LOG iLOG = new LOG();

        private LOG()
        {
        }

        internal bool LogEnabled(SourceLevels level)
        {
            return ImGearTraceSource._.ShouldTrace(level);
        }

        internal void LogError(int id, string message, params object[] args)
        {
            ImGearTraceSource._.Error(id, message, args);
        }

        internal void LogInformation(string message, params object[] args)
        {
            ImGearTraceSource._.Info(message, args);
        }

        internal void LogVerbose(string message, params object[] args)
        {
            ImGearTraceSource._.Verbose(message, args);
        }
    }

    /// <summary>
    /// The trace PegasusComponent writes its errors to: <see cref="Internal.TraceLog"/>.
    /// </summary>
    internal static class DebugTrace
    {
        internal static void ErrorFormat(int id, string message, params object[] args)
        {
            Internal.TraceLog.Instance.Error(id, message, args);
        }
    }
}

namespace A
{
    using System.Diagnostics;
    using ImageGear.Web;

    /// <summary>
    /// The trace logger under the short names the A classes call it by: <see cref="D"/> is the logger, F writes
    /// an error, I information, J a verbose message, P tells whether a level is traced. Every call goes to
    /// <see cref="TraceLogger"/>.
    /// </summary>
    internal sealed class KFE
    {
        internal static readonly KFE D = new KFE();

        private KFE()
        {
        }

        internal void F(int id, string message, params object[] args)
        {
            TraceLogger.Instance.Error(id, message, args);
        }

        internal void I(string message, params object[] args)
        {
            TraceLogger.Instance.Information(message, args);
        }

        internal void J(string message, params object[] args)
        {
            TraceLogger.Instance.Verbose(message, args);
        }

        internal bool P(SourceLevels level)
        {
            return TraceLogger.Instance.IsEnabled(level);
        }
    }
}

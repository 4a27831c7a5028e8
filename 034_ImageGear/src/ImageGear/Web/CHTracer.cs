namespace ImageGear.Web
{
    /// <summary>
    /// The service's trace: <see cref="Default"/> is the assembly's <see cref="TraceLogger"/>.
    /// </summary>
    internal static class CHTracer
    {
        internal static TraceLogger Default
        {
            get { return TraceLogger.Instance; }
        }
    }
}

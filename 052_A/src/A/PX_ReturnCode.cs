namespace A
{
    /// <summary>
    /// Status codes of the native office worker's calls (LNC); the worker (stubs/OfficeWorker) answers a
    /// negative status on any error.
    /// </summary>
    internal enum PX_ReturnCode
    {
        PI_PDF_WritingError = -1,
    }
}

namespace ImageGear.Formats.PDF.Signatures
{
    /// <summary>
    /// Kinds of signature handler the engine reports; the PKCS#7 handler is the one kind there is.
    /// </summary>
    internal enum PdfDllEc
    {
        HandlerType_PKCS7 = 0,
    }
}

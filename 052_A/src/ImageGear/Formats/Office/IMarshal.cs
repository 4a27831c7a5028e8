using ImageGear.Formats.PDF;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// Hands out an independent copy of the PDF document an office page is rendered from.
    /// </summary>
    internal interface IMarshal
    {
        ImGearPDFDocument PdfBook { get; }
    }
}

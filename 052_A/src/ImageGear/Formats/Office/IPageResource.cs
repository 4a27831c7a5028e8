using ImageGear.Formats.PDF;

namespace ImageGear.Formats.Office
{
    /// <summary>
    /// A page that is drawn from a PDF page it holds (a worksheet page's rendering).
    /// </summary>
    internal interface IPageResource
    {
        ImGearPDFPage PageResource { get; }
    }
}

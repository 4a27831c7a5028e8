using ImageGear.Core;
using ImageGear.Formats.PDF;

namespace ImageGear.Comparison
{
    /// <summary>
    ///  Comparison result
    /// </summary>
    public interface IComparisonResult
    {
        /// <summary>
        /// Gets the total number of changes
        /// </summary>
        int TotalChangeCount { get; }

        /// <summary>
        /// Generates the PDF document
        /// </summary>
        /// <param name="outputOptions">The output options</param>
        /// <returns>PDF Document</returns>
        ImGearPDFDocument GeneratePDFDocument(OutputOptions outputOptions);
    }
}

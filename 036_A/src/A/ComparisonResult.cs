using System;
using System.Collections.Generic;

using ImageGear.Core;
using ImageGear.Comparison;
using ImageGear.Formats.PDF;

namespace A
{
    /// <summary>
    /// Holds the element lists and change lists from one comparison and renders them as a result
    /// PDF. OldText and NewText are the original and new text lists. OldImages and NewImages are
    /// the original and new image lists. Boxes holds the page rectangles.
    /// </summary>
    internal class ComparisonResult : IComparisonResult
    {
        #region Results Collection
        #region Text Compare
        internal IList<ComparisonItem> OldText = null;
        internal IList<ComparisonItem> NewText = null;
        #endregion

        #region Image Compare
        internal IList<ComparisonItem> OldImages = null;
        internal IList<ComparisonItem> NewImages = null;
        #endregion

        internal List<ImGearRectangle> Boxes;
        #endregion
        #region Changes collection
        private IList<ChangeList> E;
        /// <summary>
        /// Returns a change string list.
        /// </summary>
        internal IList<ChangeList> TextChangeList
        {
            get { return E; }
            set 
            { 
                E = value; 
            }
        }
        private IList<ChangeList> F;
        /// <summary>
        /// Returns a change string list.
        /// </summary>
        internal IList<ChangeList> ImageChangeList
        {
            get { return F; }
            set { F = value; }
        }

        /// <summary>
        /// This function obtains the number of changes between two documents after the comparison has been made.
        /// </summary>
        ///
        /// <returns>
        /// The total number of differences found during the comparison.
        /// </returns>
        public Int32 TotalChangeCount
        {
            get
            {
                // Both change lists must be assigned before this is read, because null lists throw
                // here.
                return TextChangeList.Count + ImageChangeList.Count;
            }

        }
        #endregion

        public ComparisonResult()
        {
        }

        #region Public Interface
        #region Output PDF Document Generation
        /* Output Interface Methods (IComparisonResult) */
        /// <summary>
        /// This method creates a PDF document to display the comparison between two source
        /// documents.
        /// </summary>
        /// 
        /// <returns>
        /// Reference to the newly-created PDF document.
        /// </returns>
        public ImGearPDFDocument H()
        {
            return GeneratePDFDocument(null);
        }

        /// <summary>
        /// 	This method creates a PDF document to display the comparison between two source
        /// 	documents.
        /// </summary>
        /// <param name="outputOptions">
        /// An object containing the colors used to mark the changes.  If null, the default
        /// colors are used.
        /// </param>
        /// <returns>
        /// Reference to the newly-created PDF document.
        /// </returns>
        public ImGearPDFDocument GeneratePDFDocument(OutputOptions outputOptions)
        {
            ImGearPDFDocument pdfResult = new ImGearPDFDocument();

            // This is a fallback page of 612 by 792 units, used only when neither pass produced
            // any page.
            ImGearPDFFixedRect pageRectangle = new ImGearPDFFixedRect(0,
                        ImGearPDF.IntToFixed(792),
                        ImGearPDF.IntToFixed(612),
                        0);

            // Text is drawn first and images second. Both passes add pages through the same
            // page-growing helper, so the page count ends up at the highest page that either pass
            // used.
            ResultDocumentWriter.A(pdfResult, Boxes, TextChangeList, OldText, NewText, outputOptions);
            ResultDocumentWriter.G(pdfResult, Boxes, ImageChangeList, OldImages, NewImages, outputOptions);
            // A comparison with no elements still returns a document with one blank page, not an
            // empty one.
            if (((ImGearDocument)pdfResult).Pages.Count == 0)
            {
                ImGearPDFPage newPdfPage = pdfResult.CreateNewPage(-1, pageRectangle);
            }
            return pdfResult;
        }
        #endregion
        #endregion Public Interface
    }
}

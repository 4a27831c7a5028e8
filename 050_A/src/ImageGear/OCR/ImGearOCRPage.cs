/*
 * Declares one OCR page: access to its image, zone location over the whole page or a rectangle,
 * recognition, and the results as letters, text, detected languages and zones. Both public PDF
 * methods route to the protected CreatePDFPage override. CreatePDFPage passes a null page, and
 * PopulatePDFPage passes the caller's existing page.
 */
namespace ImageGear.OCR
{
    using ImageGear.Core;
    using ImageGear.Formats.PDF;
    using System;

    public abstract class ImGearOCRPage : IDisposable
    {
        protected ImGearOCRPage()
        {
        }

        protected abstract void CreatePDFPage(ImGearPDFDocument outputDocument, ImGearPDFPage pdfPage, ImGearOCRPDFOutputOptions options);
        public void CreatePDFPage(ImGearPDFDocument outputDocument, ImGearOCRPDFOutputOptions options)
        {
            // The only difference from PopulatePDFPage is that no page object reaches the
            // override.
            this.CreatePDFPage(outputDocument, null, options);
        }

        public abstract void Dispose();
        public abstract ImGearOCRLetter[] GetLetters();
        public abstract void LocateZones();
        public abstract void LocateZones(ImGearRectangle rect);
        public void PopulatePDFPage(ImGearPDFDocument outputDocument, ImGearPDFPage pdfPage, ImGearOCRPDFOutputOptions options)
        {
            this.CreatePDFPage(outputDocument, pdfPage, options);
        }

        public abstract void Recognize();

        public abstract ImGearOCRImage Image { get; }

        public abstract ImGearOCRLanguage[] DetectedLanguages { get; }

        public abstract ImGearOCR Parent { get; }

        public abstract string Text { get; }

        public abstract ImGearOCRZoneCollection Zones { get; }

        public abstract string ZoneSeparator { get; set; }
    }
}

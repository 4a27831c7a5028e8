/*
 * Contract for writing OCR output onto a PDF page. The write-only properties set page size,
 * resolution, text and font options. The methods then prepare the page, add an image and text, set
 * font overrides, and finish the page.
 */
using System;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.OCR;

namespace A
{
    internal interface IOcrPdfPageWriter
    {
        Boolean UnicodeText { set; }
        Int32 PageHeight { set; }
        Int32 PageWidth { set; }
        Int32 ResolutionY { set; }
        Int32 ResolutionX { set; }
        Boolean OptimizeForPDFA { set; }
        ImGearPDEFontCreateFlags FontCreateFlags { set; }
        void U();
        void V(String text, ImGearRectangle bounds, ImGearOCRFontFlags fontFlags, Boolean visibleText);
        void W(ImGearRasterPage image, ImGearCompressions compression, Boolean insertFirst);
        void X();
        void Y(ImGearPDEFont font);
        void Z(ImGearPDEFont font);
    }
}

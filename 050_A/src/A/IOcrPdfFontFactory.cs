/*
 * Contract that builds a PDF font for given OCR font flags.
 */
using ImageGear.Formats.PDF;
using ImageGear.OCR;

namespace A
{
    internal interface IOcrPdfFontFactory
    {
        ImGearPDEFont C(ImGearOCRFontFlags flags);
    }
}

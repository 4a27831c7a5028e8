/*
 * Contracts for obtaining an ImageGear PDF page and for checking a path for text and reading
 * primary and alternate text.
 */
using ImageGear.Formats.PDF;

namespace Core
{
    internal interface IPageProvider
    {
        ImGearPDFPage GetPage();
    }

    internal interface ITextSource
    {
        bool HasText(
            string path);

        string GetText();

        string GetAlternateText();
    }
}

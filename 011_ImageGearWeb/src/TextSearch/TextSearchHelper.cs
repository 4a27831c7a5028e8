using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Core;

namespace ImageGear.Web.TextSearch
{
  /// <summary>
  /// Extracts page text from PDFs together with one rectangle per text character, so a search match
  /// at string index i can be located at rectangle i.
  /// </summary>
  internal static class TextSearchHelper
  {
    /// <summary>
    /// Invariant: every character appended to builderText gets exactly one rectangle appended to
    /// arrayRectangles.
    /// </summary>
    static private void __IterateTextElements(ImGearPDEContent elementCollection, double croppedPageHeight, ref StringBuilder builderText, ref List<Rectcle> arrayRectangles)
    {
      for (int i = 0; i < elementCollection.ElementCount; ++i)
      {
        ImGearPDEElement aElement = elementCollection.GetElement(i);

        // Recursively search containers
        if (aElement is ImGearPDEContainer)
        {
          __IterateTextElements((elementCollection.GetElement(i) as ImGearPDEContainer).GetContent(), croppedPageHeight, ref builderText, ref arrayRectangles);
        }
        else if (aElement is ImGearPDEText)
        {
          ImGearPDEText aTextElement = aElement as ImGearPDEText;
          StringBuilder builderDebug = new StringBuilder();

          for (int idxMeaningfulText = 0; idxMeaningfulText < aTextElement.CharCount; ++idxMeaningfulText)
            builderDebug.Append(aTextElement.GetText(ImGearPDETextFlags.IMG_PDE_TEXT_CLEAN, idxMeaningfulText));

          // Elements whose clean text is empty are skipped whole, so they add neither text nor
          // rectangles.
          if (builderDebug.Length > 0)
          {
            for (int idxChar = 0; idxChar < aTextElement.CharCount; ++idxChar)
            {
              string textLiteral = aTextElement.GetText(ImGearPDETextFlags.IMG_PDE_TEXT_CLEAN, idxChar);

              builderText.Append(textLiteral);
              // One glyph can yield several characters. Its box is split into equal tiles so the
              // text and the rectangles keep the same count. For example, "fi" in a box 10 wide
              // gives two rectangles 5 wide.
              arrayRectangles.AddRange(new Rectcle(croppedPageHeight, aTextElement.GetBBox(ImGearPDETextFlags.IMG_PDE_TEXT_CLEAN, idxChar)).SplitRectcleByTiledLength(textLiteral.Length));
            }

            // Add a newline after each text element
            builderText.Append('\n');
            // The newline gets a zero-width copy of the last rectangle, which keeps the two lists
            // aligned. Reaching this line means at least one character was added.
            arrayRectangles.Add(arrayRectangles.Last().Clone().SetWidth(0));
          }
        }
      }
    }

    static private ImageGear.Web.TextSearch.TextPageBase __RetrievePageInformation(ImGearPDFDocument pdfDoc, int pageNumber)
    {
      TextPageBase searchPage;
      // A page index outside the document yields an error page rather than an exception.
      if (pageNumber >= 0 && pageNumber < pdfDoc.Pages.Count)
      {
        ImGearPDFPage page = pdfDoc.Pages[pageNumber] as ImGearPDFPage;
        // The crop height can be negative depending on the corner order, so its absolute value is
        // used for the Y flip.
        int croppedPageHeight = Math.Abs(page.CropRectangle.Height);
        StringBuilder builderPageText = new StringBuilder();
        List<Rectcle> builderTextSearchRectangles = new List<Rectcle>();

        // Iterate page elements gathering text
        TextSearchHelper.__IterateTextElements(page.GetContent(), croppedPageHeight, ref builderPageText, ref builderTextSearchRectangles);

        // Translate ImGearPDF to Json friendly data content
        searchPage = new TextPage()
        {
          PageNumber = pageNumber,
          Width = page.CropRectangle.Width,
          Height = croppedPageHeight,
          Text = builderPageText.ToString(),
          Rectangles = Rectcle.TranslateListForOutput(builderTextSearchRectangles)
        };
      }
      else
        searchPage = new TextSearch.TextErrorPage(pageNumber);

      return searchPage;
    }

    static private ImageGear.Web.TextSearch.TextDocument __RetrieveDocumentInformation(Stream loadedStream, ImGearFormats format, int pageStart, int pageEnd)
    {
      TextDocument searchDocumentJson = new TextDocument();

      // If it's not a PDF then fill the pages appropriately with a pageError
      if (format != ImGearFormats.PDF)
        searchDocumentJson.Pages.AddRange(Enumerable.Range(pageStart, pageEnd - pageStart + 1).Select(i => new TextSearch.TextErrorPage(i)).ToList());
      else
      {
        // Only PDFs supported here
        ImGearLicense.L();

        using (ImGearDocument pdfDoc = ImGearFileFormats.LoadDocument(loadedStream, 0, -1, new ImGearLoadOptions() { Format = format }))
        {
          // -1 means "from the first page" or "to the last page". Resolving it needs the loaded
          // page count.
          pageStart = pageStart != -1 ? pageStart : 0;
          pageEnd = pageEnd != -1 ? pageEnd : (pdfDoc.Pages.Count - 1);

          // Only PDFs supported here
          if (format == ImGearFormats.PDF)
          {
            searchDocumentJson.Pages.AddRange(
                Enumerable.Range(pageStart, ((pageEnd - pageStart) + 1)).Select(i => TextSearchHelper.__RetrievePageInformation(pdfDoc as ImGearPDFDocument, i)).ToList()
              );
          }
          else
          {
            searchDocumentJson.Pages.AddRange(Enumerable.Range(pageStart, pageEnd - pageStart + 1).Select(i => new TextSearch.TextErrorPage(i)).ToList());
          }
        }
      }

      return searchDocumentJson;
    }

    /// <summary>
    /// Return a TextSearch.TextDocument that encapsulates the text of a document and its coordinates
    /// </summary>
    /// <param name="filePath">String path to physical file</param>
    /// <param name="pageStart">Zero-based index of the page that is the starting point</param>
    /// <param name="pageEnd">Zero-based index of the last page to return</param>
    /// <returns></returns>
    static public TextDocument RetrieveDocumentInformation(String filePath, int pageStart = -1, int pageEnd = -1)
    {
      TextDocument searchDocument = null;
      using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
        searchDocument = TextSearchHelper.RetrieveDocumentInformation(fileStream, pageStart, pageEnd);

      return searchDocument;
    }

    /// <summary>
    /// The stream must be seekable, because format detection and loading both start from position
    /// 0. A stream passed in by the caller is not closed here.
    /// </summary>
    static public TextDocument RetrieveDocumentInformation(Stream activeStream, int pageStart = -1, int pageEnd = -1)
    {
      // Avoid expression closing the stream
      Stream loadedStream = activeStream;
      loadedStream.Seek(0, System.IO.SeekOrigin.Begin);

      // Detect the format
      ImGearFormats format = default(ImGearFormats);
      // If detection throws, the default enum value is used. Unless that value is PDF, the pages
      // come back as error pages.
      try { format = ImGearFileFormats.Detect(loadedStream).FormatId; }
      catch (Exception) { /* Keep the default format if detection fails */ }

      TextDocument searchDocument = TextSearchHelper.__RetrieveDocumentInformation(loadedStream, format, pageStart, pageEnd);

      // Be responsible -- clean up if we were the ones who opened the stream
      if (!loadedStream.Equals(activeStream))
        loadedStream.Close();

      return searchDocument;
    }
  }
}

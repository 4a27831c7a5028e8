using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ImageGear.Core;
using ImageGear.Formats;
using ImageGear.Formats.PDF;
using ImageGear.Web.TextSearch;


namespace ImageGear.Web.TextSearch
{
    /// <summary>
    /// Class to load a pdf document and contruct CHariInfo structure to be returned to client UI. This information
    /// will be used at client-side to highlight search text results.
    /// </summary>
    internal static class TextFieldPresentation
    {
        /// <summary>
        /// Recursive method to collect details for each of the text and container elements in the page content.
        /// </summary>
        /// <param name="content">PDF document page content.</param>
        /// <param name="pageHeight">Height of the page to flip the page vertically for web coordinates calculation</param>
        /// <param name="textBuffer">String builder to store all the page text.</param>
        /// <param name="chars">List of structures to store position of the document text.</param>
        static void GetDocumentTextFieldPresentation(ImGearPDEContent content, double pageHeight, ref System.Text.StringBuilder textBuffer, ref List<Rectcle> chars)
        {
            // Walks the page content depth first, so text inside containers is appended in the
            // same order as it appears in the element tree.
            for (int i = 0; i < content.ElementCount; i++)
            {
                ImGearPDEElement element = content.GetElement(i);

                if (element is ImGearPDEContainer)
                {
                    GetDocumentTextFieldPresentation((element as ImGearPDEContainer).GetContent(), pageHeight, ref textBuffer, ref chars);
                }
                else if (element is ImGearPDEText)
                {
                    ImGearPDEText text = element as ImGearPDEText;
                    System.Text.StringBuilder textField = new System.Text.StringBuilder();

                    for (int j = 0; j < text.CharCount; j++)
                    {
                        textField.Append(text.GetText(ImGearPDETextFlags.CHAR, j));
                    }

                    // Text elements with no characters add nothing, not even the trailing newline,
                    // so empty runs do not create blank lines.
                    if (textField.Length > 0)
                    {
                        System.Text.StringBuilder pageContent;
                        for(int j=0; j<text.CharCount; j++)
                        { 
                            string charText = text.GetText(ImGearPDETextFlags.CHAR, j);
                            pageContent = textBuffer.Append(charText);//store full page text
                            // One Rectcle entry per character of charText keeps chars aligned
                            // index for index with textBuffer, which the client relies on to map a
                            // match back to rectangles.
                            chars.AddRange(new Rectcle(pageHeight, text.GetBBox(ImGearPDETextFlags.CHAR, j)).SplitRectcleByTiledLength(charText.Length)); //store char rectangle details and flip it vertically for browser standard too.                            
                        }
                        pageContent = textBuffer.Append('\n');//add new line character as extracted text from pdf page doesn't have new line and without that we can not highlight full text for a query passed.
                        // The added newline also needs a matching entry to keep that alignment; it
                        // copies the last char's box with zero width so a highlight never extends
                        // past the line.
                        chars.Add(chars.Last().Clone().SetWidth(0d)); // make one empty char as highligh result text shouldn't span to this new line char.
                    }
                }
            }
        }
        
        /// <summary>
        /// Method to create a text page object containg the pdf page results.
        /// </summary>
        /// <param name="document">PDF document.</param>
        /// <param name="pageIndex">Page number as per 0 based index.</param>
        /// <returns></returns>
        private static TextPageBase GetPageTextFieldPresentation(ImGearPDFDocument document, int pageIndex)
        {
            // An out-of-range page index yields an error page instead of throwing, so one bad
            // index does not fail the whole request.
            return (pageIndex >= 0 && pageIndex < document.Pages.Count)
                ? GetPageTextFieldPresentation(document.Pages[pageIndex] as ImGearPDFPage, pageIndex)
                : (TextPageBase)new TextErrorPage(pageIndex);
        }
        private static TextPageBase GetPageTextFieldPresentation(ImGearPDFPage page, int pageIndex)
        {
            // The crop rectangle height may be negative; its absolute value is the distance used
            // to flip PDF y coordinates, which grow upward, into browser ones, which grow
            // downward.
            int pageHeight = System.Math.Abs(page.CropRectangle.Height);//make height always non -ve for flipping it.
            System.Text.StringBuilder contetnt = new System.Text.StringBuilder();
            List<Rectcle> chars = new List<Rectcle>();
            GetDocumentTextFieldPresentation(page.GetContent(), pageHeight, ref contetnt, ref chars);
            return new TextPage
            {
                PageNumber = pageIndex,
                Width = page.CropRectangle.Width,
                Height = pageHeight,
                Text = contetnt.ToString(),
                Rectangles = Rectcle.TranslateListForOutput(chars)
            };
        }
        /// <summary>
        /// Method to create a text page object containg the pdf page results.
        /// </summary>
        /// <param name="file">Stream object.</param>
        /// <param name="format">PDF format enumeration.</param>
        /// <param name="pageFrom">Start page number</param>
        /// <param name="pageTo">End page number</param>
        /// <returns></returns>
        static TextDocument GetDocTextFieldPresentation(Stream file, ImGearFormats format, int pageFrom, int pageTo)
        {
            //create output object
            var result = new TextDocument();
            if (format == ImGearFormats.PDF) //only pdf format supports text search so far
            {
                ImGearLicense.M();
                using (ImGearDocument doc = ImGearFileFormats.LoadDocument(file, 0, -1, new ImGearLoadOptions { Format = format }))
                {
                    // -1 means an open bound: from the first page, or to the last page of the
                    // loaded document.
                    pageFrom = pageFrom == -1 ? 0 : pageFrom;
                    // E.g. a 10-page document with pageTo -1 gives pageTo 9, so Range(0, 10)
                    // covers pages 0 to 9.
                    pageTo = pageTo == -1 ? doc.Pages.Count - 1 : pageTo;
                    if (format == ImGearFormats.PDF) // only pdf format support text search so far.
                        result.Pages.AddRange(
                            Enumerable.Range(pageFrom, pageTo - pageFrom + 1).Select(
                                (pn) => GetPageTextFieldPresentation((doc as ImGearPDFDocument), pn)));
                    else
                    {//other formats or give response, telling they are not supported at this moment. As it is resource heavy process it is good to give a response rather than keeping connection open for long time.
                        result.Pages.AddRange(
                            Enumerable.Range(pageFrom, pageTo - pageFrom + 1).Select(
                                (pn) => new TextErrorPage(pn)));
                    }
                }
            }
            else
                result.Pages.AddRange(Enumerable.Range(pageFrom, pageTo - pageFrom + 1).Select(pn => new TextErrorPage(pn)));
            return result;
        }

        /// <summary>
        /// Method for the page text for requested fomat only.
        /// </summary>
        /// <param name="file">Stream of the file</param>
        /// <param name="pageFrom">Page number of the document to start the search from.</param>
        /// <param name="pageTo">Page number of the document to search till.</param>
        /// <returns></returns>
        public static TextDocument GetFileTextFieldPresentation(Stream file, int pageFrom = -1, int pageTo = -1)
        {
            Stream stream = file;
            // Rewinds so format detection and loading both read from the start, whatever position
            // the caller left.
            stream.Seek(0, SeekOrigin.Begin);
            //Detect actual file type using the file file content. Extra check for users who wrongly enters pdf file with .doc extension.
            ImGearFormats format = ImGearFormats.UNKNOWN;
            try
            {
                format = ImGearFileFormats.Detect(stream).FormatId;
            } catch (Exception) { }
            TextDocument toReturn = GetDocTextFieldPresentation(stream, format, pageFrom, pageTo);
            if (!stream.Equals(file))
                stream.Close();
            return toReturn;
        }

        /// <summary>
        /// Method for the page text for requested fomat only.
        /// </summary>
        /// <param name="filename">File name of the file(including the path)</param>
        /// <param name="pageFrom">Start page number</param>
        /// <param name="pageTo">End page number</param>
        /// <returns></returns>
        public static TextDocument GetFileTextFieldPresentation(string filename, int pageFrom = -1, int pageTo = -1)
        {
            TextDocument toReturn = null;
            // FileShare.Read lets other readers open the same file while it is being processed.
            using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
                toReturn = GetFileTextFieldPresentation(stream, pageFrom, pageTo);
            return toReturn;
        }

    }                  
}

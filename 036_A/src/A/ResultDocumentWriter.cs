/*
 * Draws the result document from matched items. A walks the text steps, places each text item as a
 * new text element on the page given by its page number, reads back that element's quads, and has
 * a MarkupPlacer highlight inserted and deleted words. G places every image at its bounding box
 * and has the placer draw boxes around inserted and deleted images. AddPage creates missing pages
 * on demand, sized from the page rectangles list. In A, page content is edited through one
 * ImGearPDEContent at a time, which must be written back with SetContent before moving to another
 * page and once more at the end.
 */
using System;
using System.Collections.Generic;

using ImageGear.Core;
using System.Drawing;
using ImageGear.Comparison;
using ImageGear.Formats.PDF;

namespace A
{
    static internal class ResultDocumentWriter
    {
        static internal void A(ImGearPDFDocument A, List<ImGearRectangle> B, IList<ChangeList> C, IList<ComparisonItem> D, IList<ComparisonItem> E, OutputOptions F)
        {
            // C supplies the change entries that decide which items of D, the original list, and
            // E, the new list, become deletions, insertions or pairs.
            MatchingElementEnumerator matchingElements = new MatchingElementEnumerator(D, E, C);

            ParagraphArranger pageComparer = new ParagraphArranger(B, matchingElements);

            pageComparer.Arrange();

            int lastPageNumber = -1;
            ImGearPDFPage currentPage = null;
            ImGearPDEContent pdeContent = null;
            Dictionary<string, ImGearPDEFont> fontCache = new Dictionary<string, ImGearPDEFont>();

            Color insertColor = F == null ? OutputOptions.DefaultInsertColor : F.InsertColor;
            Color deleteColor = F == null ? OutputOptions.DefaultDeleteColor : F.DeleteColor;

            using (MarkupPlacer albmh = new MarkupPlacer())
            {
                // foreach calls GetEnumerator, which resets the enumerator, so this loop starts at
                // the first step even if Arrange already walked it.
                foreach (MatchingElement matchingElement in matchingElements)
                {
                    TextItem element = matchingElement.Element as TextItem;
                    if (element != null)
                    {
                        // Content is switched only when a higher page number appears, so items are
                        // expected in ascending page order. The previous page's content is written
                        // back before the next page is opened.
                        if (element.PageNumber > lastPageNumber)
                        {
                            CurrentPdfPageSetContent(currentPage, ref pdeContent);
                            lastPageNumber = element.PageNumber;
                            currentPage = AddPage(A, B, lastPageNumber);
                            pdeContent = currentPage.GetContent();
                        }

                        ImGearPDEText text = CreatePDEText(element, fontCache);

                        pdeContent.AddElement(2147483646, text);

                        // The quads are read from the placed text element rather than from the
                        // source item, so the highlights follow the text where it was drawn on the
                        // result page.
                        int runsCount = text.RunsCount;
                        List<ImGearPDFFixedQuad> quads = new List<ImGearPDFFixedQuad>(runsCount);

                        for (int runIndex = 0; runIndex < runsCount; runIndex++)
                        {
                            ImGearPDFFixedQuad quad = text.GetQuad(ImGearPDETextFlags.ExactBBox, runIndex);
                            quads.Add(quad);
                        }
                        // This temporary TextItem carries only the text, the page and the new
                        // quads, which is what the marking calls use.
                        TextItem newElement = new TextItem(element.Text, lastPageNumber, quads, "", 0);

                        // C steps, the unchanged pairs, are drawn without any highlight.
                        if (matchingElement.Type == MatchingElement.ChangeType.B)
                        {
                            albmh.MarkInsertedWord(A, newElement, insertColor);
                        }
                        else if (matchingElement.Type == MatchingElement.ChangeType.A)
                        {
                            albmh.MarkDeletedWord(A, newElement, deleteColor);
                        }
                    }
                }
            }

            // Writes back the last page's content. If no text item was placed, pdeContent is still
            // null and nothing happens.
            CurrentPdfPageSetContent(currentPage, ref pdeContent);
        }

        static private ImGearPDEFont FindFont(string fontName)
        {
            ImGearPDEFontAttrs attrs = new ImGearPDEFontAttrs();
            attrs.Name = new ImGearPDFAtom(fontName);

            ImGearPDEFont font = null;
            // Any failure to find or build the system font gives null instead of an exception.
            try
            {
                font = new ImGearPDEFont(ImGearPDFSysFont.FindSysFont(attrs, default(ImGearPDESysFontMatchFlags)), default(ImGearPDEFontCreateFlags), null, null, null);
            }
            catch (Exception)
            {
                font = null;
            }
            return font;
        }

        static private void CurrentPdfPageSetContent(ImGearPDFPage currentPage, ref ImGearPDEContent pdeContent)
        {
            if (pdeContent != null)
            {
                // SetContent commits the edits to the page before the content object is disposed
                // and cleared, so the next page starts with a fresh content object.
                bool bRetVal = currentPage.SetContent();
                pdeContent.Dispose();
                pdeContent = null;
            }
        }

        static private ImGearPDEText CreatePDEText(TextItem element, Dictionary<string, ImGearPDEFont> fontCache)
        {
            ImGearPDEText text = new ImGearPDEText();
            ImGearPDEFont font = LookupFont(element.FontName, fontCache);

            // A name whose lookup gave null falls back to Helvetica, which is also fetched through
            // the cache.
            if (font == null)
                font = LookupFont("Helvetica", fontCache);

            // A and D scale the glyphs by the font size, and H and V move the text origin to the
            // item's left and top. For a 12-point item at left 100 and top 700, A and D are 12 and
            // H and V are 100 and 700, all in fixed point.
            ImGearPDFFixedMatrix matrix = new ImGearPDFFixedMatrix();
            matrix.A = ImGearPDF.DoubleToFixed(element.FontSize);
            matrix.D = ImGearPDF.DoubleToFixed(element.FontSize);
            matrix.H = ImGearPDF.DoubleToFixed(element.BBox.Left);
            matrix.V = ImGearPDF.DoubleToFixed(element.BBox.Top);

            using (ImGearPDEGraphicState graphicState = new ImGearPDEGraphicState())
            {
                text.Add(ImGearPDETextFlags.ExactBBox, 0, element.Text, font, graphicState, null, matrix);
            }
            return text;
        }

        static private ImGearPDEFont LookupFont(string name, Dictionary<string, ImGearPDEFont> fontCache)
        {
            ImGearPDEFont result = null;

            // Null results are cached too, so a font that cannot be found is searched for only
            // once per call to A.
            if (!fontCache.TryGetValue(name, out result))
            {
                ImGearPDEFont newFont = FindFont(name);
                fontCache.Add(name, newFont);
                result = newFont;
            }

            return result;
        }

        static private ImGearPDEGraphicState CreateGraphicState(MatchingElement changeEntry)
        {
            ImGearPDEColorSpace colorspace = new ImGearPDEColorSpace(new ImGearPDFAtom("DeviceRGB"));

            ImGearPDEGraphicState graphicState = new ImGearPDEGraphicState();
            graphicState.StrokeColorSpec.Space = colorspace;
            graphicState.FillColorSpec.Space = colorspace;

            if (changeEntry.Type == MatchingElement.ChangeType.A)
            {
                graphicState.FillColorSpec.Value.Color[0] = 51000;
                graphicState.FillColorSpec.Value.Color[1] = 7650;
                graphicState.FillColorSpec.Value.Color[2] = 7650;
            }

            if (changeEntry.Type == MatchingElement.ChangeType.B)
            {
                graphicState.FillColorSpec.Value.Color[0] = 7650;
                graphicState.FillColorSpec.Value.Color[1] = 51000;
                graphicState.FillColorSpec.Value.Color[2] = 7650;
            }
            return graphicState;
        }

        static internal void G(ImGearPDFDocument A, List<ImGearRectangle> B, IList<ChangeList> C, IList<ComparisonItem> D, IList<ComparisonItem> E, OutputOptions F)
        {
            MatchingElementEnumerator matchingImages = new MatchingElementEnumerator(D, E, C);
            using (MarkupPlacer imagesPlacer = new MarkupPlacer())
            {
                Color insertColor = F == null ? OutputOptions.DefaultInsertColor : F.InsertColor;
                Color deleteColor = F == null ? OutputOptions.DefaultDeleteColor : F.DeleteColor;

                foreach (MatchingElement matchingImage in matchingImages)
                {
                    ImageItem image = matchingImage.Element as ImageItem;
                    if (image != null)
                    {
                        // AddPage creates any missing pages up to this one, so images may arrive
                        // in any page order.
                        ImGearPDFPage currentPage = AddPage(A, B, image.PageNumber);

                        ImGearRectangle currentPageRect = currentPage.CropRectangle;

                        // Coordinates are divided by 72, the top is measured down from the crop
                        // rectangle's top, and the height is negative. For crop top 792, left 144,
                        // top 72, width 72 and height 144, the rectangle is (2, 10, 1, -2).
                        ImGearDoubleRectangle imageBBox = new ImGearDoubleRectangle((image.BBox.Left / 72D), ((currentPageRect.Top - image.BBox.Top) / 72D), image.BBox.Width / 72D, -image.BBox.Height / 72D);
                        // Every image is placed, matched ones included. Only B and A steps get a
                        // marking box below.
                        currentPage.AddImage(image.Image, imageBBox);
                        
                        if (matchingImage.Type == MatchingElement.ChangeType.B)
                        {
                            imagesPlacer.MarkInsertedBlock(A, image, insertColor);
                        }
                        else if(matchingImage.Type == MatchingElement.ChangeType.A)
                        {
                            imagesPlacer.MarkDeletedBlock(A, image, deleteColor);
                        }
                    }
                }
            }
        }

        static private ImGearPDFPage AddPage(ImGearPDFDocument A, List<ImGearRectangle> B, int pageNumber)
        {
            // Pages are appended one at a time until pageNumber is a valid index, so a page number
            // far past the end creates every page in between.
            while (pageNumber >= ((ImGearDocument)A).Pages.Count)
            {
                // The pages may have different size.
                int currPageCount = ((ImGearDocument)A).Pages.Count;
                // The rectangle index follows the page being created and stays on the last
                // rectangle once the list runs out. With two rectangles and an empty document,
                // pageNumber 3 creates pages from rectangles 0, 1, 1 and 1. B must not be empty,
                // since index -1 would throw.
                int rectIndex = (currPageCount < B.Count) ? currPageCount : B.Count - 1;

                ImGearRectangle rect = B[rectIndex];

                ImGearPDFFixedRect pageRectangle = new ImGearPDFFixedRect();
                pageRectangle.Left = ImGearPDF.DoubleToFixed(rect.Left);
                pageRectangle.Top = ImGearPDF.DoubleToFixed(rect.Top);
                pageRectangle.Right = ImGearPDF.DoubleToFixed(rect.Right);
                pageRectangle.Bottom = ImGearPDF.DoubleToFixed(rect.Bottom);
                
                // Passes the current last page index, which is -1 for an empty document.
                ImGearPDFPage newPdfPage = A.CreateNewPage(((ImGearDocument)A).Pages.Count - 1, pageRectangle);
            }

            return (ImGearPDFPage)((ImGearDocument)A).Pages[pageNumber];
        }
    }
}

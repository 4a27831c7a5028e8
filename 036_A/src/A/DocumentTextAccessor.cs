/*
 * Pulls the comparable elements out of a PDF document page by page. GetText turns each word from
 * the word finder into one or more TextItem entries, and GetImages turns each image found on a
 * page into an ImageItem with its bounding box. Both methods stamp every item with its zero-based
 * page index and use default options when none are given. Both throw ArgumentException for any
 * document that is not an ImGearPDFDocument. GetText keeps page-then-finder order, while GetImages
 * re-sorts its list before returning it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ImageGear.Core;
using ImageGear.Comparison;
using ImageGear.Formats.PDF;

namespace A
{
    static internal class DocumentTextAccessor
    {       
        /********************** Text elements processing methods ********************************/

        static public IList<ComparisonItem> GetText(ImGearDocument A, TextComparisonOptions B)
        {
            // A null options object becomes a default TextComparisonOptions, whose TextOption then
            // picks the mode below.
            if (B == null) B = new TextComparisonOptions();

            List<ComparisonItem> C = new List<ComparisonItem>(0);

            int pageCount = A.Pages.Count;
            if (A is ImGearPDFDocument)
            {
                for (int i = 0; i < pageCount; i++)
                {
                    // A new word finder is built for each page and disposed at the end of that
                    // page, after its word list has been released.
                    using (ImGearPDFWordFinder D = new ImGearPDFWordFinder((ImGearPDFDocument)A, ImGearPDFWordFinderVersion.Current, ImGearPDFContextFlags.Search))
                    {
                        int wordListSize = D.AcquireWordList(i);
                        // Capacity grows by the page's word count. In Character mode the list
                        // grows further by itself when words have more than one letter.
                        C.Capacity += wordListSize;
                        for (int j = 0; j < wordListSize; j++)
                        {
                            ImGearPDFWord E = D.GetWord(ImGearPDFContextFlags.Search, j);

                            string word = E.String;                            

                            // Character gives one entry per character, with no quads and no font.
                            // Word gives one entry per word, with its quads, font name and size. Any
                            // other mode throws.
                            switch(B.TextOption)
                            {
                                case TextComparisonMode.Character:
                                    for (int k = 0; k < word.Length; k++)
                                    {
                                        C.Add(new TextItem(word[k].ToString(), i, null, null, 0));
                                    }
                                    break;
                                case TextComparisonMode.Word:
                                    IList<ImGearPDFFixedQuad> quads = new List<ImGearPDFFixedQuad>();
                                    if (E.QuadCount > 0)
                                    {
                                        for (int k = 0; k < E.QuadCount; k++)
                                        {
                                            ImGearPDFFixedQuad quad = E.GetQuad(k);                                            
                                            quads.Add(quad);
                                        }
                                    }

                                    // Font name and size come from the style of the word's first
                                    // character only, so a word set in mixed fonts is recorded
                                    // with that first font.
                                    ImGearPDFStyle wordStyle = E.GetCharStyle(D, 0);
                                    int fontSize = wordStyle.FontSize;
                                    string fontName = wordStyle.Font.Name;
                                    // A PDF subset font name starts with a six-letter tag and a
                                    // plus sign, so for example ABCDEF+Arial becomes Arial. Names
                                    // of seven characters or fewer are kept as they are.
                                    if (fontName.Length > 7 && fontName[6] == '+')
                                    {
                                        fontName = fontName.Substring(7);
                                    }
                                    // The style font size is a fixed-point value, and it is
                                    // converted to a float point size here.
                                    C.Add(new TextItem(word, i, quads, fontName, (float)ImGearPDF.FixedToDouble(fontSize)));
                                    break;
                                default:
                                    throw new NotSupportedException("Unsupported comparison mode: " + B.TextOption.ToString() + ".");
                            }
                        }
                        D.ReleaseWordList(i);
                    }
                }
            }
            else
            {
                // The type check comes after Pages has been read, so a non-PDF document still has
                // its page count read before this exception.
                throw new ArgumentException("Source document should be pdf document.");
            }

            return C;
        }

        static public IList<ComparisonItem> GetImages(ImGearDocument A, ImageComparisonOptions B)
        {
            if (B == null) B = new ImageComparisonOptions();
            
            List<ComparisonItem> entries = new List<ComparisonItem>(0);

            int pageCount = A.Pages.Count;
            if (A is ImGearPDFDocument)
            {
                for (int i = 0; i < pageCount; i++)
                {
                    using (ImGearPDFImageFinder imageFinder = new ImGearPDFImageFinder())
                    {
                        IList<ImGearPDEImage> images = imageFinder.FindImages((ImGearPDFDocument)A, i);

                        int n = images.Count;
                        entries.Capacity += n;
                        for (int k = 0; k < n; k++)
                        {
                            // Each image is converted to a standalone ImGearPage, and the
                            // ImageItem carries that page for later placement in the result.
                            ImGearPage C = images[k].ToImGearPage();
                            ImGearPDFFixedRect bbox = ((ImGearPDEElement)images[k]).GetBBox();
                            // Left and Top become the origin. Width is Right minus Left and height
                            // is Bottom minus Top, each taken in fixed point and then converted to
                            // float.
                            RectangleF D = new RectangleF(
                                (float)ImGearPDF.FixedToDouble(bbox.Left),
                                (float)ImGearPDF.FixedToDouble(bbox.Top),
                                (float)ImGearPDF.FixedToDouble(bbox.Right - bbox.Left),
                                (float)ImGearPDF.FixedToDouble(bbox.Bottom - bbox.Top)
                            );
                            entries.Add(new ImageItem(C, i, D));
                        }
                    }
                }

                // The images are sorted with the CompareBoundingBox comparison, so the list order
                // does not simply follow the finder's order.
                entries.Sort(ComparisonItem.CompareBoundingBox);
            }
            else
            {
                throw new ArgumentException("Source document should be pdf document.");
            }

            return entries;
        }
    }
}

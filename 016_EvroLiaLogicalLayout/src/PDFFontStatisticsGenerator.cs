/*
 * Collects font statistics from the PDF-sourced character proposals of a document. For each text
 * line it builds sorted lists of distinct family-style codes and font sizes, with the number of
 * characters for each. For each block it runs the line step on every line and keeps sorted lists
 * of the distinct per-line lists, with the number of lines sharing each one. The same
 * sorted-insert pattern appears at both levels, paired with lexicographic list comparison at block
 * level. When StreamWriters are supplied, each non-empty line or block summary is written to them
 * as text. The document-level walk discards the block results, so its effect is that text output.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using EvroLia.DocumentObjects;

namespace EvroLia.LogicalLayout
{
    public class PDFFontStatisticsGenerator
    {
        /// <summary>
        /// Family codes at or below the first constant or at or above the second are rejected, so
        /// characters with those families add nothing to the line statistics.
        /// </summary>
        private const ushort LastExcludedLowFamilyCode = 10;
        private const ushort FirstExcludedHighFamilyCode = 1071;

        private StreamWriter _lineDataStream, _blockDataStream;


        /// <summary>
        /// Leaves both streams null, so no debug text is written.
        /// </summary>
        public PDFFontStatisticsGenerator()
        {
        }

        public PDFFontStatisticsGenerator(StreamWriter lineDataStream, StreamWriter blockDataStream)
        {
            _lineDataStream = lineDataStream;
            _blockDataStream = blockDataStream;
        }


        /// <summary>
        /// Uses only the best PDF proposal of each character and only its first font property. A
        /// size is recorded only when the family was accepted, and both insert helpers add exactly
        /// one count per accepted character, so the two count lists always sum to the same total.
        /// </summary>
        public PDFLineFontInfo GenerateLineFontInfo(TextLine line)
        {
            // The struct is declared without new, so every field must be assigned before it is
            // used; the four lists are created here for that reason.
            PDFLineFontInfo lineFontInfo;
            lineFontInfo.FamilyStyles = new List<uint>();
            lineFontInfo.FamilyStyleCounts = new List<uint>();
            lineFontInfo.Sizes = new List<int>();
            lineFontInfo.SizeCounts = new List<uint>();

            foreach (TextLineSegment tls in line.Children)
            {
                foreach (Character character in tls.Children)
                {
                    CharacterProposal firstPDFProposal = character.GetBestProposalOfSource(Source.PDF);
                    if (firstPDFProposal != null)
                    {
                        // Enter the family style info but only go on when the family
                        // style is not unknown (e.g. default proposal):
                        if (EnterFamilyStyleInfo(firstPDFProposal, ref lineFontInfo))
                        {
                            EnterSizeInfo(firstPDFProposal, ref lineFontInfo);
                        }
                    }
                }
            }

            // Output for debugging:
            if (_lineDataStream != null)
            {
                string lineInfoString = lineFontInfo.ToString();
                // ToString is empty when no family style was accepted, so lines without usable
                // characters write nothing.
                if (lineInfoString.Length > 0)
                    _lineDataStream.WriteLine(lineInfoString);
            }

            return lineFontInfo;
        }


        /// <summary>
        /// Every child of the block is cast to TextLine, so a child of any other type throws
        /// InvalidCastException. Lines with no accepted family style are left out of both the
        /// family and the size statistics.
        /// </summary>
        public PDFBlockFontInfo GenerateBlockFontInfo(TextBlock block)
        {
            PDFBlockFontInfo blockFontInfo;
            blockFontInfo.FamilyStyles = new List<List<uint>>();
            blockFontInfo.FamilyStyleCounts = new List<uint>();
            blockFontInfo.Sizes = new List<List<int>>();
            blockFontInfo.SizeCounts = new List<uint>();


            foreach (IDocumentObject line in block.Children)
            {
                TextLine tl = (TextLine)line;
                PDFLineFontInfo lineFontInfo = this.GenerateLineFontInfo(tl);
                // The block keeps references to the line's own lists rather than copies.
                if (EnterFamilyStyleInfo(lineFontInfo, ref blockFontInfo))
                {
                    this.EnterSizeInfo(lineFontInfo, ref blockFontInfo);
                }
            }

            // Output for debugging:
            if (_blockDataStream != null)
            {
                string blockInfoString = blockFontInfo.ToString();
                if (blockInfoString.Length > 0)
                    _blockDataStream.WriteLine(blockInfoString);
            }

            return blockFontInfo;
        }

        /// <summary>
        /// Only TextBlock instances are processed; other block types are skipped.
        /// </summary>
        public void GenerateDocumentFontInfo(Document document)
        {
            foreach (Page page in document.Pages)
            {
                foreach (IBlock block in page.Blocks)
                {
                    TextBlock tb = block as TextBlock;
                    if (tb != null)
                    {
                        this.GenerateBlockFontInfo(tb);
                    }
                }
            }
        }

        #region Static Helper Methods

        /// <summary>
        /// Lexicographic comparison returning -1, 0 or 1. When one list is a prefix of the other,
        /// the shorter one sorts first. Example: [3,5] against [3,5,7] gives -1, and [3,6] against
        /// [3,5,7] gives 1 at the second element.
        /// </summary>
        public static int CompareFamilyStyles(List<uint> list1, List<uint> list2)
        {
            int result = 0;

            int iterationCount = list1.Count < list2.Count ? list1.Count : list2.Count;
            for (int index = 0; index < iterationCount; index++)
            {
                if (list1[index] < list2[index])
                {
                    result = -1;
                    break;
                }
                else if (list1[index] > list2[index])
                {
                    result = 1;
                    break;
                }
            }

            if (result == 0)
            {
                // list1 is longer than the common prefix, which makes it larger.
                if (list1.Count > iterationCount)
                {
                    result = 1;
                }
                else if (list1.Count < list2.Count)
                {
                    result = -1;
                }
            }

            return result;
        }

        /// <summary>
        /// Same ordering as CompareFamilyStyles, applied to size lists.
        /// </summary>
        public static int CompareSizes(List<int> list1, List<int> list2)
        {
            int result = 0;

            int iterationCount = list1.Count < list2.Count ? list1.Count : list2.Count;
            for (int index = 0; index < iterationCount; index++)
            {
                if (list1[index] < list2[index])
                {
                    result = -1;
                    break;
                }
                else if (list1[index] > list2[index])
                {
                    result = 1;
                    break;
                }
            }

            if (result == 0)
            {
                if (list1.Count > iterationCount)
                {
                    result = 1;
                }
                else if (list1.Count < list2.Count)
                {
                    result = -1;
                }
            }

            return result;
        }

        #endregion

        #region Internal Helpers

        /// <summary>
        /// Keeps FamilyStyles sorted and free of duplicates, with FamilyStyleCounts aligned index
        /// for index. It returns false, changing nothing, when the family extracted from the style
        /// code falls in the excluded ranges.
        /// </summary>
        private bool EnterFamilyStyleInfo(CharacterProposal pdfProposal, ref PDFLineFontInfo lineInfo)
        {
            uint fontStyle = pdfProposal.FontProperties[0].FontFamilyStyle;
            FontFamily family = FontFamilyStyleHelper.ExtractFamily(fontStyle);
            bool result = true;
            if ((ushort)family <= LastExcludedLowFamilyCode
                || (ushort)family >= FirstExcludedHighFamilyCode)
            {
                result = false;
            }
            if (result)
            {
                int arrayCount = lineInfo.FamilyStyles.Count;
                if (arrayCount == 0)
                {
                    lineInfo.FamilyStyles.Add(fontStyle);
                    lineInfo.FamilyStyleCounts.Add(1);
                }
                else
                {
                    // The cheap cases come first: smaller than the first entry, equal to the last,
                    // or larger than the last. Only values strictly inside the range reach the
                    // loop.
                    if (fontStyle < lineInfo.FamilyStyles[0])
                    {
                        lineInfo.FamilyStyles.Insert(0, fontStyle);
                        lineInfo.FamilyStyleCounts.Insert(0, 1);
                    }
                    else
                    {
                        if (fontStyle == lineInfo.FamilyStyles[arrayCount - 1])
                        {
                            lineInfo.FamilyStyleCounts[arrayCount - 1]++;
                        }
                        else
                        {
                            if (fontStyle > lineInfo.FamilyStyles[arrayCount - 1])
                            {
                                lineInfo.FamilyStyles.Add(fontStyle);
                                lineInfo.FamilyStyleCounts.Add(1);
                            }
                            else
                            {
                                // Because the list is sorted, a value inside the range either
                                // equals some entry or fits strictly between two neighbours.
                                // Example: with [2,5,9], the value 7 is placed at index 2, giving
                                // [2,5,7,9], and its count starts at 1.
                                for (int index = 0; index <= arrayCount - 2; index++)
                                {
                                    if (fontStyle == lineInfo.FamilyStyles[index])
                                    {
                                        lineInfo.FamilyStyleCounts[index]++;
                                        break;
                                    }
                                    else
                                    {
                                        if (fontStyle > lineInfo.FamilyStyles[index] && fontStyle < lineInfo.FamilyStyles[index + 1])
                                        {
                                            lineInfo.FamilyStyles.Insert(index + 1, fontStyle);
                                            lineInfo.FamilyStyleCounts.Insert(index + 1, 1);
                                            break;
                                        }
                                    }
                                }
                            }

                        }
                    }
                }
            }

            return result;
        }


        /// <summary>
        /// Same sorted insert as EnterFamilyStyleInfo, applied to font sizes, with early returns in
        /// place of nested else branches; there is no exclusion test here.
        /// </summary>
        private void EnterSizeInfo(CharacterProposal pdfProposal, ref PDFLineFontInfo lineInfo)
        {
            int fontSize = pdfProposal.FontProperties[0].FontSize;
            int arrayCount = lineInfo.Sizes.Count;
            if (arrayCount == 0)
            {
                lineInfo.Sizes.Add(fontSize);
                lineInfo.SizeCounts.Add(1);
                return;
            }

            if (fontSize < lineInfo.Sizes[0])
            {
                lineInfo.Sizes.Insert(0, fontSize);
                lineInfo.SizeCounts.Insert(0, 1);
                return;
            }

            if (fontSize == lineInfo.Sizes[arrayCount - 1])
            {
                lineInfo.SizeCounts[arrayCount - 1]++;
                return;
            }

            if (fontSize > lineInfo.Sizes[arrayCount - 1])
            {
                lineInfo.Sizes.Add(fontSize);
                lineInfo.SizeCounts.Add(1);
                return;
            }

            // A size equal to the first entry is caught at index 0, since it is neither smaller
            // than the first entry nor equal to the last.
            for (int index = 0; index <= arrayCount - 2; index++)
            {
                if (fontSize == lineInfo.Sizes[index])
                {
                    lineInfo.SizeCounts[index]++;
                    break;
                }

                if (fontSize > lineInfo.Sizes[index] && fontSize < lineInfo.Sizes[index + 1])
                {
                    lineInfo.Sizes.Insert(index + 1, fontSize);
                    lineInfo.SizeCounts.Insert(index + 1, 1);
                    break;
                }
            }
        }


        /// <summary>
        /// Returns true only when the line has at least one family style. Identical style lists are
        /// counted as one entry whose count is the number of such lines, and the block list stays
        /// sorted by CompareFamilyStyles.
        /// </summary>
        private bool EnterFamilyStyleInfo(PDFLineFontInfo lineInfo, ref PDFBlockFontInfo blockInfo)
        {
            bool lineInfoMatches = false;

            int lineInfoCount = lineInfo.FamilyStyles.Count;
            if (lineInfoCount > 0)
            {
                lineInfoMatches = true;

                int arrayCount = blockInfo.FamilyStyles.Count;
                if (arrayCount == 0)
                {
                    blockInfo.FamilyStyles.Add(lineInfo.FamilyStyles);
                    blockInfo.FamilyStyleCounts.Add(1);
                }
                else
                {
                    // With a single stored list the first and last entries are the same, so one
                    // comparison decides between inserting before, counting, or appending.
                    if (arrayCount == 1)
                    {
                        int result = CompareFamilyStyles(lineInfo.FamilyStyles, blockInfo.FamilyStyles[0]);
                        if (result < 0)
                        {
                            blockInfo.FamilyStyles.Insert(0, lineInfo.FamilyStyles);
                            blockInfo.FamilyStyleCounts.Insert(0, 1);
                        }
                        else
                        {
                            if (result == 0)
                            {
                                blockInfo.FamilyStyleCounts[0]++;
                            }
                            else
                            {
                                blockInfo.FamilyStyles.Add(lineInfo.FamilyStyles);
                                blockInfo.FamilyStyleCounts.Add(1);
                            }
                        }
                    }
                    else
                    {
                        int result = CompareFamilyStyles(lineInfo.FamilyStyles, blockInfo.FamilyStyles[0]);
                        bool modified = false;
                        if (result < 0)
                        {
                            blockInfo.FamilyStyles.Insert(0, lineInfo.FamilyStyles);
                            blockInfo.FamilyStyleCounts.Insert(0, 1);
                            modified = true;
                        }
                        else
                        {
                            result = CompareFamilyStyles(lineInfo.FamilyStyles, blockInfo.FamilyStyles[arrayCount - 1]);
                            if (result == 0)
                            {
                                blockInfo.FamilyStyleCounts[arrayCount - 1]++;
                                modified = true;
                            }
                            else
                            {
                                if (result > 0)
                                {
                                    blockInfo.FamilyStyles.Add(lineInfo.FamilyStyles);
                                    blockInfo.FamilyStyleCounts.Add(1);
                                    modified = true;
                                }
                            }
                        }

                        // Reached only when the list sorts strictly between the first and last
                        // stored lists; the loop then finds either an equal list or the gap
                        // between two neighbours.
                        if (!modified)
                        {
                            for (int index = 0; index <= arrayCount - 2; index++)
                            {
                                int result1 = CompareFamilyStyles(lineInfo.FamilyStyles, blockInfo.FamilyStyles[index]);
                                int result2 = CompareFamilyStyles(lineInfo.FamilyStyles, blockInfo.FamilyStyles[index + 1]);
                                if (result1 == 0)
                                {
                                    blockInfo.FamilyStyleCounts[index]++;
                                    break;
                                }
                                else
                                {
                                    if (result1 > 0 && result2 < 0)
                                    {
                                        blockInfo.FamilyStyles.Insert(index + 1, lineInfo.FamilyStyles);
                                        blockInfo.FamilyStyleCounts.Insert(index + 1, 1);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return lineInfoMatches;
        }


        /// <summary>
        /// Called only after the family step accepted the line. The line's size list then holds at
        /// least one size, because every accepted character added one. The insert follows the same
        /// sorted pattern as the family lists.
        /// </summary>
        private void EnterSizeInfo(PDFLineFontInfo lineInfo, ref PDFBlockFontInfo blockInfo)
        {
            int arrayCount = blockInfo.Sizes.Count;
            if (arrayCount == 0)
            {
                blockInfo.Sizes.Add(lineInfo.Sizes);
                blockInfo.SizeCounts.Add(1);
                return;
            }

            if (arrayCount == 1)
            {
                int result = CompareSizes(lineInfo.Sizes, blockInfo.Sizes[0]);
                if (result < 0)
                {
                    blockInfo.Sizes.Insert(0, lineInfo.Sizes);
                    blockInfo.SizeCounts.Insert(0, 1);
                    return;
                }

                if (result == 0)
                {
                    blockInfo.SizeCounts[0]++;
                    return;
                }

                blockInfo.Sizes.Add(lineInfo.Sizes);
                blockInfo.SizeCounts.Add(1);
                return;
            }

            {
                // Case of two or more stored lists: check the first, then the last, then search
                // between neighbours.
                int result = CompareSizes(lineInfo.Sizes, blockInfo.Sizes[0]);
                bool modified = false;
                if (result < 0)
                {
                    blockInfo.Sizes.Insert(0, lineInfo.Sizes);
                    blockInfo.SizeCounts.Insert(0, 1);
                    modified = true;
                }
                else
                {
                    result = CompareSizes(lineInfo.Sizes, blockInfo.Sizes[arrayCount - 1]);
                    if (result == 0)
                    {
                        blockInfo.SizeCounts[arrayCount - 1]++;
                        modified = true;
                    }
                    else
                    {
                        if (result > 0)
                        {
                            blockInfo.Sizes.Add(lineInfo.Sizes);
                            blockInfo.SizeCounts.Add(1);
                            modified = true;
                        }
                    }
                }

                if (!modified)
                {
                    for (int index = 0; index <= arrayCount - 2; index++)
                    {
                        int result1 = CompareSizes(lineInfo.Sizes, blockInfo.Sizes[index]);
                        int result2 = CompareSizes(lineInfo.Sizes, blockInfo.Sizes[index + 1]);
                        if (result1 == 0)
                        {
                            blockInfo.SizeCounts[index]++;
                            break;
                        }
                        else
                        {
                            if (result1 > 0 && result2 < 0)
                            {
                                blockInfo.Sizes.Insert(index + 1, lineInfo.Sizes);
                                blockInfo.SizeCounts.Insert(index + 1, 1);
                                break;
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// FamilyStyles and FamilyStyleCounts are parallel lists, as are Sizes and SizeCounts.
    /// </summary>
    public struct PDFLineFontInfo
    {
        public List<uint> FamilyStyles; // Sorted list without double items.
        public List<uint> FamilyStyleCounts; // Number of items found in a line belonging to a certain family style.
        public List<int> Sizes; // Sorted list without double items.
        public List<uint> SizeCounts; // Number of items found in a line of a certain size.

        /// <summary>
        /// Writes "family-style" pairs separated by spaces, then "@" and each count followed by a
        /// space; sizes are not included. Gives an empty string when there are no family styles.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resultBuilder = new StringBuilder();
            if (this.FamilyStyles.Count > 0)
            {
                int arrayCount = this.FamilyStyles.Count;
                for (int index = 0; index < arrayCount - 1; index++)
                {
                    resultBuilder.Append(FontFamilyStyleHelper.ExtractFamily(this.FamilyStyles[index]).ToString()
                                         + "-" + FontFamilyStyleHelper.ExtractStyle(this.FamilyStyles[index]).ToString()
                                         + " ");
                }
                resultBuilder.Append(FontFamilyStyleHelper.ExtractFamily(this.FamilyStyles[arrayCount - 1]).ToString()
                                     + "-" + FontFamilyStyleHelper.ExtractStyle(this.FamilyStyles[arrayCount - 1]).ToString());

                resultBuilder.Append("@");

                foreach (uint value in this.FamilyStyleCounts)
                {
                    resultBuilder.Append(value.ToString() + " ");
                }
            }

            return resultBuilder.ToString();
        }
    }


    /// <summary>
    /// FamilyStyles holds distinct per-line style lists and FamilyStyleCounts the number of lines
    /// for each; Sizes and SizeCounts do the same for per-line size lists.
    /// </summary>
    public struct PDFBlockFontInfo
    {
        public List<List<uint>> FamilyStyles;
        public List<uint> FamilyStyleCounts;
        public List<List<int>> Sizes;
        public List<uint> SizeCounts;

        /// <summary>
        /// Each line's styles are written like the line summary and ended with "*". If anything was
        /// written, "@*" follows, then each count ended with "*". Sizes are not printed.
        /// </summary>
        public override string ToString()
        {
            StringBuilder resultBuilder = new StringBuilder();
            int famStyArrayCount = this.FamilyStyles.Count;
            for (int famStyIndex = 0; famStyIndex < famStyArrayCount; famStyIndex++)
            {
                List<uint> famStyArray = this.FamilyStyles[famStyIndex];
                int lineFamArrayCount = famStyArray.Count;
                for (int lineFamIndex = 0; lineFamIndex < lineFamArrayCount - 1; lineFamIndex++)
                {
                    resultBuilder.Append(FontFamilyStyleHelper.ExtractFamily(famStyArray[lineFamIndex]).ToString()
                                         + "-" + FontFamilyStyleHelper.ExtractStyle(famStyArray[lineFamIndex]).ToString()
                                         + " ");
                }
                resultBuilder.Append(FontFamilyStyleHelper.ExtractFamily(famStyArray[lineFamArrayCount - 1]).ToString()
                                     + "-" + FontFamilyStyleHelper.ExtractStyle(famStyArray[lineFamArrayCount - 1]).ToString());

                resultBuilder.Append("*");
            }

            if (resultBuilder.Length > 0)
            {
                resultBuilder.Append("@*");
                foreach (uint value in this.FamilyStyleCounts)
                {
                    resultBuilder.Append(value.ToString() + "*");
                }
            }

            return resultBuilder.ToString();
        }
    }
}

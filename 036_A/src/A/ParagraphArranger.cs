/*
 * Walks the change enumerator and groups changed words into paragraphs, then groups those
 * paragraphs by page. Each page's paragraphs are stacked vertically inside that page's box, and
 * the possibly enlarged box is written back into PageBoxes. The word count of each paragraph and
 * the final layout of each paragraph are kept for WordCounts and LayoutsText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ImageGear.Core;
using ImageGear.Comparison;

namespace A
{
    internal class ParagraphArranger
    {
        private List<ImGearRectangle> pageBoxes;
        private MatchingElementEnumerator changes;
        private List<int> wordCounts = new List<int>();
        private List<BlockLayout> layouts = new List<BlockLayout>();

        internal ParagraphArranger(List<ImGearRectangle> boxes, MatchingElementEnumerator changeEnumerator)
        {
            this.PageBoxes = boxes;
            this.changes = changeEnumerator;
        }

        internal int[] WordCounts =>
            this.wordCounts.ToArray();

        internal string LayoutsText
        {
            get
            {
                StringBuilder builder = new StringBuilder();
                foreach (BlockLayout layout in this.layouts)
                {
                    builder.Append(StringTerms.Get(506) + layout.ToString() + StringTerms.Get(509));
                }
                return builder.ToString();
            }
        }

        private List<ImGearRectangle> PageBoxes
        {
            get => 
                this.pageBoxes;
            set => 
                this.pageBoxes = value;
        }

        /// <summary>
        /// The enumerator is reset and advanced once, so Current holds the first change before
        /// collection starts. A page is flushed when the paragraphs move to a later page number or
        /// when they run out. If the first paragraph lies on a later page, page 0 is flushed empty
        /// and its box is left unchanged.
        /// </summary>
        internal void Arrange()
        {
            this.changes.Reset();
            this.changes.MoveNext();
            int page = 0;
            List<ChangeParagraph> paragraphs = new List<ChangeParagraph>();
            while (true)
            {
                ChangeParagraph paragraph = this.NextParagraph();
                bool finished = paragraph == null;
                if (finished || (paragraph.PageNumber > page))
                {
                    ImGearRectangle pageBox = this.ArrangePage(paragraphs, this.GetPageBox(page));
                    this.PageBoxes[page] = pageBox;
                    paragraphs.Clear();
                }
                if (finished)
                {
                    return;
                }
                page = paragraph.PageNumber;
                paragraphs.Add(paragraph);
                this.wordCounts.Add(paragraph.WordsAdded);
            }
        }

        /// <summary>
        /// Pads the list by repeating the last box until the index exists, so PageBoxes must hold
        /// at least one entry.
        /// </summary>
        private ImGearRectangle GetPageBox(int page)
        {
            while (page >= this.PageBoxes.Count)
            {
                this.PageBoxes.Add(this.PageBoxes[this.PageBoxes.Count - 1]);
            }
            return this.PageBoxes[page];
        }

        private ChangeParagraph NextParagraph()
        {
            ChangeParagraph paragraph = this.CollectParagraph();
            if (paragraph != null)
            {
                paragraph.Arrange();
            }
            return paragraph;
        }

        /// <summary>
        /// Consumes changes until one is refused, leaving the refused change as Current so it opens
        /// the next paragraph.
        /// </summary>
        private ChangeParagraph CollectParagraph()
        {
            ChangeParagraph paragraph = new ChangeParagraph();
            while (this.changes.Current != null)
            {
                if (!paragraph.TryAdd(this.changes.Current))
                {
                    break;
                }
                this.changes.MoveNext();
            }
            return ((paragraph.WordsAdded > 0) ? paragraph : null);
        }

        /// <summary>
        /// The first paragraph is moved down only when its top is more than four line heights below
        /// the page top, and then by one extra line height. Each later paragraph is placed so that
        /// its top sits one of the previous paragraph's line heights past the previous bottom.
        /// </summary>
        private ImGearRectangle ArrangePage(List<ChangeParagraph> paragraphs, ImGearRectangle pageBox)
        {
            BlockLayout previous = null;
            foreach (ChangeParagraph paragraph in paragraphs)
            {
                if (previous == null)
                {
                    float margin = paragraph.Layout.LineHeight * 4f;
                    float offsetY = (pageBox.Top - margin) - paragraph.Layout.Top;
                    if (offsetY > 0f)
                    {
                        paragraph.Offset(0f, offsetY - paragraph.Layout.LineHeight);
                    }
                }
                else
                {
                    float gap = previous.Bottom - paragraph.Layout.Top;
                    paragraph.Offset(0f, gap - previous.LineHeight);
                }
                previous = paragraph.Layout;
            }
            // If the last bottom falls within four line heights of zero, every paragraph is
            // shifted and the page top is raised. For example, with LineHeight 10 and Bottom 15,
            // the shift is -25, so all paragraphs move by +25 and Top grows by 25.
            if (previous != null)
            {
                float bottomMargin = previous.LineHeight * 4f;
                if (previous.Bottom < bottomMargin)
                {
                    float shift = previous.Bottom - bottomMargin;
                    foreach (ChangeParagraph paragraph in paragraphs)
                    {
                        paragraph.Offset(0f, -shift);
                    }
                    pageBox.Top -= (int) shift;
                }
            }
            foreach (ChangeParagraph paragraph in paragraphs)
            {
                this.layouts.Add(paragraph.Layout);
            }
            return pageBox;
        }
    }
}

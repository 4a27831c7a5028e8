/*
 * Collects consecutive changed words into one paragraph while they still fit the block shape on
 * the old side, the new side, or both, depending on each word's change type. After collection,
 * Arrange computes a leading space for the first word and reflows every word's box into the
 * new-side layout, or into the old-side layout if the new side is empty. It then rebuilds Layout
 * from the moved boxes. Layout stays null until Arrange runs, so Offset and the other Layout users
 * depend on that order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using ImageGear.Core;
using ImageGear.Comparison;

namespace A
{
    internal class ChangeParagraph
    {
        private int wordsAdded;
        internal string Markup = "";
        private List<MatchingElement> words = new List<MatchingElement>();
        /// <summary>
        /// Set only by RebuildLayout, which means after Arrange.
        /// </summary>
        internal BlockLayout Layout;
        private BlockLayout newLayout = new BlockLayout();
        private BlockLayout oldLayout = new BlockLayout();

        public ChangeParagraph()
        {
        }

        /// <summary>
        /// Taken from the first collected word, or -1 when nothing has been collected.
        /// </summary>
        internal int PageNumber => (this.words.Count > 0) ? this.words[0].Element.PageNumber : -1;

        internal int WordsAdded
        {
            get => this.wordsAdded;
            private set => this.wordsAdded = value;
        }

        internal string GetText()
        {
            StringBuilder builder = new StringBuilder(0x3e8);
            foreach (MatchingElement current in this.words)
            {
                builder.Append(StringTerms.Get(468) + (current.Element as TextItem).Text + StringTerms.Get(471));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Reflows the words into the new-side block whenever it received at least one word.
        /// </summary>
        internal void Arrange()
        {
            this.InitFirstSpacing();
            if (this.newLayout.WordsCount > 0)
            {
                this.FlowInto(this.newLayout);
            }
            else
            {
                this.FlowInto(this.oldLayout);
            }
        }

        /// <summary>
        /// Moves every word box and the rebuilt Layout by the same amount, which keeps them
        /// consistent.
        /// </summary>
        internal void Offset(float offsetX, float offsetY)
        {
            foreach (MatchingElement current in this.words)
            {
                RectangleF bBox = current.Element.BBox;
                bBox.Offset(offsetX, offsetY);
                current.Element.BBox = bBox;
            }
            this.Layout.Offset(offsetX, offsetY);
        }

        internal bool TryAdd(MatchingElement word)
        {
            float num;
            bool flag = this.Accepts(word, out num);
            if (flag)
            {
                word.SpaceBefore = num;
                this.words.Add(word);
                this.WordsAdded++;
            }
            return flag;
        }

        /// <summary>
        /// A first word with no measured gap gets an indent relative to its block's left edge. The
        /// old block is used for type A on a multi-line old side; otherwise the new block is used
        /// if it spans several lines.
        /// </summary>
        private void InitFirstSpacing()
        {
            if (this.WordsAdded > 0 && (this.words[0].SpaceBefore == float.NegativeInfinity))
            {
                if ((this.words[0].Type == MatchingElement.ChangeType.A) && (this.oldLayout.LinesCount > 1))
                {
                    this.words[0].SpaceBefore = this.words[0].Element.BBox.Left - this.oldLayout.Left;
                }
                else if (this.newLayout.LinesCount > 1)
                {
                    this.words[0].SpaceBefore = this.words[0].NewBBox.Left - this.newLayout.Left;
                }
            }
        }

        /// <summary>
        /// Replays the already accepted words into a fresh layout, using old boxes for types A and
        /// C or new boxes for types B and C.
        /// </summary>
        private BlockLayout BuildSideLayout(bool oldSide)
        {
            BlockLayout layout = new BlockLayout();
            foreach (MatchingElement current in this.words)
            {
                float num;
                if (oldSide && (current.Type == MatchingElement.ChangeType.A || current.Type == MatchingElement.ChangeType.C))
                {
                    layout.TryAdd(current.Element.BBox, out num);
                }
                else if (!oldSide && (current.Type == MatchingElement.ChangeType.B || current.Type == MatchingElement.ChangeType.C))
                {
                    layout.TryAdd(current.NewBBox, out num);
                }
            }
            return layout;
        }

        private void RebuildLayout()
        {
            this.Layout = new BlockLayout();
            foreach (MatchingElement current in this.words)
            {
                float num;
                this.Layout.TryAdd(current.Element.BBox, out num);
            }
        }

        /// <summary>
        /// Places words left to right from layout.Left. A word wraps when its right end would pass
        /// Right plus two average spacings. For example, with Left 50, Right 300 and spacing 4, a
        /// word wraps once n + width + space exceeds 308. The line index times LineHeight sets each
        /// row below layout.Top.
        /// </summary>
        private void FlowInto(BlockLayout layout)
        {
            int num = 0;
            float n = layout.Left;
            foreach (MatchingElement current in this.words)
            {
                float width = current.Element.BBox.Width;
                float height = current.Element.BBox.Height;
                float spaceBefore = current.SpaceBefore;
                if (spaceBefore == float.NegativeInfinity)
                {
                    spaceBefore = layout.AverageWordSpacing;
                }
                // The first word on a wrapped row gets no leading space; on the first row this
                // applies only when the layout has at most one line.
                if ((n == layout.Left) && ((num > 0) || (layout.LinesCount <= 1)))
                {
                    spaceBefore = 0f;
                }
                float num5 = width + spaceBefore;
                if ((n + num5) > (layout.Right + (layout.AverageWordSpacing * 2f)))
                {
                    num++;
                    n = layout.Left;
                    spaceBefore = 0f;
                }
                current.Element.BBox = new RectangleF(n + spaceBefore, layout.Top - ((num + 1) * layout.LineHeight), width, height);
                n += num5;
            }
            this.RebuildLayout();
        }

        /// <summary>
        /// Type A is tested only on the old side and type B only on the new side. Type C must fit
        /// both sides.
        /// </summary>
        private bool Accepts(MatchingElement word, out float spaceBefore)
        {
            spaceBefore = float.NegativeInfinity;
            if (word.Type == MatchingElement.ChangeType.A)
            {
                RectangleF bBox = word.Element.BBox;
                return this.oldLayout.TryAdd(bBox, out spaceBefore);
            }
            if (word.Type == MatchingElement.ChangeType.B)
            {
                RectangleF newBBox = word.NewBBox;
                return this.newLayout.TryAdd(newBBox, out spaceBefore);
            }
            if (word.Type == MatchingElement.ChangeType.C)
            {
                float oldSpace;
                RectangleF rectangleF = word.Element.BBox;
                bool fitsOld = this.oldLayout.TryAdd(rectangleF, out oldSpace);
                rectangleF = word.NewBBox;
                float newSpace;
                bool fitsNew = this.newLayout.TryAdd(rectangleF, out newSpace);
                if (fitsNew && (this.newLayout.WordsCount == 1) && !fitsOld)
                {
                    this.newLayout = new BlockLayout();
                }
                if (fitsNew)
                {
                    spaceBefore = oldSpace;
                }
                if (fitsOld && (spaceBefore == float.NegativeInfinity))
                {
                    spaceBefore = newSpace;
                }
                // A type C word may already have been added to one side. Both side layouts are
                // therefore rebuilt from the accepted words, which removes the rejected box.
                if (!(fitsNew && fitsOld))
                {
                    this.oldLayout = this.BuildSideLayout(true);
                    this.newLayout = this.BuildSideLayout(false);
                }
                return (fitsNew && fitsOld);
            }
            return false;
        }
    }
}

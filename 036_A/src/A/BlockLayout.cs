/*
 * Groups word rectangles into one text block and tracks its bounding extents, its line count, its
 * word count and the horizontal gaps between words on the same line. Callers feed boxes in reading
 * order through TryAdd. Each box is checked against the previously accepted box: it either
 * continues that line, starts the next line or is refused. The accumulated figures feed LineHeight
 * and AverageWordSpacing, which other code uses to lay words back out.
 */
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using ImageGear.Comparison;

namespace A
{
    internal class BlockLayout
    {
        /// <summary>
        /// Running total and count of the gaps between consecutive words on the same line, averaged
        /// by AverageWordSpacing.
        /// </summary>
        private float spacingSum;
        private int spacingCount;
        /// <summary>
        /// Bottoms of the first and latest line, recorded by AddLine, from which LineHeight derives
        /// a per-line pitch.
        /// </summary>
        private float lastLineBottom;
        private float firstLineBottom;
        /// <summary>
        /// Null until the first box is accepted; every later box is compared against this one.
        /// </summary>
        private RectangleF? lastBox;
        /// <summary>
        /// Block extents, kept as the minimum Left, maximum Right, maximum Top and minimum Bottom
        /// over all accepted boxes.
        /// </summary>
        private float left;
        private float right;
        private float top;
        private float bottom;
        private int linesCount;
        private int wordsCount;

        public BlockLayout()
        {
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringTerms.Get(494));
            builder.Append((((int) this.left)).ToString(CultureInfo.InvariantCulture) + StringTerms.Get(10));
            builder.Append((((int) this.top)).ToString(CultureInfo.InvariantCulture) + StringTerms.Get(10));
            builder.Append((((int) this.right)).ToString(CultureInfo.InvariantCulture) + StringTerms.Get(10));
            builder.Append((((int) this.bottom)).ToString(CultureInfo.InvariantCulture));
            builder.Append(StringTerms.Get(497));
            builder.Append(StringTerms.Get(500) + this.LinesCount.ToString(CultureInfo.InvariantCulture));
            builder.Append(StringTerms.Get(503) + this.WordsCount.ToString(CultureInfo.InvariantCulture));
            return builder.ToString();
        }

        /// <summary>
        /// For a single line, the block's own height scaled by 96/72 is returned; otherwise the
        /// spread between first and last line bottoms is divided by the number of line gaps. For
        /// example, bottoms 700 and 676 over 3 lines give (700 - 676) / 2 = 12.
        /// </summary>
        public float LineHeight
        {
            get
            {
                float num = 0f;
                if (this.WordsCount == 0)
                {
                    num = 0f;
                }
                if (this.LinesCount == 1)
                {
                    num = ((this.top - this.bottom) / 72f) * 96f;
                }
                else
                {
                    num = (this.firstLineBottom - this.lastLineBottom) / (this.LinesCount - 1);
                }
                return num;
            }
        }

        public float Bottom =>
            this.bottom;

        public float Left =>
            this.left;

        public int LinesCount
        {
            get => 
                this.linesCount;
            private set => 
                this.linesCount = value;
        }

        public float Right =>
            this.right;

        public float Top =>
            this.top;

        public int WordsCount
        {
            get => 
                this.wordsCount;
            private set => 
                this.wordsCount = value;
        }

        /// <summary>
        /// Mean gap between adjacent words on a line, or 0 when no same-line pair has been added.
        /// For example, a spacingSum of 12 over 4 gaps gives 3.
        /// </summary>
        public float AverageWordSpacing
        {
            get
            {
                if (this.spacingCount <= 0)
                {
                    return 0f;
                }
                return (this.spacingSum / ((float) this.spacingCount));
            }
        }

        /// <summary>
        /// Shifts only the stored extents; line bottoms and the last box stay where they were.
        /// </summary>
        internal void Offset(float offsetX, float offsetY)
        {
            this.left += offsetX;
            this.right += offsetX;
            this.top += offsetY;
            this.bottom += offsetY;
        }

        /// <summary>
        /// The first box is always accepted. A later box is accepted if it continues the current
        /// line or, failing that, starts a new one. spaceBefore stays negative infinity unless the
        /// box continues a line.
        /// </summary>
        internal bool TryAdd(RectangleF box, out float spaceBefore)
        {
            spaceBefore = float.NegativeInfinity;
            bool flag = false;
            bool flag2 = false;
            if (this.lastBox.HasValue)
            {
                bool flag3 = this.ContinuesLine(box, out spaceBefore);
                if (!flag3)
                {
                    flag2 = this.StartsNewLine(box);
                }
                flag = flag3 || flag2;
            }
            else
            {
                flag = true;
            }
            if (flag)
            {
                this.Add(box, flag2);
            }
            return flag;
        }

        /// <summary>
        /// A box starts a new line when it begins no further right than the previous box's right
        /// edge, has a smaller Bottom, and its Top lies strictly between 0 and 1.5 line heights
        /// from the previous Top. For example, with LineHeight 12 a Top drop of 12 passes, because
        /// it falls inside (0, 18).
        /// </summary>
        private bool StartsNewLine(RectangleF box)
        {
            float num = this.LineHeight;
            if (num == 0f)
            {
                // No pitch is known yet, so 1.4 times the current block height is used as the line
                // height.
                num = (this.top - this.bottom) * 1.4f;
            }
            float num2 = this.lastBox.Value.Top - box.Top;
            return (((box.Left <= this.lastBox.Value.Right) && (box.Bottom < this.lastBox.Value.Bottom)) && ((num2 < (num * 1.5)) && (num2 > 0f)));
        }

        /// <summary>
        /// Runs before WordsCount is incremented, so a zero count here means this is the block's
        /// first line.
        /// </summary>
        private void AddLine(RectangleF box)
        {
            this.LinesCount++;
            this.lastLineBottom = box.Bottom;
            if (this.WordsCount == 0)
            {
                this.firstLineBottom = this.lastLineBottom;
            }
        }

        /// <summary>
        /// The box must not start left of the previous box nor end left of its right edge. Its Top
        /// must exceed the previous Bottom and its Bottom must be below the previous Top. When all
        /// of these hold, the horizontal gap becomes spaceBefore.
        /// </summary>
        private bool ContinuesLine(RectangleF box, out float spaceBefore)
        {
            spaceBefore = float.NegativeInfinity;
            if (!this.lastBox.HasValue)
            {
                return false;
            }
            bool continues = (box.Left >= this.lastBox.Value.Left) && (box.Right >= this.lastBox.Value.Right) && (box.Top > this.lastBox.Value.Bottom) && (box.Bottom < this.lastBox.Value.Top);
            if (continues)
            {
                spaceBefore = box.Left - this.lastBox.Value.Right;
            }
            return continues;
        }

        /// <summary>
        /// The first box sets the extents directly and opens line one. Later boxes widen the
        /// extents and either open a new line or add their gap to the spacing statistics.
        /// </summary>
        private void Add(RectangleF box, bool newLine)
        {
            if (this.WordsCount == 0)
            {
                this.left = box.Left;
                this.right = box.Right;
                this.top = box.Top;
                this.bottom = box.Bottom;
                this.AddLine(box);
            }
            else
            {
                if (this.left > box.Left)
                {
                    this.left = box.Left;
                }
                if (this.right < box.Right)
                {
                    this.right = box.Right;
                }
                if (this.top < box.Top)
                {
                    this.top = box.Top;
                }
                if (this.bottom > box.Bottom)
                {
                    this.bottom = box.Bottom;
                }
                if (newLine)
                {
                    this.AddLine(box);
                }
                else
                {
                    // This reads lastBox before it is replaced below, so the gap measured is the
                    // one to the preceding word.
                    this.spacingSum += box.Left - this.lastBox.Value.Right;
                    this.spacingCount++;
                }
            }
            this.lastBox = new RectangleF?(box);
            this.WordsCount++;
        }
    }
}

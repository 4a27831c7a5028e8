using System.Windows.Forms;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Cleans dark borders up to the given sizes (pixels) from the page edges.
    /// </summary>
    public class BorderRemoval : ProcessingDialog
    {
        private readonly NumericUpDown left;
        private readonly NumericUpDown right;
        private readonly NumericUpDown top;
        private readonly NumericUpDown bottom;
        private readonly NumericUpDown minLinesNum;
        private readonly NumericUpDown minLineWidth;

        public BorderRemoval(MainForm mainForm)
            : base(mainForm, "Border Removal")
        {
            left = AddField("Max left border:", 0, 10000, 100, 0);
            right = AddField("Max right border:", 0, 10000, 100, 0);
            top = AddField("Max top border:", 0, 10000, 100, 0);
            bottom = AddField("Max bottom border:", 0, 10000, 100, 0);
            minLinesNum = AddField("Min lines in block:", 0, 10000, 0, 0);
            minLineWidth = AddField("Min line width in block:", 0, 10000, 0, 0);
        }

        protected override void Apply()
        {
            ImGearIC.CleanBorders(mainForm.igPageDestination, new ImGearICBorderOptions((int)left.Value, (int)right.Value,
                (int)top.Value, (int)bottom.Value, (int)minLinesNum.Value, (int)minLineWidth.Value));
        }
    }
}

using System.Windows.Forms;
using ImageGear.Processing;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Filters the working copy with a median over the given neighbourhood (odd sizes).
    /// </summary>
    public class Median : ProcessingDialog
    {
        private readonly NumericUpDown neighborhoodWidth;
        private readonly NumericUpDown neighborhoodHeight;

        public Median(MainForm mainForm)
            : base(mainForm, "Median Filter")
        {
            neighborhoodWidth = AddField("Neighborhood width:", 1, 99, 3, 0);
            neighborhoodHeight = AddField("Neighborhood height:", 1, 99, 3, 0);
        }

        protected override void Apply()
        {
            ImGearRasterProcessing.FilterWithMedian(mainForm.igPageDestination, (int)neighborhoodWidth.Value, (int)neighborhoodHeight.Value);
        }
    }
}

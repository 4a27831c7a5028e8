using System.Windows.Forms;
using ImageGear.Processing;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Removes speckles with the given neighbourhood (odd sizes).
    /// </summary>
    public class Despeckle : ProcessingDialog
    {
        private readonly NumericUpDown neighborhoodWidth;
        private readonly NumericUpDown neighborhoodHeight;

        public Despeckle(MainForm mainForm)
            : base(mainForm, "Despeckle")
        {
            neighborhoodWidth = AddField("Neighborhood width:", 1, 99, 7, 0);
            neighborhoodHeight = AddField("Neighborhood height:", 1, 99, 7, 0);
        }

        protected override void Apply()
        {
            ImGearRasterProcessing.Despeckle(mainForm.igPageDestination, (int)neighborhoodWidth.Value, (int)neighborhoodHeight.Value);
        }
    }
}

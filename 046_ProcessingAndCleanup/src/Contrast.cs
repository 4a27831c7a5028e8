using System.Windows.Forms;
using ImageGear.Processing;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Adjusts the contrast of the working copy (0 to 2; brightness 0 and gamma 1 left as they are).
    /// </summary>
    public class Contrast : ProcessingDialog
    {
        private readonly NumericUpDown contrast;

        public Contrast(MainForm mainForm)
            : base(mainForm, "Contrast")
        {
            contrast = AddField("Contrast (0 - 2):", 0, 2, 1, 1);
        }

        protected override void Apply()
        {
            ImGearRasterProcessing.AdjustContrast(mainForm.igPageDestination, (double)contrast.Value, 0.0, 1.0);
        }
    }
}

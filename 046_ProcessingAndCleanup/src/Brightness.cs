using System.Windows.Forms;
using ImageGear.Processing;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Raises or lowers the pixel values of the working copy (contrast and gamma left at 1).
    /// </summary>
    public class Brightness : ProcessingDialog
    {
        private readonly NumericUpDown brightness;

        public Brightness(MainForm mainForm)
            : base(mainForm, "Brightness")
        {
            brightness = AddField("Brightness:", -255, 255, 0, 0);
        }

        protected override void Apply()
        {
            ImGearRasterProcessing.AdjustContrast(mainForm.igPageDestination, 1.0, (double)brightness.Value, 1.0);
        }
    }
}

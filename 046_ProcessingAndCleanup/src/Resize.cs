using System.Windows.Forms;
using ImageGear.Processing;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Resizes the working copy to the given width and height.
    /// </summary>
    public class Resize : ProcessingDialog
    {
        private readonly NumericUpDown width;
        private readonly NumericUpDown height;

        public Resize(MainForm mainForm)
            : base(mainForm, "Resize")
        {
            width = AddField("Width (pixels):", 1, 65535, mainForm.igPageDestination.DIB.Width, 0);
            height = AddField("Height (pixels):", 1, 65535, mainForm.igPageDestination.DIB.Height, 0);
        }

        protected override void Apply()
        {
            ImGearProcessing.Resize(mainForm.igPageDestination, (int)width.Value, (int)height.Value, new ImGearNoneInterpolationOptions());
        }
    }
}

using System.Windows.Forms;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Removes punch holes (diameters in millimetres).
    /// </summary>
    public class HoleRemoval : ProcessingDialog
    {
        private readonly ImGearICPunchHoleOptions options = new ImGearICPunchHoleOptions();
        private readonly NumericUpDown minDiameter;
        private readonly NumericUpDown maxDiameter;
        private readonly NumericUpDown accuracy;

        public HoleRemoval(MainForm mainForm)
            : base(mainForm, "Hole Removal")
        {
            minDiameter = AddField("Min diameter (mm):", 0, 100, (decimal)options.MinDiameter, 1);
            maxDiameter = AddField("Max diameter (mm):", 0, 100, (decimal)options.MaxDiameter, 1);
            accuracy = AddField("Accuracy (%):", 0, 100, options.Accuracy, 0);
        }

        protected override void Apply()
        {
            options.MinDiameter = (double)minDiameter.Value;
            options.MaxDiameter = (double)maxDiameter.Value;
            options.Accuracy = (int)accuracy.Value;
            ImGearIC.RemovePunchHoles(mainForm.igPageDestination, options);
        }
    }
}

using System.Windows.Forms;
using ImageGear.Processing;
using ImageGear.Processing.ImageClean;

namespace ProcessingAndCleanup
{
    /// <summary>
    /// Removes dotted lines (dot diameters in millimetres, horizontal lines).
    /// </summary>
    public class RemoveDotLines : ProcessingDialog
    {
        private readonly ImGearICDotLineOptions options = new ImGearICDotLineOptions();
        private readonly NumericUpDown minDiameter;
        private readonly NumericUpDown maxDiameter;
        private readonly NumericUpDown minNumber;

        public RemoveDotLines(MainForm mainForm)
            : base(mainForm, "Remove Dot Lines")
        {
            minDiameter = AddField("Min diameter (mm):", 0, 100, (decimal)options.MinDiameter, 1);
            maxDiameter = AddField("Max diameter (mm):", 0, 100, (decimal)options.MaxDiameter, 1);
            minNumber = AddField("Min number of dots:", 1, 1000, options.MinNumber, 0);
        }

        protected override void Apply()
        {
            options.MinDiameter = (double)minDiameter.Value;
            options.MaxDiameter = (double)maxDiameter.Value;
            options.MinNumber = (int)minNumber.Value;
            ImGearIC.RemoveDotLines(mainForm.igPageDestination, options);
        }
    }
}

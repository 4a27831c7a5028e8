using System;
using System.Windows.Forms;
using ImageGear;
using ImageGear.Evaluation;
using ImageGear.Formats;

namespace AddWatermarkToImage
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
			// Visual styles and the text rendering default must be set before any window is
			// created.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			// Initialize the single entry point to Evaluation Library
			ImGearEvaluationManager.Initialize();

			// You may remove this line in your project! It is for SDK only.
			ImGearEvaluationManager.Mode = ImGearEvaluationMode.Automatic;

			// You must call this method before using any Common Formats or Format Suite Developer Functions.
			ImageGear.Formats.ImGearCommonFormats.Initialize();

			// RGBA TIFF support
			ImGearFileFormats.Filters.Get(ImGearFormats.TIFF).Parameters.GetByName("AllowRGBASaving").Value = true;

			Application.Run(new MainForm());
		}
    }
}

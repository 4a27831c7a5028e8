using System;
using System.IO;
using System.Windows.Forms;
using ImageGear.Core;
using ImageGear.Evaluation;
using ImageGear.Formats;

namespace ImageConversion
{
    static class Program
    {
        /// <summary>
        /// Shows the TIFF settings dialog for the image given as the first argument (or for a
        /// 512 x 512 image when none is given or it does not load) and prints the chosen settings.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            int sourceWidth = 512;
            int sourceHeight = 512;
            if (args.Length > 0)
            {
                ImGearEvaluationManager.Initialize();
                ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
                ImGearCommonFormats.Initialize();
                try
                {
                    using (Stream stream = new FileStream(args[0], FileMode.Open, FileAccess.Read))
                    {
                        ImGearPage page = ImGearFileFormats.LoadPage(stream, 0);
                        sourceWidth = page.DIB.Width;
                        sourceHeight = page.DIB.Height;
                    }
                }
                catch (ImGearException e)
                {
                    Console.WriteLine("Could not load {0} ({1}); using {2} x {3}.", args[0], e.Message, sourceWidth, sourceHeight);
                }
            }

            using (TIFParametersForm form = new TIFParametersForm(sourceHeight, sourceWidth))
            {
                Application.Run(form);
                if (!form.DialogResultedInOK)
                {
                    Console.WriteLine("Cancelled.");
                    return;
                }
                Console.WriteLine("Compression: {0}", form.CompressionMethod);
                Console.WriteLine("Strip mode: {0}", form.StripMode);
                Console.WriteLine("Tile size: {0} x {1}", form.TileWidth, form.TileHeight);
                Console.WriteLine("Tile count: {0} x {1}", form.TileHCount, form.TileVCount);
                Console.WriteLine("Conversion mode: {0}", form.SaveOptions.ConversionMode);
                Console.WriteLine("Color space: {0}", form.SaveOptions.ForceColorspace);
            }
        }
    }
}

using System;
using System.Windows.Forms;

// ImageGear references
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Windows.Forms;

namespace ConvertCADtoPDF
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both calls must come before the first form is created, as Windows Forms requires.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MainForm());
        }
    }
}

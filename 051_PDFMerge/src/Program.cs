using System;
using System.Windows.Forms;
using ImageGear.Formats.PDF;

namespace PDFMerge
{
  static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      try
      {
        Application.Run(new MainForm());
      }
      finally
      {
        // Runs even if the form throws, and pairs with ImGearPDF.Initialize in MainForm.OnLoad.
        ImGearPDF.Terminate();
      }
    }
  }
}

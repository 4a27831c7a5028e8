using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ImageGear.Evaluation;
using ImageGear.Formats;
using ImageGear.Formats.PDF;

namespace AcroForms
{
  static class Program
  {
    /// <summary>
    /// Starts the PDF support, runs the main form and releases the PDF support when it closes.
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      ImGearEvaluationManager.Initialize();
      ImGearEvaluationManager.Mode = ImGearEvaluationMode.Watermark;
      ImGearCommonFormats.Initialize();
      ImGearFileFormats.Filters.Insert(0, ImGearPDF.CreatePDFFormat());
      ImGearPDF.Initialize();
      try
      {
        Application.Run(new MainForm());
      }
      finally
      {
        ImGearPDF.Terminate();
      }
    }

    /// <summary>
    /// Compares two colours by their ARGB value only (a named colour equals the same unnamed
    /// one).
    /// </summary>
    public static bool ColorEquals(Color first, Color second)
    {
      return first.ToArgb() == second.ToArgb();
    }

    /// <summary>
    /// Parses a number as the panel shows it (current culture).
    /// </summary>
    public static bool DoubleTryParse(string text, out double value)
    {
      return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
    }

    public static double DoubleParse(string text)
    {
      return double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture);
    }
  }
}

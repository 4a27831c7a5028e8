using System;
using System.Windows.Forms;

namespace AddWatermarkToPDFPage
{
	static class Program
	{
		/// <summary>
		/// Entry point for the Add Watermark to PDF Page demo
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			try
			{
				// Run blocks until the main form closes; the finally block then releases PDF
				// support even if Run throws.
				Application.Run(new MainForm());
			}
			finally
			{
                // release the PDF support
                Snippets.TerminateImageGearPDF();
            }
		}
	}
}

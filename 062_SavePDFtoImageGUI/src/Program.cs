/*
 * Runs MainForm as the main window on an STA thread after enabling visual styles.
 */
using System;
using System.Windows.Forms;

namespace SavePDFtoImageGUI
{
	internal static class Program
	{

		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new SavePDFtoImageGUI.MainForm());
		}
	}
}

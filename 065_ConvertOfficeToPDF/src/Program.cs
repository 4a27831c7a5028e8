using System;
using System.Windows.Forms;

namespace ConvertOfficeToPDF
{
	static class Program
	{
		/// <summary>
		/// Opens the main form.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}
	}
}

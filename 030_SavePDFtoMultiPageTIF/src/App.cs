namespace SavePDFtoMultiPageTIF
{
	using System.Windows;

	using ImageGear.Core;
	using ImageGear.Formats.PDF;

	public partial class App : Application
	{
		/// <summary>
		/// Called when startup.
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.StartupEventArgs"/> 
		/// instance containing the event data.</param>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);
		}

		/// <summary>
		/// Called when application exits.
		/// We need to stop PDF module to free all resources. 
		/// </summary>
		/// <param name="e">The <see cref="System.Windows.ExitEventArgs"/> 
		/// instance containing the event data.</param>
		protected override void OnExit(ExitEventArgs e)
		{
			// ImGearPDF.Initialize is called in the MainWindow constructor, so the PDF module is
			// shut down here once, when the whole application exits.
			ImGearPDF.Terminate();
			base.OnExit(e);
		}
	}
}

/*
 * Shuts down the ImageGear PDF library from the WPF application's Exit handler, so it runs once at
 * shutdown.
 */
using System.Windows;

using ImageGear.Formats.PDF;

namespace AnnotateImageAndPDF_WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private void Application_Exit(object sender, ExitEventArgs e)
        {
            ImGearPDF.Terminate();
        }
    }
}

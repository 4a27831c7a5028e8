/*
 * Runs a WPF application that opens MainWindow.xaml as its first window once Run starts the
 * message loop.
 */
using System;
using System.Windows;

namespace MedicalAndDicom_WPF
{
    public class MedicalSampleApp : Application
    {
        public MedicalSampleApp()
            : base()
        {
            this.StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
        }

        /// <summary>
        /// WPF needs the UI thread to be single-threaded apartment, or creating windows throws.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            MedicalSampleApp app = new MedicalSampleApp();
            app.Run();
        }
    }
}

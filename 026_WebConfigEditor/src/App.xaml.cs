using System.Windows;
using WebConfigEditor.ViewModels;
using WebConfigEditor.Views;

namespace WebConfigEditor
{
    /// <summary>
    /// Starts on the main view; MainViewModel needs its window, so the view is made here.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            MainView view = new MainView();
            view.DataContext = new MainViewModel(view);
            view.Show();
        }
    }
}

/*
 * Second page for a file data provider; it edits two provider settings and writes each change
 * straight into the provider object. Back rebuilds the first page from the same configuration,
 * provider and pending configuration. OK imports the pending configuration's data providers into
 * the edited configuration when one exists, then opens the data provider list for the edited
 * configuration. Each command shows its next window before closing this one.
 */
using System.Windows;
using System.Windows.Input;
using WebConfigEditor.Commands;
using WebConfigEditor.Models;
using WebConfigEditor.ViewModels.Slots;
using WebConfigEditor.Views;

namespace WebConfigEditor.ViewModels
{
    public class FileProvider2ViewModel : DataProviderSlotViewModel
    {
        private Window view;
        private WebConfiguration configuration;
        private FileDataProvider provider;
        /// <summary>
        /// When null, OK imports nothing and relies on the setters having changed the provider
        /// object directly.
        /// </summary>
        private WebConfiguration newConfiguration;

        private DelegateCommand backButtonClickCommand;
        private DelegateCommand okButtonClickCommand;

        public FileProvider2ViewModel(Window view, WebConfiguration configuration, FileDataProvider provider, WebConfiguration newConfiguration)
            : base(view, null, configuration, provider)
        {
            this.view = view;
            this.configuration = configuration;
            this.provider = provider;
            this.newConfiguration = newConfiguration;
        }

        public string ArtStorageRootPath
        {
            get { return this.provider.ArtStorageRootPath; }
            set
            {
                // Setters write through immediately, so edits also survive a trip back to the
                // first page.
                this.provider.ArtStorageRootPath = value;
                this.OnPropertyChanged("ArtStorageRootPath");
            }
        }

        public string ArtFileNameFormat
        {
            get { return this.provider.ArtFileNameFormat; }
            set
            {
                this.provider.ArtFileNameFormat = value;
                this.OnPropertyChanged("ArtFileNameFormat");
            }
        }

        public ICommand BackButtonClickCommand
        {
            get { return this.backButtonClickCommand ?? (this.backButtonClickCommand = new DelegateCommand(this.ExecuteBack, this.CanExecuteBack)); }
        }

        public ICommand OkButtonClickCommand
        {
            get { return this.okButtonClickCommand ?? (this.okButtonClickCommand = new DelegateCommand(this.ExecuteOk, this.CanExecuteOk)); }
        }

        private bool CanExecuteBack() { return true; }
        /// <summary>
        /// No import here; the same provider object goes back, so the first page shows the current
        /// values.
        /// </summary>
        private void ExecuteBack()
        {
            FileProvider1View window = new FileProvider1View();
            FileProvider1ViewModel dataContext = new FileProvider1ViewModel(window, this.configuration, this.provider, this.newConfiguration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteOk() { return true; }
        private void ExecuteOk()
        {
            // Adds the pending providers to the edited configuration before the list is built from
            // it, so the list includes them.
            if (this.newConfiguration != null)
            {
                this.configuration.DataProviders.Import(this.newConfiguration.DataProviders);
            }

            DataProvidersView window = new DataProvidersView();
            // The list gets only the edited configuration, so the provider and pending
            // configuration are not passed on past this point.
            DataProvidersViewModel dataContext = new DataProvidersViewModel(window, this.configuration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }
    }
}

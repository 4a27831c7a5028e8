/*
 * Third page for a SQL data provider; it edits the art connection string name, read and update
 * commands, data field and field parameter settings. Each setter writes through to the provider
 * with a change notification. The constructor lists connection string names for a selector behind
 * a blank first choice and, unlike page two, adds no defaults. Back returns to page two. OK
 * imports the pending configuration's data providers into the edited configuration when one
 * exists, then opens the data provider list. Manage opens the connection string list modally and
 * closes this window once that dialog ends.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using WebConfigEditor.Commands;
using WebConfigEditor.Models;
using WebConfigEditor.ViewModels.Slots;
using WebConfigEditor.Views;

namespace WebConfigEditor.ViewModels
{
    public class SqlProvider3ViewModel : DataProviderSlotViewModel
    {
        private Window view;
        private WebConfiguration configuration;
        private SqlDataProvider provider;
        private WebConfiguration newConfiguration;

        private DelegateCommand backButtonClickCommand;
        private DelegateCommand okButtonClickCommand;
        private DelegateCommand manageButtonClickCommand;

        /// <summary>
        /// Filled once in the constructor; names added through Manage show up because the list's
        /// Back builds a new page.
        /// </summary>
        private ObservableCollection<string> connectionStrings;

        public SqlProvider3ViewModel(Window view, WebConfiguration configuration, SqlDataProvider provider, WebConfiguration newConfiguration)
            : base(view, null, configuration, provider)
        {
            this.view = view;
            this.configuration = configuration;
            this.provider = provider;
            this.newConfiguration = newConfiguration;

            this.ConnectionStrings = new ObservableCollection<string>();
            // A null collection leaves the list empty with no blank choice; an empty collection
            // yields just the blank.
            if (this.configuration.ConnectionStrings != null)
            {
                this.ConnectionStrings.Add(string.Empty);
                foreach (ConnectionString connectionString in this.configuration.ConnectionStrings)
                {
                    this.ConnectionStrings.Add(connectionString.Name);
                }
            }
        }

        public ObservableCollection<string> ConnectionStrings
        {
            get { return this.connectionStrings; }
            private set { this.connectionStrings = value; }
        }

        /// <summary>
        /// Stored in a separate provider property from page two's ConnectionStringName, so the two
        /// can name different entries.
        /// </summary>
        public string ArtConnectionStringName
        {
            get { return this.provider.ArtConnectionStringName; }
            set
            {
                this.provider.ArtConnectionStringName = value;
                this.OnPropertyChanged("ArtConnectionStringName");
            }
        }

        public string ArtReadCommand
        {
            get { return this.provider.ArtReadCommand; }
            set
            {
                this.provider.ArtReadCommand = value;
                this.OnPropertyChanged("ArtReadCommand");
            }
        }

        public string ArtReadCommandType
        {
            get { return this.provider.ArtReadCommandType; }
            set
            {
                this.provider.ArtReadCommandType = value;
                this.OnPropertyChanged("ArtReadCommandType");
            }
        }

        public string ArtUpdateCommand
        {
            get { return this.provider.ArtUpdateCommand; }
            set
            {
                this.provider.ArtUpdateCommand = value;
                this.OnPropertyChanged("ArtUpdateCommand");
            }
        }

        public string ArtUpdateParameter
        {
            get { return this.provider.ArtUpdateParameter; }
            set
            {
                this.provider.ArtUpdateParameter = value;
                this.OnPropertyChanged("ArtUpdateParameter");
            }
        }

        public string ArtUpdateCommandType
        {
            get { return this.provider.ArtUpdateCommandType; }
            set
            {
                this.provider.ArtUpdateCommandType = value;
                this.OnPropertyChanged("ArtUpdateCommandType");
            }
        }

        public string ArtDataField
        {
            get { return this.provider.ArtDataField; }
            set
            {
                this.provider.ArtDataField = value;
                this.OnPropertyChanged("ArtDataField");
            }
        }
        /// <summary>
        /// Only text that converts to int reaches this setter through a WPF binding.
        /// </summary>
        public int ArtFieldParameterLength
        {
            get { return this.provider.ArtFieldParameterLength; }
            set
            {
                this.provider.ArtFieldParameterLength = value;
                this.OnPropertyChanged("ArtFieldParameterLength");
            }
        }

        public string ArtFieldParameterDatabaseType
        {
            get { return this.provider.ArtFieldParameterDatabaseType; }
            set
            {
                this.provider.ArtFieldParameterDatabaseType = value;
                this.OnPropertyChanged("ArtFieldParameterDatabaseType");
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

        public ICommand ManageButtonClickCommand
        {
            get { return this.manageButtonClickCommand ?? (this.manageButtonClickCommand = new DelegateCommand(this.ExecuteManage, this.CanExecuteManage)); }
        }

        private bool CanExecuteBack() { return true; }
        /// <summary>
        /// Returns to page two with the same provider object, so edits made here are kept.
        /// </summary>
        private void ExecuteBack()
        {
            SqlProvider2View window = new SqlProvider2View();
            SqlProvider2ViewModel dataContext = new SqlProvider2ViewModel(window, this.configuration, this.provider, this.newConfiguration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteOk() { return true; }
        /// <summary>
        /// The only import point on the SQL path; earlier pages only change the provider object.
        /// </summary>
        private void ExecuteOk()
        {
            if (this.newConfiguration != null)
            {
                this.configuration.DataProviders.Import(this.newConfiguration.DataProviders);
            }

            DataProvidersView window = new DataProvidersView();
            // Built from the edited configuration alone, after the import, so new providers appear
            // in the list.
            DataProvidersViewModel dataContext = new DataProvidersViewModel(window, this.configuration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteManage() { return true; }
        /// <summary>
        /// The list opens modally, so this method waits until that window closes before closing
        /// this page.
        /// </summary>
        private void ExecuteManage()
        {
            ConnectionStringsView window = new ConnectionStringsView();
            // false makes the list's Back build a fresh SqlProvider3 page, which re-reads the
            // names, including any just added.
            ConnectionStringsViewModel dataContext = new ConnectionStringsViewModel(window, this.configuration, this.provider, this.newConfiguration, false);
            window.DataContext = dataContext;
            bool? dialogResult = window.ShowDialog();

            // Runs after the modal list has closed; by then the list has shown its next window, so
            // closing this page does not leave the app windowless.
            this.view.Close();
        }
    }
}

/*
 * Second page for a SQL data provider; it edits the connection string name, SQL command,
 * parameters, insert command, image data field and key settings. Each setter writes through to the
 * provider and raises a change notification. The constructor builds a list of connection string
 * names for a selector, with an empty first entry, and fills the configuration with default
 * entries first when it has none. Back goes to page one, Next to page three, and Manage to the
 * connection string list with a flag that sends that list's Back here. Every command shows its
 * next window and then closes this one.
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
    public class SqlProvider2ViewModel : DataProviderSlotViewModel
    {
        private Window view;
        private WebConfiguration configuration;
        private SqlDataProvider provider;
        private WebConfiguration newConfiguration;

        private DelegateCommand backButtonClickCommand;
        private DelegateCommand nextButtonClickCommand;
        private DelegateCommand manageButtonClickCommand;

        /// <summary>
        /// Built once in the constructor; names added through Manage appear because returning from
        /// the list creates a new view model.
        /// </summary>
        private ObservableCollection<string> connectionStrings;

        public SqlProvider2ViewModel(Window view, WebConfiguration configuration, SqlDataProvider provider, WebConfiguration newConfiguration)
            : base(view, null, configuration, provider)
        {
            this.view = view;
            this.configuration = configuration;
            this.provider = provider;
            this.newConfiguration = newConfiguration;

            this.ConnectionStrings = new ObservableCollection<string>();
            // With no collection, the selector list stays empty and has no blank choice either.
            if (this.configuration.ConnectionStrings != null)
            {
                // The leading empty string gives the selector a blank choice; entries A and B
                // yield "", "A", "B".
                this.ConnectionStrings.Add(string.Empty);
                // An empty collection is filled with defaults in the edited configuration itself,
                // so opening this page alone changes it; SqlProvider3 does not do this.
                if (this.configuration.ConnectionStrings.Count == 0)
                {
                    this.configuration.ConnectionStrings.InitializeDefault();   
                }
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
        /// Stores whatever name the selector supplies, including the empty string from the blank
        /// choice.
        /// </summary>
        public string ConnectionStringName
        {
            get { return this.provider.ConnectionStringName; }
            set
            {
                this.provider.ConnectionStringName = value;
                this.OnPropertyChanged("ConnectionStringName");
            }
        }

        public string SqlCommand
        {
            get { return this.provider.SqlCommand; }
            set
            {
                this.provider.SqlCommand = value;
                this.OnPropertyChanged("SqlCommand");
            }
        }

        public string SqlParameter
        {
            get { return this.provider.SqlParameter; }
            set
            {
                this.provider.SqlParameter = value;
                this.OnPropertyChanged("SqlParameter");
            }
        }

        public string SqlCommandType
        {
            get { return this.provider.SqlCommandType; }
            set
            {
                this.provider.SqlCommandType = value;
                this.OnPropertyChanged("SqlCommandType");
            }
        }

        public string SqlInsertCommand
        {
            get { return this.provider.SqlInsertCommand; }
            set
            {
                this.provider.SqlInsertCommand = value;
                this.OnPropertyChanged("SqlInsertCommand");
            }
        }

        public string SqlImageDataParameter
        {
            get { return this.provider.SqlImageDataParameter; }
            set
            {
                this.provider.SqlImageDataParameter = value;
                this.OnPropertyChanged("SqlImageDataParameter");
            }
        }

        public string SqlInsertCommandType
        {
            get { return this.provider.SqlInsertCommandType; }
            set
            {
                this.provider.SqlInsertCommandType = value;
                this.OnPropertyChanged("SqlInsertCommandType");
            }
        }

        public bool IsSqlImageDataFieldBlobEnabled
        {
            get { return this.provider.IsSqlImageDataFieldBlobEnabled; }
            set
            {
                this.provider.IsSqlImageDataFieldBlobEnabled = value;
                this.OnPropertyChanged("IsSqlImageDataFieldBlobEnabled");
            }
        }

        public string SqlImageDataField
        {
            get { return this.provider.SqlImageDataField; }
            set
            {
                this.provider.SqlImageDataField = value;
                this.OnPropertyChanged("SqlImageDataField");
            }
        }

        /// <summary>
        /// WPF binding calls this setter only with text that converts to int, so the provider never
        /// receives unparsable input.
        /// </summary>
        public int ParameterKeyLength
        {
            get { return this.provider.ParameterKeyLength; }
            set
            {
                this.provider.ParameterKeyLength = value;
                this.OnPropertyChanged("ParameterKeyLength");
            }
        }

        public string ParameterKeySqlDatabaseType
        {
            get { return this.provider.ParameterKeySqlDatabaseType; }
            set
            {
                this.provider.ParameterKeySqlDatabaseType = value;
                this.OnPropertyChanged("ParameterKeySqlDatabaseType");
            }
        }

        public ICommand BackButtonClickCommand
        {
            get { return this.backButtonClickCommand ?? (this.backButtonClickCommand = new DelegateCommand(this.ExecuteBack, this.CanExecuteBack)); }
        }

        public ICommand NextButtonClickCommand
        {
            get { return this.nextButtonClickCommand ?? (this.nextButtonClickCommand = new DelegateCommand(this.ExecuteNext, this.CanExecuteNext)); }
        }

        public ICommand ManageButtonClickCommand
        {
            get { return this.manageButtonClickCommand ?? (this.manageButtonClickCommand = new DelegateCommand(this.ExecuteManage, this.CanExecuteManage)); }
        }

        private bool CanExecuteBack() { return true; }
        /// <summary>
        /// Goes back without importing; setters have already updated the provider, so page one sees
        /// the edits.
        /// </summary>
        private void ExecuteBack()
        {
            SqlProvider1View window = new SqlProvider1View();
            SqlProvider1ViewModel dataContext = new SqlProvider1ViewModel(window, this.configuration, this.provider, this.newConfiguration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteNext() { return true; }
        /// <summary>
        /// Moves on without importing; the import into the edited configuration happens at
        /// SqlProvider3's OK.
        /// </summary>
        private void ExecuteNext()
        {
            SqlProvider3View window = new SqlProvider3View();
            SqlProvider3ViewModel dataContext = new SqlProvider3ViewModel(window, this.configuration, this.provider, this.newConfiguration);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteManage() { return true; }
        private void ExecuteManage()
        {
            ConnectionStringsView window = new ConnectionStringsView();
            // true makes the list's Back rebuild this page, which re-reads the connection string
            // names.
            ConnectionStringsViewModel dataContext = new ConnectionStringsViewModel(window, this.configuration, this.provider, this.newConfiguration, true);
            window.DataContext = dataContext;
            window.Show();

            // The non-modal Show followed by Close hands control to the list; this page is rebuilt
            // later rather than reused.
            this.view.Close();
        }
    }
}

/*
 * Backs a window for editing one connection string's name and value, then hands control back to
 * the connection-strings list window on Back or OK. When no existing entry is passed, the
 * constructor builds a separate WebConfiguration. It fills that configuration's connection strings
 * with defaults, calls SetUniqueNames against the edited configuration's set, and edits the first
 * default entry. OK imports that default set into the edited configuration, while an existing
 * entry is edited in place by the setters. Both commands open a new ConnectionStringsView built
 * from the same configuration, provider, pending configuration and image flag, then close this
 * window.
 */
using System.Windows;
using System.Windows.Input;
using WebConfigEditor.Commands;
using WebConfigEditor.Models;
using WebConfigEditor.Views;

namespace WebConfigEditor.ViewModels
{
    public class ConnectionStringViewModel : BaseViewModel
    {
        private Window view;
        private WebConfiguration configuration;
        private ConnectionString connectionString;
        private SqlDataProvider sqlProvider;
        /// <summary>
        /// Not used here; it is carried back to the list window so the provider pages reached from
        /// there still have it.
        /// </summary>
        private WebConfiguration newConfiguration;
        /// <summary>
        /// Non-null only when the window opened without an entry; ExecuteOk treats that as the
        /// signal to import.
        /// </summary>
        private WebConfiguration defaultConfiguration;
        /// <summary>
        /// Handed on to the list view model, which uses it to pick the SQL provider page its Back
        /// command returns to.
        /// </summary>
        private bool isImageConnectionString;

        private DelegateCommand backButtonClickCommand;
        private DelegateCommand okButtonClickCommand;

        private bool isInUse;

        public ConnectionStringViewModel(Window view, WebConfiguration configuration, SqlDataProvider sqlProvider, ConnectionString connectionString, WebConfiguration newConfiguration, bool isImageConnectionString, bool isInUse)
        {
            this.view = view;
            this.configuration = configuration;
            this.connectionString = connectionString;
            this.sqlProvider = sqlProvider;
            this.newConfiguration = newConfiguration;
            this.isImageConnectionString = isImageConnectionString;
            this.IsInUse = isInUse;

            // A null entry means a new one is built in a throwaway configuration instead of the
            // edited one, so leaving by Back adds nothing.
            if (this.connectionString == null)
            {
                if (this.configuration != null)
                {
                    if (this.configuration.ConnectionStrings != null)
                    {
                        this.defaultConfiguration = new WebConfiguration();
                        if (this.defaultConfiguration.ConnectionStrings != null)
                        {
                            this.defaultConfiguration.ConnectionStrings.InitializeDefault();
                            this.defaultConfiguration.ConnectionStrings.SetUniqueNames(this.configuration.ConnectionStrings);
                            // Only the first default entry is edited, but OK imports the whole
                            // default collection.
                            this.connectionString = this.defaultConfiguration.ConnectionStrings[0];
                        }
                    }
                }
            }
        }
        public bool IsInUse
        {
            get { return this.isInUse; }
            set { this.isInUse = value; }
        }

        public bool IsNotInUse
        {
            get { return !this.IsInUse; }
        }

        public string Name
        {
            get { return this.connectionString.Name; }
            set
            {
                // Null or empty input is ignored and the current name stays.
                if (string.IsNullOrEmpty(value))
                    return;

                // A rename happens only when the edited configuration's indexer returns null for
                // the new name; otherwise the value is dropped with no notification. Example: with
                // an entry named Main present, typing Main leaves the name unchanged.
                if (this.configuration.ConnectionStrings[value] == null)
                {
                    this.connectionString.Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        public string Value
        {
            get { return this.connectionString.Value; }
            set
            {
                this.connectionString.Value = value;
                this.OnPropertyChanged("Value");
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

        private bool CanExecuteBack()
        {
            return true;
        }
        /// <summary>
        /// Leaves without importing, so a new entry built from defaults is discarded, while changes
        /// to an existing entry are kept because the setters already wrote them.
        /// </summary>
        private void ExecuteBack()
        {
            ConnectionStringsView window = new ConnectionStringsView();
            ConnectionStringsViewModel dataContext = new ConnectionStringsViewModel(window, this.configuration, this.sqlProvider, this.newConfiguration, this.isImageConnectionString);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteOk()
        {
            return true;
        }
        /// <summary>
        /// Only a new entry needs importing; an existing entry already holds its edits.
        /// </summary>
        private void ExecuteOk()
        {
            if (this.defaultConfiguration != null)
            {
                this.configuration.ConnectionStrings.Import(this.defaultConfiguration.ConnectionStrings);
            }

            // The next window is shown before this one closes, so a window stays open under WPF's
            // default shutdown-on-last-window mode.
            ConnectionStringsView window = new ConnectionStringsView();
            ConnectionStringsViewModel dataContext = new ConnectionStringsViewModel(window, this.configuration, this.sqlProvider, this.newConfiguration, this.isImageConnectionString);
            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }
    }
}

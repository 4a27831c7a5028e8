/*
 * Lists the edited configuration's connection strings as one slot view model per entry and routes
 * navigation from that list. Back returns to SqlProvider2 when isImageConnectionString is true and
 * to SqlProvider3 when it is false. New opens the single-entry editor with no entry, so the editor
 * starts from defaults. Each command builds the next window and view model from the same
 * configuration, provider and pending configuration, shows it, then closes this window.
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
    public class ConnectionStringsViewModel : BaseViewModel
    {
        const string NewSqlConnectionString = "WebConfigEditor.Resources.DefaultNewSqlConnectionString.config";

        private Window view;
        private WebConfiguration configuration;
        private SqlDataProvider sqlProvider;
        private WebConfiguration newConfiguration;
        /// <summary>
        /// Picks the page Back returns to and is passed to every slot and to the editor, so they
        /// can rebuild this list with the same flag.
        /// </summary>
        private bool isImageConnectionString;

        private ObservableCollection<ConnectionStringSlotViewModel> connectionStrings;

        private DelegateCommand backButtonClickCommand;
        private DelegateCommand newButtonClickCommand;

        public ConnectionStringsViewModel(Window view, WebConfiguration configuration, SqlDataProvider sqlProvider, WebConfiguration newConfiguration, bool isImageConnectionString)
        {
            this.view = view;
            this.configuration = configuration;
            this.sqlProvider = sqlProvider;
            this.newConfiguration = newConfiguration;
            this.isImageConnectionString = isImageConnectionString;

            this.ConnectionStrings = new ObservableCollection<ConnectionStringSlotViewModel>();
            // A null collection gives an empty list instead of an error.
            if (this.configuration.ConnectionStrings != null)
            {
                foreach (ConnectionString connectionString in this.configuration.ConnectionStrings)
                {
                    this.AddSlot(connectionString);
                }
            }
        }

        public ObservableCollection<ConnectionStringSlotViewModel> ConnectionStrings
        {
            get { return this.connectionStrings; }
            private set { this.connectionStrings = value; }
        }

        public ICommand BackButtonClickCommand
        {
            get { return this.backButtonClickCommand ?? (this.backButtonClickCommand = new DelegateCommand(this.ExecuteBack, this.CanExecuteBack)); }
        }

        public ICommand NewButtonClickCommand
        {
            get { return this.newButtonClickCommand ?? (this.newButtonClickCommand = new DelegateCommand(this.ExecuteNew, this.CanExecuteNew)); }
        }

        /// <summary>
        /// Wraps one entry in a slot that also receives this window and this view model along with
        /// the shared state. Adding to the ObservableCollection raises a change notification, so a
        /// bound list shows the new slot.
        /// </summary>
        public void AddSlot(ConnectionString connectionString)
        {

            ConnectionStringSlotViewModel slot = new ConnectionStringSlotViewModel(this.view, this, this.configuration, connectionString, this.sqlProvider, this.newConfiguration, this.isImageConnectionString);
            this.ConnectionStrings.Add(slot);
        }

        private bool CanExecuteBack() { return true; }
        private void ExecuteBack()
        {
            Window window = null;
            BaseViewModel dataContext = null;

            // SqlProvider2's Manage command passes true and SqlProvider3's passes false, so Back
            // returns to whichever page opened this list.
            if (this.isImageConnectionString)
            {
                window = new SqlProvider2View();
                dataContext = new SqlProvider2ViewModel(window, this.configuration, this.sqlProvider, this.newConfiguration);
            }
            else
            {
                window = new SqlProvider3View();
                dataContext = new SqlProvider3ViewModel(window, this.configuration, this.sqlProvider, this.newConfiguration);
            }

            window.DataContext = dataContext;
            window.Show();

            this.view.Close();
        }

        private bool CanExecuteNew() { return true; }
        /// <summary>
        /// Passes null for the entry and false for in-use, which makes the editor create a new
        /// entry from defaults that is added only through its OK.
        /// </summary>
        private void ExecuteNew()
        {
            ConnectionStringView window = new ConnectionStringView();
            ConnectionStringViewModel dataContext = new ConnectionStringViewModel(window, this.configuration, this.sqlProvider, null, this.newConfiguration, this.isImageConnectionString, false);
            window.DataContext = dataContext;
            window.Show();

            // Closing after Show keeps at least one window open during the switch.
            this.view.Close();
        }
    }
}

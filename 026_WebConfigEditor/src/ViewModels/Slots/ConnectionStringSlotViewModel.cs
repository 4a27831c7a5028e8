/*
 * Backs one row of the connection string list and forwards Name and Value to the wrapped
 * ConnectionString, raising change notifications. The constructor marks the string as in use when
 * any SqlDataProvider in the current or the new configuration refers to its name through
 * ConnectionStringName or ArtConnectionStringName; this flag is worked out once and not refreshed.
 * The first button opens the editor window for this connection string and closes the list window.
 * The second button clones, renames and adds a copy and asks the parent view model for a new row.
 * The third removes the string from the configuration and the row from the parent's list.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// ConnectionStringSlotViewModel
    /// </summary>
    public class ConnectionStringSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        /// <summary>
        /// Closed after another window has been opened from this row.
        /// </summary>
        private Window _parentView;
        /// <summary>
        /// Gets the new row after cloning and loses this row on delete.
        /// </summary>
        private ConnectionStringsViewModel _parentViewModel;
        private WebConfiguration _configuration;
        /// <summary>
        /// Its XML element lives in the configuration document, so edits through this row change
        /// the configuration directly.
        /// </summary>
        private ConnectionString _connectionString;
        private SqlDataProvider _sqlProvider;
        /// <summary>
        /// May be null; when set, its providers also count in the in-use check and it is passed on
        /// to the editor.
        /// </summary>
        private WebConfiguration _newConfiguration;
        /// <summary>
        /// Only passed through to the editor window.
        /// </summary>
        private bool _isImageConnectionString;
        /// <summary>
        /// Backing field for IsInUse, set in the constructor.
        /// </summary>
        private bool _isUsed;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="parentViewModel">ViewModel окна</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        /// <param name="connectionString">Строка соединения</param>
        /// <param name="sqlProvider">ПД использующий строку соединения</param>
        /// <param name="newConfiguration">Новая конфигурация</param>
        /// <param name="isImageConnectionString">Строка соединения для дополнительной БД с графикой</param>
        public ConnectionStringSlotViewModel(
            Window parentView,
            ConnectionStringsViewModel parentViewModel,
            WebConfiguration configuration,
            ConnectionString connectionString,
            SqlDataProvider sqlProvider,
            WebConfiguration newConfiguration,
            bool isImageConnectionString)
        {
            this._parentView = parentView;
            this._parentViewModel = parentViewModel;
            this._configuration = configuration;
            this._connectionString = connectionString;
            this._sqlProvider = sqlProvider;
            this._newConfiguration = newConfiguration;
            this._isImageConnectionString = isImageConnectionString;

            // Проверка использования строки соединения
            if (this._configuration != null && this._configuration.DataProviders != null)
            {
                // Non-SQL providers become null through the "as" cast and are skipped; the loop
                // stops at the first reference found.
                foreach (var item in this._configuration.DataProviders)
                {
                    var provider = item as SqlDataProvider;
                    if (provider != null && connectionString != null)
                    {
                        if (provider.ConnectionStringName == connectionString.Name ||
                            provider.ArtConnectionStringName == connectionString.Name)
                        {
                            this.IsInUse = true;
                            break;
                        }
                    }
                }
            }

            // Checked independently of the first loop, so a reference from either configuration
            // sets the flag.
            if (this._newConfiguration != null && this._newConfiguration.DataProviders != null)
            {
                foreach (var item in this._newConfiguration.DataProviders)
                {
                    var provider = item as SqlDataProvider;
                    if (provider != null && connectionString != null)
                    {
                        if (provider.ConnectionStringName == connectionString.Name ||
                            provider.ArtConnectionStringName == connectionString.Name)
                        {
                            this.IsInUse = true;
                            break;
                        }
                    }
                }
            }
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Флаг использования строки соединения
        /// </summary>
        public bool IsInUse
        {
            get
            {
                // The setter raises no change notification, so bindings see only the value set in
                // the constructor.
                return this._isUsed;
            }
            set
            {
                this._isUsed = value;
            }
        }

        /// <summary>
        /// Флаг неиспользования строки соединения
        /// </summary>
        public bool IsNotInUse
        {
            get
            {
                // Always the opposite of IsInUse and also without notification.
                return (!this.IsInUse);
            }
        }

        /// <summary>
        /// Название
        /// </summary>
        public string Name
        {
            get
            {
                return this._connectionString.Name;
            }
            set
            {
                // Требуется для корректной работы утилиты
                if (this._configuration.ConnectionStrings[value] == null)
                {
                    // Reached only when no connection string in the configuration already has the
                    // new name; e.g. renaming "A" to an existing "B" does nothing and raises no
                    // notification, and setting the current name finds itself and is skipped too.
                    this._connectionString.Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Значение
        /// </summary>
        public string Value
        {
            get
            {
                return this._connectionString.Value;
            }
            set
            {
                // Value has no uniqueness or format check and is written straight to the
                // attribute.
                this._connectionString.Value = value;
                this.OnPropertyChanged("Value");
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            var view = new ConnectionStringView();
            // The in-use flag is passed so that the editor gets the value computed in the
            // constructor.
            var viewModel = new ConnectionStringViewModel(
                view,
                this._configuration,
                this._sqlProvider,
                this._connectionString,
                this._newConfiguration,
                this._isImageConnectionString,
                this.IsInUse);
            view.DataContext = viewModel;
            view.Show();
            // The new window is shown before this one closes.
            this._parentView.Close();
        }

        /// <summary>
        /// Обработка нажатия кнопки клонирования
        /// </summary>
        public override void Button2Click()
        {
            // Clone returns object, so the cast restores the type; the copy's element has no
            // parent yet.
            var newNode = (this._connectionString.Clone() as ConnectionString);
            // The copy gets a unique name before it is added, e.g. cloning "Main" yields "Main -
            // копия 2", so the lookup by name never finds two matches.
            newNode.SetUniqueName(this._configuration.ConnectionStrings);
            // Add appends the copy's element to the connectionStrings section of the document.
            this._configuration.ConnectionStrings.Add(newNode);
            this._parentViewModel.AddSlot(newNode);
        }

        /// <summary>
        /// Обработка нажатия кнопки удаления
        /// </summary>
        public override void Button3Click()
        {
            // The model is updated first, then the row; the in-use flag does not block deleting
            // here.
            this._configuration.ConnectionStrings.Remove(this._connectionString);
            this._parentViewModel.ConnectionStrings.Remove(this);
        }
        #endregion
    }
}

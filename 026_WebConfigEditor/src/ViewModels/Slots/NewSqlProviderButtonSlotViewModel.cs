/*
 * Menu entry that prepares a new SQL data provider in a separate scratch WebConfiguration, names
 * it uniquely among the current providers, and shows its description. The first button imports the
 * scratch providers, then applies the default connection strings to the current configuration and
 * reopens the provider list. The second opens the SQL provider editor for the scratch provider and
 * passes the scratch configuration along. The scratch configuration exists only when the current
 * configuration and its providers were present at construction, and both buttons depend on it.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// NewButtonSlotViewModel
    /// </summary>
    public class NewSqlProviderButtonSlotViewModel : MenuSlotViewModel
    {
        #region Константы
        private const string ТемплейтXmlПоУмолчанию =
            "WebConfigEditor.Resources.DefaultNewSqlProvider.config";
        private const string СтрокаСоединенияПоУмолчанию =
            "WebConfigEditor.Resources.DefaultNewSqlConnectionString.config";
        #endregion

        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;
        /// <summary>
        /// Scratch configuration holding only the new provider until import; null when the
        /// constructor's checks fail.
        /// </summary>
        private WebConfiguration _newConfiguration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public NewSqlProviderButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Добавить базу";

            if (configuration != null && configuration.DataProviders != null)
            {
                this._newConfiguration = new WebConfiguration();
                if (this._newConfiguration.DataProviders != null)
                {
                    // The provider at index 0 is taken as the new one right after
                    // InitializeDefault, so that call must leave at least one provider.
                    this._newConfiguration.DataProviders.InitializeDefault(DataProviderType.Sql);
                    var newDataProvider = this._newConfiguration.DataProviders[0];

                    // Checked against the providers it will be imported into, e.g. a taken default
                    // name becomes its " - копия 2" variant.
                    newDataProvider.SetUniqueName(this._configuration.DataProviders);
                    this.Description = newDataProvider.Description;
                }
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            // Needs the scratch configuration from the constructor.
            this._configuration.DataProviders.Import(this._newConfiguration.DataProviders);
            if (this._configuration != null && this._configuration.ConnectionStrings != null)
            {
                // InitializeDefault applies the default connection strings to the document and
                // reloads; wrappers already listed are kept and only names not yet present are
                // added.
                this._configuration.ConnectionStrings.InitializeDefault();
            }

            var view = new DataProvidersView();
            var viewModel = new DataProvidersViewModel(view, this._configuration);
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }

        /// <summary>
        /// Обработка нажатия кнопки клонирования
        /// </summary>
        public override void Button2Click()
        {
            var view = new SqlProvider1View();
            // Unlike the first button, this path does not add the default connection strings here,
            // and the "as" cast gives null for a non-SQL scratch provider.
            var viewModel = new SqlProvider1ViewModel(
                view,
                this._configuration,
                (this._newConfiguration.DataProviders[0] as SqlDataProvider),
                this._newConfiguration);
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

/*
 * Menu entry that prepares a new file data provider in a separate scratch WebConfiguration, names
 * it uniquely among the current configuration's providers, and shows its description. The first
 * button imports the scratch providers into the current configuration and reopens the provider
 * list. The second opens the file provider editor for the scratch provider and passes the scratch
 * configuration along. The scratch configuration exists only when the current configuration and
 * its providers were present at construction, and both buttons depend on it.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// NewButtonSlotViewModel
    /// </summary>
    public class NewFileProviderButtonSlotViewModel : MenuSlotViewModel
    {
        #region Константы
        private const string ТемплейтXmlПоУмолчанию =
            "WebConfigEditor.Resources.DefaultNewFileProvider.config";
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
        public NewFileProviderButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Добавить навигатор";

            if (configuration != null && configuration.DataProviders != null)
            {
                this._newConfiguration = new WebConfiguration();
                if (this._newConfiguration.DataProviders != null)
                {
                    // The provider at index 0 is taken as the new one right after
                    // InitializeDefault, so that call must leave at least one provider.
                    this._newConfiguration.DataProviders.InitializeDefault(DataProviderType.File);
                    var newDataProvider = this._newConfiguration.DataProviders[0];

                    // Checked against the providers it will be imported into, so a taken default
                    // name gets a numbered copy suffix.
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
            // Needs the scratch configuration; afterwards the list window is rebuilt over the
            // current configuration.
            this._configuration.DataProviders.Import(this._newConfiguration.DataProviders);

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
            var view = new FileProvider1View();
            // The "as" cast gives null if the scratch provider is not a FileDataProvider.
            var viewModel = new FileProvider1ViewModel(
                view,
                this._configuration,
                (this._newConfiguration.DataProviders[0] as FileDataProvider),
                this._newConfiguration);
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

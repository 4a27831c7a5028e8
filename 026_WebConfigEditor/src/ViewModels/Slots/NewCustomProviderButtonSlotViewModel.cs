/*
 * Menu entry that prepares a new custom data provider in a separate scratch WebConfiguration,
 * gives it a name unique among the current configuration's providers, and shows its description.
 * The first button imports the scratch providers into the current configuration and reopens the
 * provider list. The second button opens the custom provider editor for the scratch provider and
 * passes the scratch configuration along. The scratch configuration is built only when the current
 * configuration and its provider collection exist, and both buttons depend on it.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// NewButtonSlotViewModel
    /// </summary>
    public class NewCustomProviderButtonSlotViewModel : MenuSlotViewModel
    {
        #region Константы
        private const string ТемплейтXmlПоУмолчанию =
            "WebConfigEditor.Resources.DefaultNewCustomProvider.config";
        #endregion

        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;
        /// <summary>
        /// Scratch configuration holding only the new provider until it is imported; it stays null
        /// when the constructor's checks fail.
        /// </summary>
        private WebConfiguration _newConfiguration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public NewCustomProviderButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Добавить тип";
            // Hides the add button for this slot in the menu template.
            base.AddButtonVisibility = Visibility.Hidden;

            if (configuration != null && configuration.DataProviders != null)
            {
                this._newConfiguration = new WebConfiguration();
                if (this._newConfiguration.DataProviders != null)
                {
                    // The code takes index 0 as the new provider right after InitializeDefault, so
                    // that call must leave at least one provider.
                    this._newConfiguration.DataProviders.InitializeDefault(DataProviderType.Custom);
                    var newDataProvider = this._newConfiguration.DataProviders[0];

                    // The name is checked against the providers that the new one will be imported
                    // into, e.g. a default name already present gets " - копия 2" added.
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
            // Needs the scratch configuration from the constructor; after the import the provider
            // list window is rebuilt over the current configuration.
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
            var view = new CustomProviderView();
            // The scratch configuration goes along as the last argument, unlike editing an
            // existing provider, which passes null.
            var viewModel = new CustomProviderViewModel(
                view,
                this._configuration,
                this._newConfiguration.DataProviders[0],
                this._newConfiguration);
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

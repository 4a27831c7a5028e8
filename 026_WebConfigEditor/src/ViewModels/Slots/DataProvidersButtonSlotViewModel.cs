/*
 * Menu entry to the data provider list; its description sums up the provider count and default
 * provider name, taken once when it is built. Clicking opens the providers window with a fresh
 * view model over the same configuration and closes the current window.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// DataProvidersButtonSlotViewModel
    /// </summary>
    public class DataProvidersButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public DataProvidersButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Источники данных";
            // The description stays empty when there is no configuration or provider collection.
            this.Description = string.Empty;

            if (configuration != null && configuration.DataProviders != null)
            {
                // Example: three providers with default "Main" give "Количество типов: 3." and, on
                // a second line, "Тип по умолчанию: Main"; later changes do not update this text.
                this.Description += "Количество типов: " + configuration.DataProviders.Count + ".";
                this.Description += "\r\nТип по умолчанию: " + configuration.DataProviders.DefaultProvider;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            var view = new DataProvidersView();
            var viewModel = new DataProvidersViewModel(view, this._configuration);
            // DataContext is set before Show so the bindings resolve when the window first
            // renders.
            view.DataContext = viewModel;
            view.Show();
            // The new window is opened before this one closes.
            this._parentView.Close();
        }
        #endregion
    }
}

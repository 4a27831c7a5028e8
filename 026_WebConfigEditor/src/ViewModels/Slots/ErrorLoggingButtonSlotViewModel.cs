/*
 * Menu entry to the error logging settings; its description shows the error level and log folder,
 * taken once when it is built. Clicking opens the error logging window over the same configuration
 * and closes the current window.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// ErrorLoggingButtonSlotViewModel
    /// </summary>
    public class ErrorLoggingButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public ErrorLoggingButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Анализ ошибок";
            // Stays empty when there is no configuration or no error logging section.
            this.Description = string.Empty;

            if (configuration != null && configuration.ErrorLogging != null)
            {
                // The level is shown through ToString, and the log folder follows on a second
                // line, split by "\r\n".
                this.Description += "Уровень ошибок: " + configuration.ErrorLogging.ErrorLevel.ToString() + ".";
                this.Description += "\r\n" + "Папка журналов: " + configuration.ErrorLogging.LogFile;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            var view = new ErrorLoggingView();
            var viewModel = new ErrorLoggingViewModel(view, this._configuration);
            // DataContext is set before Show, and the current window closes only once the new one
            // is up.
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

/*
 * Menu entry to the server settings; its description shows the documents-per-portion count and the
 * component and graphics folders, taken once when it is built. Clicking opens the services window
 * over the same configuration and closes the current window.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// ServicesButtonSlotViewModel
    /// </summary>
    public class ServicesButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public ServicesButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Сервера";
            // Stays empty when there is no configuration or no services section.
            this.Description = string.Empty;

            if (configuration != null)
            {
                if (configuration.Services != null)
                {
                    // Example: values 10, "bin" and "pdf" give three lines "Док. в порции: 10.",
                    // "Папка компонентов: bin." and "Папка графических файлов: pdf", joined by
                    // "\r\n".
                    this.Description += "Док. в порции: " + configuration.Services.MaxThreadsPerControl + ".";
                    this.Description += "\r\n" + "Папка компонентов: " + configuration.Services.BinDirectory + ".";
                    this.Description += "\r\n" + "Папка графических файлов: " + configuration.Services.PdfDirectory;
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
            var view = new ServicesView();
            var viewModel = new ServicesViewModel(view, this._configuration);
            // DataContext is set before Show, and the current window closes only after the new one
            // is up.
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

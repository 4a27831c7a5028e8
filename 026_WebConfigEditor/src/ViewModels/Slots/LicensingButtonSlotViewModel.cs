/*
 * Menu entry to the licensing settings; its description shows the license type and LPT code, taken
 * once when it is built. Clicking opens the licensing window over the same configuration and
 * closes the current window.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// LicensingButtonSlotViewModel
    /// </summary>
    public class LicensingButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private Window _parentView;
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public LicensingButtonSlotViewModel(Window parentView, WebConfiguration configuration)
        {
            this._parentView = parentView;
            this._configuration = configuration;

            this.Title = "Лицензия";
            // Stays empty when there is no configuration or no licensing section.
            this.Description = string.Empty;

            if (configuration != null)
            {
                if (configuration.Licensing != null)
                {
                    // The license type is shown through ToString, and the code on the next line is
                    // read from SolutionName.
                    this.Description += "Тип лицензии: " + configuration.Licensing.LicenseType.ToString() + ".";
                    this.Description += "\r\n" + "LPT-код: " + configuration.Licensing.SolutionName;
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
            var view = new LicensingView();
            var viewModel = new LicensingViewModel(view, this._configuration);
            // DataContext is set before Show, and the current window closes only after the new one
            // is up.
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }
        #endregion
    }
}

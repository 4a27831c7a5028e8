/*
 * Menu entry that asks for a target file and hands the chosen stream to the configuration's
 * Export.
 */
using System.IO;
using System.Windows;
using WebConfigEditor.Helpers;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// ExportToButtonSlotViewModel
    /// </summary>
    public class ExportToButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public ExportToButtonSlotViewModel(WebConfiguration configuration)
        {
            this._configuration = configuration;

            this.Title = "Экспорт";
            this.Description = "Экспортировать конфигурацию WEB-сервера в указанный файл";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            // A null stream means no file was chosen; "using" accepts null and the stream is
            // disposed after Export.
            using (Stream stream = FileDialog.Save())
            {
                if (stream != null)
                {
                    // Configuration must not be null; the constructor stores whatever it was given
                    // without a check.
                    this._configuration.Export(stream);
                }
            }
        }
        #endregion
    }
}

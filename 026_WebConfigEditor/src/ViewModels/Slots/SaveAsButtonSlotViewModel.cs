/*
 * Menu entry that asks for a target file and writes the configuration into the chosen stream with
 * Save.
 */
using System.IO;
using System.Windows;
using WebConfigEditor.Helpers;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// SaveAsButtonSlotViewModel
    /// </summary>
    public class SaveAsButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public SaveAsButtonSlotViewModel(WebConfiguration configuration)
        {
            this._configuration = configuration;

            this.Title = "Сохранить как..";
            this.Description = "Сохранить конфигурацию WEB-сервера в указанный файл";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            // A null stream means no file was chosen; "using" accepts null and disposes the stream
            // after saving.
            using (Stream stream = FileDialog.Save())
            {
                if (stream != null)
                {
                    // The configuration must not be null, since the constructor stores it without
                    // a check.
                    this._configuration.Save(stream);
                }
            }
        }
        #endregion
    }
}

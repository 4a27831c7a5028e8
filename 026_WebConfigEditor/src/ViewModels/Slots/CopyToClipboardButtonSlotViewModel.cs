/*
 * Menu entry that puts the whole configuration's Xml text on the system clipboard; when no
 * configuration was given, the click does nothing.
 */
using System.Windows;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// CopyToClipboardButtonSlotViewModel
    /// </summary>
    public class CopyToClipboardButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public CopyToClipboardButtonSlotViewModel(WebConfiguration configuration)
        {
            this._configuration = configuration;

            this.Title = "Скопировать";
            this.Description = "Копировать в буфер обмена конфигурацию WEB-сервера";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            if (this._configuration != null)
            {
                // Clipboard.SetText rejects a null string, so Xml must be non-null at this point.
                Clipboard.SetText(this._configuration.Xml);
            }
        }
        #endregion
    }
}

/*
 * Menu entry that saves the configuration back to the file it came from, or asks for a file when
 * it has no file name. If opening or writing the known file fails, the user is asked whether to
 * pick another file instead; answering No leaves nothing saved.
 */
using System.IO;
using System.Windows;
using WebConfigEditor.Helpers;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// SaveButtonSlotViewModel
    /// </summary>
    public class SaveButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private WebConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public SaveButtonSlotViewModel(WebConfiguration configuration)
        {
            this._configuration = configuration;

            this.Title = "Сохранить";
            this.Description = "Сохранить конфигурацию WEB-сервера";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            // A null file name takes the branch below that always asks for a file.
            if (this._configuration.FileName != null)
            {
                try
                {
                    // FileMode.Create creates the file or truncates an existing one before Save
                    // writes to it.
                    using (var stream = new FileStream(
                        this._configuration.FileName,
                        FileMode.Create,
                        FileAccess.ReadWrite,
                        FileShare.ReadWrite))
                    {
                        this._configuration.Save(stream);
                    }
                }
                catch
                {
                    // Any exception from opening or writing lands here, not only missing write
                    // permission.
                    var result = MessageBox.Show(
                        "Невозможно сохранить указанный файл." +
                        "\r\nУбедитесь в наличии прав доступа на запись." +
                        "\r\n\r\n" +
                        "Хотите указать другой файл для сохранения?",
                        "Ошибка сохранения файла",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Error);
                    // Yes opens the save dialog; a cancelled dialog returns null and nothing is
                    // saved.
                    if (result == MessageBoxResult.Yes)
                    {
                        using (Stream stream = FileDialog.Save())
                        {
                            if (stream != null)
                            {
                                this._configuration.Save(stream);
                            }
                        }
                    }
                }
            }
            else
            {
                // Same path as SaveAs: a null stream from a cancelled dialog skips saving.
                using (Stream stream = FileDialog.Save())
                {
                    if (stream != null)
                    {
                        this._configuration.Save(stream);
                    }
                }
            }
        }
        #endregion
    }
}

/*
 * Menu entry that lets the user pick a configuration file, parses it into a WebConfiguration,
 * records it among recent configurations and opens the configuration window, closing the current
 * one. XML and argument errors from reading are shown as warnings and leave the current window
 * open; other exceptions are not caught here.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Xml;
using WebConfigEditor.Helpers;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// OpenButtonSlotViewModel
    /// </summary>
    public class OpenButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        private Window _parentView;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        public OpenButtonSlotViewModel(Window parentView)
        {
            this._parentView = parentView;

            this.Title = "Открыть";
            this.Description = "Открыть уже существующую конфигурацию WEB-сервера";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            try
            {
                // A null stream means no file was chosen, and nothing happens.
                using (Stream stream = FileDialog.Open())
                {
                    if (stream != null)
                    {
                        // Parsing happens before anything else, so a faulty file neither enters
                        // the recent list nor closes the window.
                        var configuration = new WebConfiguration(stream);
                        // The file is recorded only after it has loaded without an exception.
                        LocalConfigService.PutRecentConfiguration(configuration.FileName);

                        var view = new ConfigurationView();
                        var viewModel = new ConfigurationViewModel(view, configuration);
                        view.DataContext = viewModel;
                        view.Show();
                        // Closed after the configuration window is shown.
                        this._parentView.Close();
                    }
                }
            }
            catch (XmlException exc)
            {
                // The warning joins a fixed heading with the exception message; the user can only
                // confirm.
                MessageBoxResult result = MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}", "Ошибка чтения файла.\r\n\r\n", exc.Message),
                    string.Empty,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (ArgumentException exc)
            {
                MessageBoxResult result = MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}", "Ошибка чтения файла.\r\n\r\n", exc.Message),
                    string.Empty,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }
        #endregion
    }
}

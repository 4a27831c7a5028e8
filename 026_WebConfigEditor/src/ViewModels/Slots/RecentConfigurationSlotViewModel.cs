/*
 * Backs one entry of the recent configurations list: it exposes the file name and a
 * LoadConfigurationCommand that opens the file from disk into the configuration window and closes
 * the current one. Unlike the menu slots it derives from BaseViewModel and builds its own command.
 * A missing file or folder leads to ProcessMissingFile, which offers to drop the entry from local
 * storage and, when the parent is a MainViewModel, from its recent list. XML and argument errors
 * are shown as warnings built from a Lexicon phrase and the exception message.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using WebConfigEditor.Commands;
using WebConfigEditor.Helpers;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// RecentConfigurationSlotViewModel
    /// </summary>
    public class RecentConfigurationSlotViewModel : BaseViewModel
    {
        #region Инициализация
        private Window _parentView;
        /// <summary>
        /// Typed broadly; only a MainViewModel parent gets its recent list updated on removal.
        /// </summary>
        private BaseViewModel _parentViewModel;
        /// <summary>
        /// Source of the file path used for opening and for removing the entry.
        /// </summary>
        private RecentConfiguration _configuration;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="parentViewModel">ViewModel окна</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        public RecentConfigurationSlotViewModel(
            Window parentView,
            BaseViewModel parentViewModel,
            RecentConfiguration configuration)
        {
            this._parentView = parentView;
            this._parentViewModel = parentViewModel;
            this._configuration = configuration;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Имя файла конфигурации
        /// </summary>
        public string FileName
        {
            get
            {
                return this._configuration.FileName;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        private void ButtonClick()
        {
            try
            {
                // FileMode.Open throws FileNotFoundException for a missing file and
                // DirectoryNotFoundException for a missing folder, both handled below;
                // FileShare.Read lets other readers keep the file open.
                using (Stream stream = new FileStream(
                    this._configuration.FileName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.Read))
                {
                    if (stream != null)
                    {
                        var view = new ConfigurationView();
                        // Unlike the open-file menu entry, loading from here does not call
                        // PutRecentConfiguration.
                        var viewModel = new ConfigurationViewModel(
                            view,
                            new WebConfiguration(stream));
                        view.DataContext = viewModel;
                        view.Show();
                        this._parentView.Close();
                    }
                }
            }
            catch (FileNotFoundException exc)
            {
                // Both missing-path cases share one handler that offers to drop the entry.
                this.ProcessMissingFile(exc);
            }
            catch (DirectoryNotFoundException exc)
            {
                this.ProcessMissingFile(exc);
            }
            catch (XmlException exc)
            {
                // The warning starts with phrase 10 of Lexicon.Фразы and is followed by the
                // exception message.
                MessageBoxResult result = MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}", Lexicon.Фразы[10], exc.Message),
                    string.Empty,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
            catch (ArgumentException exc)
            {
                MessageBoxResult result = MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture, "{0}{1}", Lexicon.Фразы[10], exc.Message),
                    string.Empty,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Обработка отсутствия файла конфигурации
        /// </summary>
        /// <param name="exc">Исключение</param>
        private void ProcessMissingFile(Exception exc)
        {
            // Phrase 3 is the format string, with the exception message as {0} and phrase 4 as
            // {1}, asked as a yes-or-no question.
            MessageBoxResult result = MessageBox.Show(
                string.Format(
                    CultureInfo.CurrentCulture,
                    Lexicon.Фразы[3],
                    exc.Message,
                    Lexicon.Фразы[4]),
                string.Empty,
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            // Answering No keeps the entry, so the same prompt returns on the next attempt.
            if (result == MessageBoxResult.Yes)
            {
                // The stored entry is removed by file name before the row is removed from the
                // window.
                LocalConfigService.RemoveRecentItem(this.FileName);

                MainViewModel parentViewModel = this._parentViewModel as MainViewModel;
                if (parentViewModel != null)
                {
                    // Removes this row from the parent's list; other parent types keep showing it
                    // until reloaded.
                    var removed = parentViewModel.RecentConfigurations.Remove(this);
                }
            }
        }

        /// <summary>
        /// Обработка правила активации управляющей кнопки
        /// </summary>
        /// <returns>Флаг активации управляющей кнопки</returns>
        private bool CanExecuteButtonClickCommand()
        {
            return true;
        }
        #endregion

        #region Команды
        /// <summary>
        /// Created on first access and then reused, so bindings always get the same command
        /// instance.
        /// </summary>
        private DelegateCommand _buttonClickCommand;

        /// <summary>
        /// Метод обработки нажатия управляющей кнопки
        /// </summary>
        public ICommand LoadConfigurationCommand
        {
            get
            {
                if (this._buttonClickCommand == null)
                {
                    // The method groups are passed straight to DelegateCommand; the availability
                    // check always allows running.
                    this._buttonClickCommand = new DelegateCommand(
                        this.ButtonClick,
                        this.CanExecuteButtonClickCommand);
                }
                return this._buttonClickCommand;
            }
        }
        #endregion
    }
}

/*
 * Menu entry that ends the editor application when clicked.
 */
using System.Windows;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// ExitButtonSlotViewModel
    /// </summary>
    public class ExitButtonSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        /// <summary>
        /// Конструктор
        /// </summary>
        public ExitButtonSlotViewModel()
        {
            this.Title = "Выход";
            this.Description = "Закрыть редактор конфигураций WEB-сервера";
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            // Application.Shutdown ends the whole WPF application, all windows included; nothing
            // is saved here first.
            Application.Current.Shutdown();
        }
        #endregion
    }
}

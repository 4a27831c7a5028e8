using System;
using System.Windows;
using System.Windows.Input;
using WebConfigEditor.Commands;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// MenuSlotViewModel
    /// </summary>
    public abstract class MenuSlotViewModel : BaseViewModel
    {
        #region Инициализация
        /// <summary>
        /// Each command is created lazily on first read and then cached, so bindings always get the
        /// same instance.
        /// </summary>
        private ICommand _btnClickCommand;
        private ICommand _btn2ClickCommand;
        private ICommand _btn3ClickCommand;
        private ICommand _btn4ClickCommand;

        /// <summary>
        /// This holds the visibility of the add button. Subclasses may hide it, as the
        /// custom-provider slot does.
        /// </summary>
        private Visibility _newSlotButtonVisibility;
        private string _title;
        private string _description;
        #endregion

        #region Свойства
        /// <summary>
        /// Видимость кнопки создания новой записи
        /// </summary>
        public Visibility AddButtonVisibility
        {
            get
            {
                return this._newSlotButtonVisibility;
            }
            set
            {
                this._newSlotButtonVisibility = value;
            }
        }

        /// <summary>
        /// Title
        /// </summary>
        public string Title
        {
            get
            {
                return this._title;
            }
            // Title and Description are set only by subclasses, usually in their constructors, and
            // raise no change notification.
            protected set
            {
                this._title = value;
            }
        }

        /// <summary>
        /// Description
        /// </summary>
        public string Description
        {
            get
            {
                return this._description;
            }
            protected set
            {
                this._description = value;
            }
        }

        /// <summary>
        /// Метод обработки нажатия левой управляющей кнопки
        /// </summary>
        public ICommand ButtonClickCommand
        {
            get
            {
                if (this._btnClickCommand == null)
                {
                    // The command runs the main action of the slot. Every slot must implement it.
                    this._btnClickCommand = new DelegateCommand(
                        this.ButtonClick,
                        new Func<bool>(this.CanExecuteButtonClickCommand));
                }
                return this._btnClickCommand;
            }
        }

        /// <summary>
        /// Метод обработки нажатия левой управляющей кнопки
        /// </summary>
        public ICommand Button2ClickCommand
        {
            get
            {
                if (this._btn2ClickCommand == null)
                {
                    // The second button runs the clone action. It does nothing unless a subclass
                    // overrides it.
                    this._btn2ClickCommand = new DelegateCommand(
                        this.Button2Click,
                        new Func<bool>(this.CanExecuteButton2ClickCommand));
                }
                return this._btn2ClickCommand;
            }
        }

        /// <summary>
        /// Метод обработки нажатия левой управляющей кнопки
        /// </summary>
        public ICommand Button3ClickCommand
        {
            get
            {
                if (this._btn3ClickCommand == null)
                {
                    // The third button runs the delete action. It does nothing unless a subclass
                    // overrides it.
                    this._btn3ClickCommand = new DelegateCommand(
                        this.Button3Click,
                        new Func<bool>(this.CanExecuteButton3ClickCommand));
                }
                return this._btn3ClickCommand;
            }
        }

        /// <summary>
        /// Метод обработки нажатия левой управляющей кнопки
        /// </summary>
        public ICommand Button4ClickCommand
        {
            get
            {
                if (this._btn4ClickCommand == null)
                {
                    // The fourth button runs an extra action, such as choosing the default
                    // provider. It does nothing unless a subclass overrides it.
                    this._btn4ClickCommand = new DelegateCommand(
                        this.Button4Click,
                        new Func<bool>(this.CanExecuteButton4ClickCommand));
                }
                return this._btn4ClickCommand;
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public abstract void ButtonClick();

        /// <summary>
        /// Обработка нажатия кнопки клонирования
        /// </summary>
        public virtual void Button2Click()
        {
            // Do nothing
        }

        /// <summary>
        /// Обработка нажатия кнопки удаления
        /// </summary>
        public virtual void Button3Click()
        {
            // Do nothing
        }

        /// <summary>
        /// Обработка нажатия кнопки дополнительного действия
        /// </summary>
        public virtual void Button4Click()
        {
            // Do nothing
        }

        /// <summary>
        /// Обработка правила активации левой управляющей кнопки
        /// </summary>
        /// <returns>Флаг активации левой управляющей кнопки</returns>
        private bool CanExecuteButtonClickCommand()
        {
            // Every button is always enabled, so availability is controlled through visibility or
            // through the handlers.
            return true;
        }

        /// <summary>
        /// Обработка правила активации левой управляющей кнопки
        /// </summary>
        /// <returns>Флаг активации левой управляющей кнопки</returns>
        private bool CanExecuteButton2ClickCommand()
        {
            return true;
        }

        /// <summary>
        /// Обработка правила активации левой управляющей кнопки
        /// </summary>
        /// <returns>Флаг активации левой управляющей кнопки</returns>
        private bool CanExecuteButton3ClickCommand()
        {
            return true;
        }

        /// <summary>
        /// Обработка правила активации левой управляющей кнопки
        /// </summary>
        /// <returns>Флаг активации левой управляющей кнопки</returns>
        private bool CanExecuteButton4ClickCommand()
        {
            return true;
        }
        #endregion
    }
}

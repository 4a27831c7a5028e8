/*
 * Backs one row of the data provider list: it exposes the provider's name, assembly, class and
 * description and whether it is the configuration's default provider. A rename is rejected when
 * another provider already has the name, and when this row is the default, DefaultProvider follows
 * the new name. The first button opens an editor chosen by provider type; the second clones the
 * provider under a unique name and adds a row; the third deletes it. The fourth makes it the
 * default. Deleting and choosing a default both call the parent's ResetActive afterwards.
 */
using System.Windows;
using WebConfigEditor.Views;
using WebConfigEditor.Models;

namespace WebConfigEditor.ViewModels.Slots
{
    /// <summary>
    /// DataProviderSlotViewModel
    /// </summary>
    public class DataProviderSlotViewModel : MenuSlotViewModel
    {
        #region Инициализация
        /// <summary>
        /// Closed once an editor window has been opened.
        /// </summary>
        private Window _parentView;
        /// <summary>
        /// Gets new rows after cloning, loses this row on delete and is told to ResetActive.
        /// </summary>
        private DataProvidersViewModel _parentViewModel;
        private WebConfiguration _configuration;
        private DataProvider _provider;
        /// <summary>
        /// Backing field for IsActive; it also decides whether a rename must update
        /// DefaultProvider.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="parentView">Окно</param>
        /// <param name="parentViewModel">ViewModel окна</param>
        /// <param name="configuration">Конфигурация WEB-сервера</param>
        /// <param name="provider">ПД</param>
        public DataProviderSlotViewModel(
            Window parentView,
            DataProvidersViewModel parentViewModel,
            WebConfiguration configuration,
            DataProvider provider)
        {
            this._parentView = parentView;
            this._parentViewModel = parentViewModel;
            this._configuration = configuration;
            this._provider = provider;

            if (configuration != null && provider != null)
            {
                // Example: with DefaultProvider "Main", only the row whose provider is named
                // "Main" starts active; when either argument is null the flag stays false.
                this._active = (provider.Name == configuration.DataProviders.DefaultProvider);
            }
            
            // The provider must not be null, since its Description is read without a check.
            this.Description = this._provider.Description;
        }
        #endregion

        #region Свойства
        /// <summary>
        /// Флаг выбора ПД по умолчанию
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this._active;
            }
            set
            {
                // Raising the notification lets a bound check mark follow changes made from
                // outside this row.
                this._active = value;
                this.OnPropertyChanged("IsActive");
            }
        }

        /// <summary>
        /// Уникальное имя
        /// </summary>
        public string Name
        {
            get
            {
                return this._provider.Name;
            }
            set
            {
                // Null or empty names are ignored, keeping the current one.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                // Требуется для корректной работы утилиты
                if (this._configuration.DataProviders[value] == null)
                {
                    // Reached only when no provider already carries the new name; setting the
                    // current name finds itself and is skipped.
                    this._provider.Name = value;
                    this.OnPropertyChanged("Name");

                    if (this._active)
                    {
                        // Without this, DefaultProvider would still hold the old name, which after
                        // the rename no provider has.
                        this._configuration.DataProviders.DefaultProvider = value;
                    }
                }
            }
        }

        /// <summary>
        /// Сборка
        /// </summary>
        public string Assembly
        {
            get
            {
                return this._provider.Assembly;
            }
            set
            {
                this._provider.Assembly = value;
                this.OnPropertyChanged("Assembly");
            }
        }

        /// <summary>
        /// Класс
        /// </summary>
        public string Class
        {
            get
            {
                return this._provider.Class;
            }
            set
            {
                this._provider.Class = value;
                this.OnPropertyChanged("Class");
            }
        }
        #endregion

        #region Реализация методов
        /// <summary>
        /// Обработка нажатия кнопки перехода
        /// </summary>
        public override void ButtonClick()
        {
            Window view = null;
            BaseViewModel viewModel = null;
            // A type other than the three cases leaves view null and the DataContext line throws;
            // the "as" casts give null when the runtime type does not match.
            switch (this._provider.ProviderType)
            {
                case DataProviderType.File:
                    view = new FileProvider1View();
                    viewModel = new FileProvider1ViewModel(
                        view,
                        this._configuration,
                        (this._provider as FileDataProvider),
                        null);
                    break;
                case DataProviderType.Sql:
                    view = new SqlProvider1View();
                    viewModel = new SqlProvider1ViewModel(
                        view,
                        this._configuration,
                        (this._provider as SqlDataProvider),
                        null);
                    break;
                case DataProviderType.Custom:
                    view = new CustomProviderView();
                    viewModel = new CustomProviderViewModel(
                        view,
                        this._configuration,
                        this._provider,
                        null);
                    break;
            }
            // DataContext is set before Show, and this window closes only after the editor is up.
            view.DataContext = viewModel;
            view.Show();
            this._parentView.Close();
        }

        /// <summary>
        /// Обработка нажатия кнопки клонирования
        /// </summary>
        public override void Button2Click()
        {
            // The copy is renamed uniquely against the configuration's providers before Add, so
            // the lookup by name stays unambiguous.
            var newNode = (this._provider.Clone() as DataProvider);
            newNode.SetUniqueName(this._configuration.DataProviders);
            this._configuration.DataProviders.Add(newNode);
            this._parentViewModel.AddSlot(newNode);
        }

        /// <summary>
        /// Обработка нажатия кнопки удаления
        /// </summary>
        public override void Button3Click()
        {
            this._configuration.DataProviders.Remove(this._provider);
            this._parentViewModel.DataProviders.Remove(this);
            // Called after the removal so the active flags are worked out without the deleted
            // provider.
            this._parentViewModel.ResetActive();
        }

        /// <summary>
        /// Обработка нажатия кнопки выбора по умолчанию
        /// </summary>
        public override void Button4Click()
        {
            // The current name becomes the default; the parent's ResetActive then refreshes the
            // rows' flags.
            this._configuration.DataProviders.DefaultProvider = this.Name;
            this._parentViewModel.ResetActive();
        }
        #endregion
    }
}

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Models = WebConfigEditor.Models;
using Commands = WebConfigEditor.Commands;
using ViewModels = WebConfigEditor.ViewModels;
using Views = WebConfigEditor.Views;

namespace WebConfigEditor.ViewModels
{
	/// <summary>
	/// Provide methods and properties for implementation of view model of Web
	/// Configuration Editor's new data providers view.
	/// </summary>
	public class NewDataProvidersViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		/// <summary>
		/// Filled once by Initialize; the order of adds is the order the buttons show.
		/// </summary>
		ObservableCollection<ViewModels.Slots.MenuSlotViewModel> _buttonSlots
			= new ObservableCollection<ViewModels.Slots.MenuSlotViewModel>();

		private Commands.DelegateCommand _backButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the NewDataProvidersViewModel class with
		/// the specified data providers and configuration view.
		/// </summary>
		/// <param name="view">
		/// A reference to data providers view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public NewDataProvidersViewModel(
			Window view,
			Models.WebConfiguration configuration)
		{
			// Must be set before Initialize, which hands both to every slot.
			_view = view;
			_configuration = configuration;

			// Initialize quick-action buttons
			this.Initialize();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the collection of button slots that are contained in
		/// the slot submenu.
		/// </summary>
		public ObservableCollection<ViewModels.Slots.MenuSlotViewModel> ButtonSlots
		{
			get { return _buttonSlots; }
		}

		#endregion

		#region Commands

		/// <summary>
		/// Gets a command instance that triggers the back button handler.
		/// </summary>
		public ICommand BackButtonClickCommand
		{
			get
			{
				// Built lazily once and cached.
				if (_backButtonClickCommand == null)
				{
					_backButtonClickCommand = new Commands.DelegateCommand(
						execute: new System.Action(this.OnBackButtonClick),
						canExecute: new System.Func<bool>(this.CanExecuteBackButtonClick));
				}

				// Command handler
				return _backButtonClickCommand;
			}
		}

		/// <summary>
		/// Defines whether the back button click command can be invoked.
		/// </summary>
		private bool CanExecuteBackButtonClick()
		{
			// Back is always enabled.
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the back button.
		/// </summary>
		private void OnBackButtonClick()
		{
			// A fresh providers page is built, so it shows the configuration's providers as they
			// are now.
			Views.DataProvidersView dataProvidersView = new Views.DataProvidersView();
			ViewModels.DataProvidersViewModel dataProvidersViewModel =
				new ViewModels.DataProvidersViewModel(dataProvidersView, _configuration);

			dataProvidersView.DataContext = dataProvidersViewModel;
			dataProvidersView.Show();

			// Closed after the next window is shown.
			_view.Close();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles initialization of the quick-action view.
		/// </summary>
		private void Initialize()
		{
			// New file system provider
			_buttonSlots.Add(new ViewModels.Slots.NewFileProviderButtonSlotViewModel(_view, _configuration));

			// New SQL Database provider
			_buttonSlots.Add(new ViewModels.Slots.NewSqlProviderButtonSlotViewModel(_view, _configuration));

			// New custom provider
			_buttonSlots.Add(new ViewModels.Slots.NewCustomProviderButtonSlotViewModel(_view, _configuration));
		}

		#endregion
	}
}

using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Commands = WebConfigEditor.Commands;
using Models = WebConfigEditor.Models;
using ViewModels = WebConfigEditor.ViewModels;
using Views = WebConfigEditor.Views;

namespace WebConfigEditor.ViewModels
{
	/// <summary>
	/// Provide methods and properties for implementation of view model of Web
	/// Configuration Editor's export view.
	/// </summary>
	public class ExportViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		/// <summary>
		/// Filled once by Initialize in display order.
		/// </summary>
		ObservableCollection<ViewModels.Slots.MenuSlotViewModel> _buttonSlots
			= new ObservableCollection<ViewModels.Slots.MenuSlotViewModel>();

		private Commands.DelegateCommand _backButtonClickCommand;
		private Commands.DelegateCommand _exitButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the ExportViewModel class with the
		/// specified export view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public ExportViewModel(
			Window view,
			Models.WebConfiguration configuration)
		{
			// Must be set before Initialize, which passes the configuration to each action slot.
			_view = view;
			_configuration = configuration;

			// Initialize quick-action buttons
			this.Initialize();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the collection of button slots that are contained in
		/// the slot submenu to the right of the view.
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
		/// Gets a command instance that triggers the exit button handler.
		/// </summary>
		public ICommand ExitButtonClickCommand
		{
			get
			{
				if (_exitButtonClickCommand == null)
				{
					_exitButtonClickCommand = new Commands.DelegateCommand(
						execute: new System.Action(this.OnExitButtonClick),
						canExecute: new System.Func<bool>(this.CanExecuteExitButtonClick));
				}

				// Command handler
				return _exitButtonClickCommand;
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
			// Going back builds a new configuration page from the same configuration object, so
			// nothing edited is lost.
			Views.ConfigurationView configurationView = new Views.ConfigurationView();
			ViewModels.ConfigurationViewModel configurationViewModel =
				new ViewModels.ConfigurationViewModel(configurationView, _configuration);

			configurationView.DataContext = configurationViewModel;
			configurationView.Show();

			_view.Close();
		}

		/// <summary>
		/// Defines whether the exit button click command can be invoked.
		/// </summary>
		private bool CanExecuteExitButtonClick()
		{
			// Exit is always enabled.
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the exit button.
		/// </summary>
		private void OnExitButtonClick()
		{
			// Only this window closes; the configuration is not saved here, so unsaved changes go
			// with it.
			_view.Close();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles initialization of the export view.
		/// </summary>
		private void Initialize()
		{
			// Add export action slots...

			// Save
			_buttonSlots.Add(new ViewModels.Slots.SaveButtonSlotViewModel(_configuration));

			// Save As
			_buttonSlots.Add(new ViewModels.Slots.SaveAsButtonSlotViewModel(_configuration));

			// Export To
			_buttonSlots.Add(new ViewModels.Slots.ExportToButtonSlotViewModel(_configuration));

			// Copy To Clipboard
			_buttonSlots.Add(new ViewModels.Slots.CopyToClipboardButtonSlotViewModel(_configuration));
		}

		#endregion
	}
}

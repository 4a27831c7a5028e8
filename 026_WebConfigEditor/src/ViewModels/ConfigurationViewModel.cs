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
	/// Configuration Editor's configuration view.
	/// </summary>
	public class ConfigurationViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// The window this view model drives; navigation handlers close it after showing the next
		/// page.
		/// </summary>
		private Window _view;
		/// <summary>
		/// The configuration being edited; every page receives this same instance, so edits made on
		/// one page are seen by the others.
		/// </summary>
		private Models.WebConfiguration _configuration;
		private ObservableCollection<ViewModels.Slots.MenuSlotViewModel> _buttonSlots
			= new ObservableCollection<ViewModels.Slots.MenuSlotViewModel>();

		/// <summary>
		/// Created on first read of NextButtonClickCommand and reused afterwards, so bindings
		/// always get the same command object.
		/// </summary>
		private Commands.DelegateCommand _nextButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the ConfigurationViewModel class with
		/// the specified configuration view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to configuration view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public ConfigurationViewModel(
			Window view,
			Models.WebConfiguration configuration)
		{
			// Store variable for active configuration in application object.
			Application.Current.Properties[OLE.Constants.USR0165] = configuration;

			// Both fields must be set before Initialize runs, because every slot is built from
			// them.
			_view = view;
			_configuration = configuration;

			// Initialize quick-menu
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
		/// Gets a command instance that triggers the next button handler.
		/// </summary>
		public ICommand NextButtonClickCommand
		{
			get
			{
				if (_nextButtonClickCommand == null)
				{
					_nextButtonClickCommand = new Commands.DelegateCommand(
						execute: new System.Action(this.OnNextButtonClick),
						canExecute: new System.Func<bool>(this.CanExecuteNextButtonClick));
				}

				// Command handler
				return _nextButtonClickCommand;
			}
		}

		/// <summary>
		/// Defines whether the next button click command can be invoked.
		/// </summary>
		private bool CanExecuteNextButtonClick()
		{
			// Next is always enabled; nothing on this page has to be valid before moving on.
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the next button.
		/// </summary>
		private void OnNextButtonClick()
		{
			// The export page is shown before this window closes, so at least one window stays
			// open during the switch.
			Views.ExportView exportView = new Views.ExportView();
			ViewModels.ExportViewModel exportViewModel =
				new ViewModels.ExportViewModel(exportView, _configuration);

			exportView.DataContext = exportViewModel;
			exportView.Show();

			// Closing here leaves the export view model as the only holder of the configuration
			// from this page.
			_view.Close();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles initialization of the quick-menu view.
		/// </summary>
		private void Initialize()
		{
			// Add quick-menu slots...

			// Error logging
			_buttonSlots.Add(new ViewModels.Slots.ErrorLoggingButtonSlotViewModel(_view, _configuration));

			// Licensing
			_buttonSlots.Add(new ViewModels.Slots.LicensingButtonSlotViewModel(_view, _configuration));

			// Services
			_buttonSlots.Add(new ViewModels.Slots.ServicesButtonSlotViewModel(_view, _configuration));

			// Data providers
			_buttonSlots.Add(new ViewModels.Slots.DataProvidersButtonSlotViewModel(_view, _configuration));
		}

		#endregion
	}
}

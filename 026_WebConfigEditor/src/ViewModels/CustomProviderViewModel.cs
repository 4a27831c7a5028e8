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
	/// Configuration Editor's data providers' custom provider view.
	/// </summary>
	public class CustomProviderViewModel : ViewModels.Slots.DataProviderSlotViewModel
	{
		#region Fields

		/// <summary>
		/// Unlike the other provider pages, the provider object is not kept here; it goes only to
		/// the base class.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		/// <summary>
		/// Non-null only in the add-provider flow; OK then merges its providers into the main
		/// configuration.
		/// </summary>
		Models.WebConfiguration _newConfiguration;

		private Commands.DelegateCommand _backButtonClickCommand;
		private Commands.DelegateCommand _okButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the CustomProviderViewModel class with
		/// the specified custom provider view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to custom provider view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		/// <param name="provider">
		/// A reference to data provider object.
		/// </param>
		public CustomProviderViewModel(Window view, Models.WebConfiguration configuration, Models.DataProvider provider, Models.WebConfiguration newConfiguration)
			: base(view, null, configuration, provider)
		{
			_view = view;
			_configuration = configuration;
			_newConfiguration = newConfiguration;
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
		/// Gets a command instance that triggers the OK button handler.
		/// </summary>
		public ICommand OkButtonClickCommand
		{
			get
			{
				if (_okButtonClickCommand == null)
				{
					_okButtonClickCommand = new Commands.DelegateCommand(
						execute: new System.Action(this.OnOkButtonClick),
						canExecute: new System.Func<bool>(this.CanExecuteOkButtonClick));
				}

				// Command handler
				return _okButtonClickCommand;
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
			Window nextView = null;
			BaseViewModel nextViewModel = null;

			// A non-null new configuration sends Back to the add-provider list; otherwise it goes
			// to the existing providers.
			if (_newConfiguration != null)
			{
				// Display new data providers view
				nextView = new Views.NewDataProvidersView();
				nextViewModel = new ViewModels.NewDataProvidersViewModel(nextView, _configuration);
			}
			else
			{
				// Display data providers view
				nextView = new Views.DataProvidersView();
				nextViewModel = new ViewModels.DataProvidersViewModel(nextView, _configuration);
			}

			// DataContext is set before Show so bindings are ready.
			nextView.DataContext = nextViewModel;
			nextView.Show();

			_view.Close();
		}

		/// <summary>
		/// Defines whether the OK button click command can be invoked.
		/// </summary>
		private bool CanExecuteOkButtonClick()
		{
			// OK is always enabled.
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the OK button.
		/// </summary>
		private void OnOkButtonClick()
		{
			// Add new data provider to configuration object
			if (_newConfiguration != null)
			{
				// The merge has to happen before the providers page is built, because that page
				// reads its slots from the configuration when constructed.
				_configuration.DataProviders.Import(_newConfiguration.DataProviders);
			}

			// Create new data providers page view
			Views.DataProvidersView dataProvidersView = new Views.DataProvidersView();
			// OK always lands on the existing providers list, whichever flow led here.
			ViewModels.DataProvidersViewModel dataProvidersViewModel =
				new ViewModels.DataProvidersViewModel(dataProvidersView, _configuration);

			dataProvidersView.DataContext = dataProvidersViewModel;
			dataProvidersView.Show();
			// Closed after the next window is shown.
			_view.Close();
		}

		#endregion
	}
}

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
	/// Configuration Editor's error logging view.
	/// </summary>
	public class ErrorLoggingViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;

		private Commands.DelegateCommand _backButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the ErrorLoggingViewModel class with
		/// the specified error logging view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to error logging view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public ErrorLoggingViewModel(Window view, Models.WebConfiguration configuration)
		{
			_view = view;
			// Both properties read through ErrorLogging, so it must be non-null when the view
			// binds.
			_configuration = configuration;
		}

		#endregion

		#region Properties

		/// <summary>	
		/// Map error level property between error logging object and the error level menu.			
		/// </summary>			
		public Models.ErrorLevel ErrorLevel
		{
			// The enum value is bound as is; the menu must hold only values of this enum.
			get { return _configuration.ErrorLogging.ErrorLevel; }
			set 
			{
				_configuration.ErrorLogging.ErrorLevel = value;
				OnPropertyChanged(OLE.Constants.USR0166);
			}
		}

		/// <summary>	
		/// Set data binding between Log File text box in error logging view
		/// and Log File property of error logging object.				
		/// </summary>			
		public string LogFile
		{
			get { return _configuration.ErrorLogging.LogFile; }
			set
			{
				// The path is stored as typed; it is not checked to exist.
				_configuration.ErrorLogging.LogFile = value;
				OnPropertyChanged(OLE.Constants.USR0167);
			}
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
			// A new configuration page is built on the same configuration object.
			Views.ConfigurationView configurationView = new Views.ConfigurationView();
			ViewModels.ConfigurationViewModel configurationViewModel =
				new ViewModels.ConfigurationViewModel(configurationView, _configuration);

			configurationView.DataContext = configurationViewModel;
			configurationView.Show();

			_view.Close();
		}

		#endregion
	}
}

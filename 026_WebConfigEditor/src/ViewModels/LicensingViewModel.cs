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
	/// Configuration Editor's licensing view.
	/// </summary>
	public class LicensingViewModel : ViewModels.BaseViewModel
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
		/// Initialize a new instance of the LicensingViewModel class with the
		/// specified licensing view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to licensing view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public LicensingViewModel(Window view, Models.WebConfiguration configuration)
		{
			_view = view;
			// Every property reads through Licensing, so it must be non-null when the view binds.
			_configuration = configuration;
		}

		#endregion

		#region Properties

		/// <summary>	
		/// Set data binding between License Type combo box in licensing view
		/// and License Type property of licensing object.				
		/// </summary>			
		public Models.LicenseType LicenseType
		{
			get { return _configuration.Licensing.LicenseType; }
			set 
			{
				// A type change may alter which key and name fields apply, so all four dependent
				// bindings are refreshed.
				_configuration.Licensing.LicenseType = value;
				OnPropertyChanged(OLE.Constants.USR0162);
				OnPropertyChanged(OLE.Constants.USR0163);
				OnPropertyChanged(OLE.Constants.USR0164);
				OnPropertyChanged(OLE.Constants.USR0165);
			 }
		}

		/// <summary>	
		/// Set data binding between License Key text box in licensing view
		/// and License Key property of licensing object.				
		/// </summary>			
		public string LicenseKey
		{
			get { return _configuration.Licensing.LicenseKey; }
			// Written through with no validation of the key text.
			set { _configuration.Licensing.LicenseKey = value; OnPropertyChanged(OLE.Constants.USR0163); }
		}

		/// <summary>	
		/// Set data binding between Solution Key text box in licensing view
		/// and Solution Key property of licensing object.				
		/// </summary>			
		public string SolutionKey
		{
			get { return _configuration.Licensing.SolutionKey; }
			set { _configuration.Licensing.SolutionKey = value; OnPropertyChanged(OLE.Constants.USR0164); }
		}

		/// <summary>	
		/// Set data binding between Solution Name text box in licensing view
		/// and Solution Name property of licensing object.				
		/// </summary>			
		public string SolutionName
		{
			get { return _configuration.Licensing.SolutionName; }
			set { _configuration.Licensing.SolutionName = value; OnPropertyChanged(OLE.Constants.USR0165); }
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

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
	/// Configuration Editor's data providers' file system provider view.
	/// </summary>
	public class FileProvider1ViewModel : ViewModels.Slots.DataProviderSlotViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor and never replaced.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		Models.FileDataProvider _fileDataProvider;
		/// <summary>
		/// Non-null only in the add-provider flow; it picks the Back target and is handed on to the
		/// next page.
		/// </summary>
		Models.WebConfiguration _newConfiguration;

		private Commands.DelegateCommand _backButtonClickCommand;
		private Commands.DelegateCommand _nextButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the FileProvider1ViewModel class with
		/// the specified file system provider view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to file system provider view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		/// <param name="provider">
		/// A reference to file system data provider object.
		/// </param>
		public FileProvider1ViewModel(Window view, Models.WebConfiguration configuration, Models.FileDataProvider provider, Models.WebConfiguration newConfiguration)
			: base(view, null, configuration, provider)
		{
			_view = view;
			_configuration = configuration;
			_fileDataProvider = provider;
			_newConfiguration = newConfiguration;
		}

		#endregion

		#region Properties

		/// <summary>	
		/// Set data binding between Storage Root Path text box in file data provider
		/// view and Storage Root Path property of data provider object.				
		/// </summary>			
		public string StorageRootPath
		{
			// Bound straight to the provider object; no validation is done on the path here.
			get { return _fileDataProvider.StorageRootPath; }
			set 
			{
				_fileDataProvider.StorageRootPath = value;
				// The raised name must match the bound property name for the view to refresh.
				OnPropertyChanged(OLE.Constants.USR0154);
			 }
		}

		/// <summary>	
		/// Set data binding between Image Cache Limit text box in file data provider
		/// view and Maximum Image Size property of data provider object.				
		/// </summary>			
		public int MaximumImageSize
		{
			get { return _fileDataProvider.MaximumImageSize; }
			set 
			{
				_fileDataProvider.MaximumImageSize = value;
				OnPropertyChanged(OLE.Constants.USR0149);
			 }
		}

		/// <summary>	
		/// Set data binding between Cache Time Limit text box in file data provider
		/// view and Cache Time Limit property of data provider object.				
		/// </summary>			
		public int CacheTimeLimit
		{
			get { return _fileDataProvider.CacheTimeLimit; }
			set 
			{
				_fileDataProvider.CacheTimeLimit = value;
				OnPropertyChanged(OLE.Constants.USR0150);
			 }
		}

		/// <summary>	
		/// Set data binding between Enable Caching check box in file data provider view
		/// and Is Caching Enabled property of data provider object.				
		/// </summary>			
		public bool IsCachingEnabled
		{
			get { return _fileDataProvider.IsCachingEnabled; }
			set 
			{
				_fileDataProvider.IsCachingEnabled = value;
				OnPropertyChanged(OLE.Constants.USR0151);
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
				// Built lazily once and cached for later reads.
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

			// A non-null new configuration means the page came from the add-provider list, so Back
			// returns there.
			if (_newConfiguration != null)
			{
				// Display new data providers view
				nextView = new Views.NewDataProvidersView();
				// Only the main configuration moves on; the pending new configuration is dropped.
				nextViewModel = new ViewModels.NewDataProvidersViewModel(nextView, _configuration);
			}
			else
			{
				// Display data providers view
				nextView = new Views.DataProvidersView();
				nextViewModel = new ViewModels.DataProvidersViewModel(nextView, _configuration);
			}

			// DataContext is set before Show so bindings are ready when the window appears.
			nextView.DataContext = nextViewModel;
			nextView.Show();

			_view.Close();
		}

		/// <summary>
		/// Defines whether the next button click command can be invoked.
		/// </summary>
		private bool CanExecuteNextButtonClick()
		{
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the next button.
		/// </summary>
		private void OnNextButtonClick()
		{
			// The provider and new configuration travel on so the second file page edits the same
			// objects.
			Views.FileProvider2View fileProvider2View = new Views.FileProvider2View();
			ViewModels.FileProvider2ViewModel fileProvider2ViewModel =
				new ViewModels.FileProvider2ViewModel(fileProvider2View, _configuration, _fileDataProvider, _newConfiguration);

			fileProvider2View.DataContext = fileProvider2ViewModel;
			fileProvider2View.Show();

			// Closed only after the next window is up.
			_view.Close();
		}

		#endregion
	}
}

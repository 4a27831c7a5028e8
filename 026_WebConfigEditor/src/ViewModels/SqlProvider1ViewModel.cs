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
	/// Configuration Editor's data providers' SQL Database provider view.
	/// </summary>
	public class SqlProvider1ViewModel : ViewModels.Slots.DataProviderSlotViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor and never replaced.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		Models.SqlDataProvider _sqlDataProvider;
		/// <summary>
		/// Non-null only when the provider is being added as a new one; it decides which page Back
		/// returns to and travels on to the next page.
		/// </summary>
		Models.WebConfiguration _newConfiguration;

		private Commands.DelegateCommand _backButtonClickCommand;
		private Commands.DelegateCommand _nextButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the SqlProvider1ViewModel class with
		/// the specified SQL Database provider view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to SQL Database provider view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		/// <param name="provider">
		/// A reference to SQL Database data provider object.
		/// </param>
		public SqlProvider1ViewModel(Window view, Models.WebConfiguration configuration, Models.SqlDataProvider provider, Models.WebConfiguration newConfiguration)
			: base(view, null, configuration, provider)
		{
			_view = view;
			_configuration = configuration;
			_sqlDataProvider = provider;
			_newConfiguration = newConfiguration;
		}

		#endregion

		#region Properties

		/// <summary>	
		/// Set data binding between Image Cache Limit text box in SQL data provider
		/// view and Maximum Image Size property of data provider object.				
		/// </summary>			
		public int MaximumImageSize
		{
			// Reads and writes go straight to the provider object, so the change sticks even if
			// the user leaves with Back.
			get { return _sqlDataProvider.MaximumImageSize; }
			set 
			{
				_sqlDataProvider.MaximumImageSize = value;
				// The name raised must match the bound property name, or the view will not
				// refresh.
				OnPropertyChanged(OLE.Constants.USR0149);
			 }
		}

		/// <summary>	
		/// Set data binding between Cache Time Limit text box in SQL data provider
		/// view and Cache Time Limit property of data provider object.				
		/// </summary>			
		public int CacheTimeLimit
		{
			get { return _sqlDataProvider.CacheTimeLimit; }
			set 
			{
				_sqlDataProvider.CacheTimeLimit = value;
				OnPropertyChanged(OLE.Constants.USR0150);
			 }
		}

		/// <summary>	
		/// Set data binding between Enable Caching check box in SQL data provider view
		/// and Is Caching Enabled property of data provider object.				
		/// </summary>			
		public bool IsCachingEnabled
		{
			get { return _sqlDataProvider.IsCachingEnabled; }
			set 
			{
				_sqlDataProvider.IsCachingEnabled = value;
				OnPropertyChanged(OLE.Constants.USR0151);
			 }
		}

		/// <summary>	
		/// Set data binding between SQL Cache Dependency Required check box in SQL 
		/// data provider view and Is SQL Dependency Required property of data
		/// provider object				
		/// </summary>			
		public bool IsSqlCacheDependencyRequired
		{
			get { return _sqlDataProvider.IsSqlCacheDependencyRequired; }
			set 
			{
				_sqlDataProvider.IsSqlCacheDependencyRequired = value;
				OnPropertyChanged(OLE.Constants.USR0152);
			 }
		}

		/// <summary>	
		/// Set data binding between SQL Cache Dependency initialization required check box in SQL 
		/// data provider view and Do Init Sql Cache Dependency property of data
		/// provider object.	
		/// </summary>			
		public bool DoInitSqlCacheDependency
		{
			get { return _sqlDataProvider.DoInitSqlCacheDependency; }
			set 
			{
				_sqlDataProvider.DoInitSqlCacheDependency = value;
				OnPropertyChanged(OLE.Constants.USR0153);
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
				// Built lazily once and cached, so the same command instance is always returned.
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

			// A non-null new configuration means this page was reached from the add-provider flow,
			// so Back returns to that list instead of the existing providers.
			if (_newConfiguration != null)
			{
				// Display new data providers view
				nextView = new Views.NewDataProvidersView();
				// Only the main configuration is passed on; the new configuration is dropped when
				// going back.
				nextViewModel = new ViewModels.NewDataProvidersViewModel(nextView, _configuration);
			}
			else
			{
				// Display data providers view
				nextView = new Views.DataProvidersView();
				nextViewModel = new ViewModels.DataProvidersViewModel(nextView, _configuration);
			}

			// DataContext is set before Show so bindings resolve as the window first appears.
			nextView.DataContext = nextViewModel;
			nextView.Show();

			// Closed only after the next window is shown.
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
			// The same provider object and new configuration are passed along, so edits on this
			// page carry over to the second SQL page.
			Views.SqlProvider2View sqlProvider2View = new Views.SqlProvider2View();
			ViewModels.SqlProvider2ViewModel sqlProvider2ViewModel =
				new ViewModels.SqlProvider2ViewModel(
					sqlProvider2View,
					_configuration,
					_sqlDataProvider,
					_newConfiguration);

			sqlProvider2View.DataContext = sqlProvider2ViewModel;
			sqlProvider2View.Show();

			_view.Close();
		}

		#endregion
	}
}

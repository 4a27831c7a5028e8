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
	/// Configuration Editor's data providers view.
	/// </summary>
	public class DataProvidersViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// Fields are set once in the constructor.
		/// </summary>
		Window _view;
		Models.WebConfiguration _configuration;
		/// <summary>
		/// One slot per provider, built only in the constructor; later changes to the configuration
		/// are not picked up until the page is rebuilt.
		/// </summary>
		ObservableCollection<ViewModels.Slots.DataProviderSlotViewModel> _dataProviders;

		private Commands.DelegateCommand _backButtonClickCommand;
		private Commands.DelegateCommand _newProviderButtonClickCommand;

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the DataProvidersViewModel class with
		/// the specified data providers and configuration view.
		/// </summary>
		/// <param name="view">
		/// A reference to data providers view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public DataProvidersViewModel(
			Window view,
			Models.WebConfiguration configuration)
		{
			// These must be set before slots are built, since AddSlot passes them to every slot.
			_view = view;
			_configuration = configuration;

			// initialize data provider slot collection
			this.DataProviders = new ObservableCollection<ViewModels.Slots.DataProviderSlotViewModel>();

			// if configuration contains data providers then add data provider
			// reference to the data provider collection.
			if (_configuration.DataProviders != null)
			{
				// for each data provider object in configuration collection, pass a
				// reference to each data provider object to the add slot method to
				// create data provider slot object in the data provider collection.
				foreach (Models.DataProvider dataProvider in _configuration.DataProviders)
				{
					// Slots follow the configuration's enumeration order; a missing provider
					// collection leaves the list empty.
					this.AddSlot(dataProvider);
				}
			}

		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the collection of data provider slots contained in the
		/// slot submenu to the right of the data providers view.
		/// </summary>
		public ObservableCollection<
			ViewModels.Slots.DataProviderSlotViewModel> DataProviders
		{
			get { return _dataProviders; }
			private set { _dataProviders = value; }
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
		/// Gets a command instance that triggers the new provider button handler.
		/// </summary>
		public ICommand NewProviderButtonClickCommand
		{
			get
			{
				if (_newProviderButtonClickCommand == null)
				{
					_newProviderButtonClickCommand = new Commands.DelegateCommand(
						execute: new System.Action(this.OnNewProviderButtonClick),
						canExecute: new System.Func<bool>(this.CanExecuteNewProviderButtonClick));
				}

				// Command handler
				return _newProviderButtonClickCommand;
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

		/// <summary>
		/// Defines whether the new provider button click command can be invoked.
		/// </summary>
		private bool CanExecuteNewProviderButtonClick()
		{
			// Adding a provider is always allowed.
			return true;
		}

		/// <summary>
		/// Handles event when user clicks the new provider button.
		/// </summary>
		private void OnNewProviderButtonClick()
		{
			// The add-provider list gets the main configuration only.
			Views.NewDataProvidersView newDataProvidersView = new Views.NewDataProvidersView();
			ViewModels.NewDataProvidersViewModel newDataProvidersViewModel =
				new ViewModels.NewDataProvidersViewModel(newDataProvidersView, _configuration);

			newDataProvidersView.DataContext = newDataProvidersViewModel;
			newDataProvidersView.Show();
			// Closed after the next window is shown.
			_view.Close();
		}

		#endregion

		/// <summary>
		/// Gets the data provider slot view model of the specified name.
		/// </summary>
		/// <param name="name">
		/// A string that gets the name of the data provider slot view model.
		/// </param>
		public ViewModels.Slots.DataProviderSlotViewModel this[string name]
		{
			// Linear search returning the first slot whose Name matches, so with duplicate names
			// the later ones are never returned; no match gives null.
			get
			{
				// find specified view model from the data provider collection
				foreach (
					ViewModels.Slots.DataProviderSlotViewModel viewModel in this.DataProviders)
				{
					// if the data provider view model's name is equal with the
					// specified name then return the found view model.
					if (viewModel.Name == name)
						return viewModel;
				}

				// if specified name data provider view model is not found then
				// return a null reference.
				return null;
			}
		}

		#region Methods

		/// <summary>
		/// Handles beginning of the creation of new data provider view element
		/// and adding it to the data provider view collection.
		/// </summary>
		public void AddSlot(Models.DataProvider dataProvider)
		{
			// create new data provider view model
			ViewModels.Slots.DataProviderSlotViewModel dataProviderViewModel =
				new ViewModels.Slots.DataProviderSlotViewModel(_view, this, _configuration, dataProvider);

			// add this data provider view to data provider views collection
			this.DataProviders.Add(dataProviderViewModel);
		}

		/// <summary>
		/// Handles mark only specified data provider as active.		
		/// </summary>			
		public void ResetActive()
		{
			// mark the name of specified data provider as active in local collection
			foreach (ViewModels.Slots.DataProviderSlotViewModel dataProvider in this.DataProviders)
			{
				// Exactly the slots whose name equals the default provider are marked active, all
				// others cleared; if the default names no provider, none is active.
				dataProvider.IsActive = (dataProvider.Name == _configuration.DataProviders.DefaultProvider);
			}
		}

		#endregion
	}
}

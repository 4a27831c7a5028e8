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
	/// Configuration Editor's services view.
	/// </summary>
	public class ServicesViewModel : ViewModels.BaseViewModel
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
		/// Initialize a new instance of the ServicesViewModel class with the
		/// specified services view and configuration.
		/// </summary>
		/// <param name="view">
		/// A reference to services view interface.
		/// </param>
		/// <param name="configuration">
		/// A reference to configuration file object.
		/// </param>
		public ServicesViewModel(Window view, Models.WebConfiguration configuration)
		{
			_view = view;
			// All properties read through Services on each access, so it must be non-null whenever
			// the view binds.
			_configuration = configuration;
		}

		#endregion

		#region Properties

		/// <summary>	
		/// Set data binding between Bin Directory text box in services view
		/// and Bin Directory property of services object.				
		/// </summary>			
		public string BinDirectory
		{
			// No local copy is kept; the value lives only on the services object.
			get { return _configuration.Services.BinDirectory; }
			set 
			{
				_configuration.Services.BinDirectory = value;
				// The name raised must match the bound property name or the view will not refresh.
				OnPropertyChanged(OLE.Constants.USR0155);
			 }
		}

		/// <summary>	
		/// Set data binding between Maximum Threads Per Control text box in services view
		/// and Maximum Threads Per Control property of services object.				
		/// </summary>			
		public int MaxThreadsPerControl
		{
			// Written through as given; no range check is made on the thread count here.
			get { return _configuration.Services.MaxThreadsPerControl; }
			set 
			{
				_configuration.Services.MaxThreadsPerControl = value;
				OnPropertyChanged(OLE.Constants.USR0156);
			 }
		}

		/// <summary>	
		/// Set data binding between PDF directory text box in services view
		/// and PDF Directory property of services object.				
		/// </summary>			
		public string PdfDirectory
		{
			get { return _configuration.Services.PdfDirectory; }
			set 
			{
				_configuration.Services.PdfDirectory = value;
				OnPropertyChanged(OLE.Constants.USR0157);
			 }
		}

		/// <summary>	
		/// Set data binding between Equalize non-square resolutions check box in services view
		/// and Is Equalize non-square resolutions enabled property of services object.				
		/// </summary>			
		public bool IsEqualizeNonSquareResolutionsEnabled
		{
			get { return _configuration.Services.IsEqualizeNonSquareResolutionsEnabled; }
			set 
			{
				_configuration.Services.IsEqualizeNonSquareResolutionsEnabled = value;
				OnPropertyChanged(OLE.Constants.USR0158);
			 }
		}

		/// <summary>	
		/// Set data binding between Verify Uploaded Documents check box in services view
		/// and Is Document Verification Enabled property of services object.				
		/// </summary>			
		public bool IsDocumentVerificationEnabled
		{
			get { return _configuration.Services.IsDocumentVerificationEnabled; }
			set 
			{
				_configuration.Services.IsDocumentVerificationEnabled = value;
				OnPropertyChanged(OLE.Constants.USR0159);
			 }
		}

		/// <summary>	
		/// Set data binding between Enable Svg Compression check box in services view
		/// and Is Svg Compression Enabled property of services object.				
		/// </summary>			
		public bool IsSvgCompressionEnabled
		{
			get { return _configuration.Services.IsSvgCompressionEnabled; }
			set 
			{
				_configuration.Services.IsSvgCompressionEnabled = value;
				OnPropertyChanged(OLE.Constants.USR0160);
			 }
		}

		/// <summary>	
		/// Set data binding between Maximum Upload (Bytes) text box in services view
		/// and Maximum Upload Byte Size property of services object.				
		/// </summary>			
		public int MaxUploadByteSize
		{
			// Written through as given; zero or negative values are not rejected here.
			get { return _configuration.Services.MaxUploadByteSize; }
			set 
			{
				_configuration.Services.MaxUploadByteSize = value;
				OnPropertyChanged(OLE.Constants.USR0161);
			 }
		}

		/// <summary>	
		/// Gets the disabled format collection used in services view.			
		/// </summary>			
		public Models.DisabledFormatCollection DisabledFormats
		{
			// The collection is exposed directly, so edits made through the view change the
			// configuration.
			get { return _configuration.Services.DisabledFormats; }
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
			// A new configuration page is built from the same object, so edits made here carry
			// back.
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

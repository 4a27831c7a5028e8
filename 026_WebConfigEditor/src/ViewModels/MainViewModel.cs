using System.Collections.ObjectModel;
using System.Windows;
using ViewModels = WebConfigEditor.ViewModels;

namespace WebConfigEditor.ViewModels
{
	/// <summary>
	/// Represents the view model for the main view.
	/// </summary>
	public class MainViewModel : ViewModels.BaseViewModel
	{
		#region Fields

		/// <summary>
		/// Passed to the slots so they can navigate from and close the main window.
		/// </summary>
		private Window _view;
		private ObservableCollection<
			ViewModels.Slots.MenuSlotViewModel> _buttonSlots = new ObservableCollection<
			ViewModels.Slots.MenuSlotViewModel>();
		private ObservableCollection<
			ViewModels.Slots.RecentConfigurationSlotViewModel> _recentConfigurations = new ObservableCollection<
			ViewModels.Slots.RecentConfigurationSlotViewModel>();

		#endregion

		#region Constructors

		/// <summary>
		/// Initialize a new instance of the MainViewModel class for the
		/// specified main view.
		/// </summary>
		public MainViewModel(Window view)
		{
			// Must be set before the two initializers, which hand it to every slot.
			_view = view;

			// Initialize quick-menu
			this.InitializeQuickMenu();

			// Initialize recent configurations
			this.InitializeRecents();
		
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

		/// <summary>
		/// Gets or sets the collection of recent slots that are contained in
		/// the slot submenu below the main view.
		/// </summary>
		public ObservableCollection<ViewModels.Slots.RecentConfigurationSlotViewModel> RecentConfigurations
		{
			get { return _recentConfigurations; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Handles initialization of the quick-menu view.
		/// </summary>
		private void InitializeQuickMenu()
		{
			// Add quick-menu slots...

			// Open
			_buttonSlots.Add(new ViewModels.Slots.OpenButtonSlotViewModel(_view));

			// Exit
			_buttonSlots.Add(new ViewModels.Slots.ExitButtonSlotViewModel());
		}

		/// <summary>
		/// Handles initialization of the recents view.
		/// </summary>
		private void InitializeRecents()
		{
			// Add recent configurations...

			// Go through recent configurations...
			foreach (Models.RecentConfiguration configuration in LocalConfigService.GetRecentConfigurations())
			{
				// Recents appear in the order the registry returns them; each slot also gets this
				// view model so it can act on the list.
				this.RecentConfigurations.Add(
					new ViewModels.Slots.RecentConfigurationSlotViewModel(_view, this, configuration));
			}
		}

		#endregion
	}
}

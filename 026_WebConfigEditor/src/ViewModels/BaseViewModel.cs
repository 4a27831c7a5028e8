using System.ComponentModel;

namespace WebConfigEditor.ViewModels
{
	/// <summary>
	/// Provide methods and properties for implementation of base class of a
	/// Web Configuration Editor's view model object.
	/// </summary>
	public abstract class BaseViewModel : INotifyPropertyChanged
	{
		#region Constructors

		/// <summary>
		/// Initialize a new instance of the BaseViewModel class.
		/// </summary>
		protected BaseViewModel()
		{
		}

		#endregion

		#region Events

		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Methods

		/// <summary>
		/// Raises the PropertyChanged event for given property name for current object.
		/// </summary>
		protected void OnPropertyChanged(string propertyName)
		{
			// Copying the handler first means a subscriber removed between the null check and the
			// call cannot cause a null reference.
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion
	}
}

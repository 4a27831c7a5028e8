using System;
using System.ComponentModel;

using Resources;

namespace ImageGear.Core
{
	/// <summary>
	/// Represents an object containing set of methods for manipulating of and storing orientation values.
	/// </summary>
	public partial struct ImGearOrientation : IImGearOrientation, INotifyPropertyChanged
	{
		//=========================================================
		// member variables

		private ImGearOrientationModes mode;

		/// <summary>
		/// Since this is a struct, each copy holds its own reference to the list of handlers;
		/// handlers added to one copy are not seen by later copies.
		/// </summary>
		private PropertyChangedEventHandler OnPropertyChanged;
		//=========================================================

		//=========================================================
		// events
		/// <summary>
		/// Occurs after one of the public properties of ImGearOrientation objects has been changed.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged {
			add {
				PropertyChangedEventHandler oldEvent;
				PropertyChangedEventHandler curEvent = this.OnPropertyChanged;
				PropertyChangedEventHandler newEvent;
				// Lock-free add: retried until no other thread has changed the handler list
				// between reading and swapping.
				do {
					oldEvent = curEvent;
					newEvent = (PropertyChangedEventHandler) PropertyChangedEventHandler.Combine(oldEvent, value);
					curEvent = System.Threading.Interlocked.CompareExchange(ref this.OnPropertyChanged, newEvent, oldEvent);
				} while (curEvent != oldEvent);
			}
			remove {
				PropertyChangedEventHandler oldEvent;
				PropertyChangedEventHandler curEvent = this.OnPropertyChanged;
				PropertyChangedEventHandler newEvent;
				do {
					oldEvent = curEvent;
					newEvent = (PropertyChangedEventHandler) PropertyChangedEventHandler.Remove(oldEvent, value);
					curEvent = System.Threading.Interlocked.CompareExchange(ref this.OnPropertyChanged, newEvent, oldEvent);
				} while (curEvent != oldEvent);
			}
		}
		//=========================================================

		//=========================================================
		// event methods

		private void raisePropertyChanged(String paramName)
		{
			// Reads the field twice, so a handler removed by another thread between the check and
			// the call can still be invoked.
			if (this.OnPropertyChanged != null) {
				this.OnPropertyChanged(this, new PropertyChangedEventArgs(paramName));
			}
		}
		//=========================================================

		//=========================================================
		// properties
		/// <summary>
		/// Gets or sets current orientation value
		/// </summary>
		public ImGearOrientationModes Value
		{
			get { return this.mode; }
			set
			{
				// Notifies only on a real change; setting the same mode raises nothing.
				if (this.mode != value) {
					this.mode = value;
					this.raisePropertyChanged(ResourceStrings.strValueProperty());
				}
			}
		}
		//=========================================================

		//=========================================================
		// methods

		/// <summary>
		///  Constructs an ImGearOrientation from one of the ImGearOrientationModes enumeration values.
		/// </summary>
		/// <param name="newValue">The ImGearOrientationModes enumeration values.</param>
		public ImGearOrientation(ImGearOrientationModes newValue)
		{
			this.mode = newValue;
			// All fields of a struct must be set in a constructor; a new value starts with no
			// subscribers.
			this.OnPropertyChanged = null;
		}
		//=========================================================
	}
}

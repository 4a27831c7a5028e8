/*
 * Abstract base that gives derived classes a PropertyChanged event and RaisePropertyChanged, which
 * fires the event only when a handler is attached.
 */
namespace App.ByteConversion {
    using System.ComponentModel;

    abstract class NotifyBase : INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

	    protected void RaisePropertyChanged (string propertyName) {
		    if (PropertyChanged != null) {
			    PropertyChanged (this, new PropertyChangedEventArgs(propertyName));
		    }
	    }

    }
}

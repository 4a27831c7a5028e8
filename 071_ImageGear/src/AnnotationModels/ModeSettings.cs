/*
 * Holds one RotationAngle for an IRevisionItem and raises PropertyChanged when it changes.
 * Initialize resets it to Rotate0, and Bind copies it from another IRevisionItem.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using Resources;

    class ModeSettings : IRevisionItem, IRenderTarget, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged (string propertyName) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private RotationAngle style;

        public void Initialize() {
            style = RotationAngle.Rotate0;
        }
    
        /// <summary>
        /// The cast throws InvalidCastException for a source that is not an IRevisionItem. A source
        /// at Rotate0 raises no event, because Initialize has already set that value silently.
        /// </summary>
        public void Bind (IRenderTarget source) {
            IRevisionItem other = ((IRevisionItem) source);
            Initialize();
            SetStyle (other.GetStyle());
        }

        public RotationAngle GetStyle() { return style; }
        public void SetStyle (RotationAngle value) {
            if( style != value ) {
                style = value;
                OnPropertyChanged (ResourceStrings.ModeName());
            }
        }

    }
}

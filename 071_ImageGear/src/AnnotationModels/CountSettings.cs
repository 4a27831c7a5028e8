/*
 * Holds a density mode and a count for an IGroupItem and raises PropertyChanged on each real
 * change. Initialize resets both values to defaults, and Bind copies both from another IGroupItem.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using Resources;

    class CountSettings : IGroupItem, IRenderTarget, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged (string propertyName) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private ScaleMode density;
        private int count;

        public ScaleMode GetDensity() { return density; }
        public void SetDensity (ScaleMode value) {
            if( density != value ) {
                density = value;
                OnPropertyChanged (ResourceStrings.ModeName());
            }
        }

        public int GetCount() { return count; }
        public void SetCount (int value) {
            if( count != value ) {
                count = value;
                OnPropertyChanged (ResourceStrings.CountName());
            }
        }

        public void Initialize() {
            density = ScaleMode.ScaleToFit;
            count = 50;
        }

        /// <summary>
        /// A source that is not an IGroupItem makes the cast throw. Initialize sets the defaults
        /// without raising events, so the setters that follow raise PropertyChanged only for copied
        /// values that differ: a source count of 50 matches the default and raises nothing, while
        /// 80 raises one event.
        /// </summary>
        public void Bind (IRenderTarget source) {
            IGroupItem other = ((IGroupItem) source);
            Initialize();
            SetDensity (other.GetDensity());
            SetCount (other.GetCount());
        }

    }
}

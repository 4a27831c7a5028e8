/*
 * Holds a ZoomMode and an unsigned level for an IBorderItem and raises PropertyChanged on real
 * changes. Initialize sets ZoomAlt and 50, and Bind copies both values from another IBorderItem.
 */
namespace AnnotationModels {
    using System.ComponentModel;
    using App.ByteConversion;
    using Annotations.Model;
    using Resources;

    class SizeSettings : IBorderItem, IRenderTarget, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged (string propertyName) {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private ZoomMode scale;
        private uint level;

        public ZoomMode GetScale() { return scale; }
        public void SetScale (ZoomMode value) {
            if( scale != value ) {
                scale = value;
                OnPropertyChanged (ResourceStrings.ModeName());
            }
        }

        public uint GetLevel() { return level; }
        public void SetLevel (uint value) {
            if( level != value ) {
                level = value;
                OnPropertyChanged (ResourceStrings.LevelName());
            }
        }

        public void Initialize() {
            scale = ZoomMode.ZoomAlt;
            level = 50;
        }

        /// <summary>
        /// The cast throws for a source that is not an IBorderItem. After the silent reset, scale
        /// is set and then level, so a source with ZoomAlt and level 75 raises only the level
        /// event.
        /// </summary>
        public void Bind (IRenderTarget source) {
            IBorderItem other = ((IBorderItem) source);
            Initialize();
            SetScale (other.GetScale());
            SetLevel (other.GetLevel());
        }

    }
}
